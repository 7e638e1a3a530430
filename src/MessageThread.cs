/*
 * Holds one cached thread. hasContent marks that its info reply has arrived, and hasRange marks
 * that a message id list has been stored.
 */
using UnityEngine;

public class MessageThread {
    public uint uid;
    public string text;
    public int timestamp;
    public bool hasContent;
    public bool hasRange;
    public uint[] messagesInRange;

    public MessageThread() {
        hasContent = false;
        hasRange = false;
    }
    public void Update(uint uid, string text, int timestamp) {
        this.uid = uid;
        this.text = text;
        this.timestamp = timestamp;
        hasContent = true;
    }
    /// <summary>
    /// Replaces any earlier list rather than merging with it.
    /// </summary>
    public void AddRange(uint[] range) {
        messagesInRange = range;
        hasRange = true;
    }
}
