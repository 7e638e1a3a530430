/*
 * Encodes and decodes the two message payload layouts. In a MESSAGECREATE payload the thread id
 * sits at 0 and the request id at 4, and a received reply carries the new message id at 6. A
 * MESSAGEINFO reply has the id at 0, the author uid at 4, the timestamp at 8 and text from 12 on.
 * Each getter checks the command first so it reads only its own layout, and otherwise returns 0,
 * null or an empty string.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class MessagePacket : Packet {
    public MessagePacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public MessagePacket(uint thread, ushort requestId, string text) {
        command = (int)Command.MESSAGECREATE;
        data = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray(thread), ExtensionMethods.GetByteArray(requestId)), ExtensionMethods.GetByteArray(text));
    }
    public MessagePacket(uint messageId) {
        command = (int)Command.MESSAGEINFO;
        data = ExtensionMethods.GetByteArray(messageId);
    }
    /// <summary>
    /// Packs every id back to back, 4 bytes each, into one MESSAGEINFO request, so three ids give a
    /// 12-byte payload.
    /// </summary>
    public MessagePacket(uint[] messageIds) {
        command = (int)Command.MESSAGEINFO;
        byte[][] tempBytes = new byte[messageIds.Length][];
        for (int i = 0; i < messageIds.Length; i++) {
            tempBytes[i] = ExtensionMethods.GetByteArray(messageIds[i]);
        }
        data = ExtensionMethods.CombineJagged(tempBytes);
    }

    private bool HasBytes(int count) {
        return data != null && data.Length >= count;
    }

    //message creation
    public uint GetThreadID() {
        if (command == (int)Command.MESSAGECREATE && HasBytes(4)) {
            return ExtensionMethods.GetUInt32(data);
        }
        return 0;
    }
    public ushort GetRequestID() {
        if (command == (int)Command.MESSAGECREATE && HasBytes(6)) {
            return ExtensionMethods.GetUInt16(data, 4);
        }
        return 0;
    }

    //both creation of message and query of message info
    public uint GetID() {
        // For MESSAGECREATE the id sits after the thread id and request id and needs 10 bytes. Any
        // other command reads it from the first 4 bytes.
        if (command == (int)Command.MESSAGECREATE) {
            if (!HasBytes(10)) {
                return 0;
            }
            return ExtensionMethods.GetUInt32(data, 6);
        }
        if (!HasBytes(4)) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data);
    }

    //message information
    public uint GetUID() {
        if (command == (int)Command.MESSAGECREATE || !HasBytes(8)) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data, 4);
    }
    public int GetTimestamp() {
        if (command == (int)Command.MESSAGECREATE || !HasBytes(12)) {
            return 0;
        }
        return (int)ExtensionMethods.GetUInt32(data, 8);
    }
    /// <summary>
    /// Returns null for MESSAGECREATE but an empty string for an info payload shorter than 12
    /// bytes, so callers can tell the two cases apart.
    /// </summary>
    public string GetText() {
        if (command == (int)Command.MESSAGECREATE) {
            return null;
        }
        if (!HasBytes(12)) {
            return "";
        }
        return ExtensionMethods.GetString(ExtensionMethods.SubArray(data, 12));
    }
}
