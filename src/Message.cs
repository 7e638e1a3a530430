/*
 * Holds one cached chat message. hasContent stays false for a placeholder entry until Update fills
 * it from a received info reply.
 */
using UnityEngine;

public class Message {
    public uint uid;
    public string text;
    public int timestamp;
    public bool hasContent;

    public Message() {
        hasContent = false;
    }
    public void Update(uint uid, string text, int timestamp) {
        this.uid = uid;
        this.text = text;
        this.timestamp = timestamp;
        hasContent = true;
    }
}
