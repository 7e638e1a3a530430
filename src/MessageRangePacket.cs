/*
 * Builds a MESSAGERANGE request for one thread id and reads the reply, where the thread id comes
 * first and the message ids follow in 4-byte slots.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class MessageRangePacket : Packet {
    public MessageRangePacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public MessageRangePacket(uint threadId) {
        command = (int)Command.MESSAGERANGE;
        data = ExtensionMethods.GetByteArray(threadId);
    }

    public uint GetThreadID() {
        if (data == null || data.Length < 4) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data);
    }
    public uint[] GetMessages() {
        // Skips the leading thread id and ignores a trailing partial slot. For example, 14 bytes
        // give 14/4-1 = 2 ids, and anything under 8 bytes gives none.
        int count = data == null ? 0 : Mathf.Max((data.Length / 4) - 1, 0);
        uint[] messages = new uint[count];
        Debug.Log("datalength: " + (data == null ? 0 : data.Length));
        for (int i = 0; i < count; i++) {
            messages[i] = ExtensionMethods.GetUInt32(data, 4 + (i * 4));
        }
        return messages;
    }
}
