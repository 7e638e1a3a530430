/*
 * Encodes and decodes thread payloads. THREADCREATE carries the poi id at 0, the request id at 4
 * and the text, and a received reply has the new thread id at 6. THREADINFO replies carry the id
 * at 0, the author uid at 4, the timestamp at 8 and text from 12. Each getter checks the command
 * so it reads only its own layout, and otherwise returns 0, null or an empty string.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class ThreadPacket : Packet {
    public ThreadPacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public ThreadPacket(uint poi, ushort requestId, string text) {
        command = (int)Command.THREADCREATE;
        data = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray(poi), ExtensionMethods.GetByteArray(requestId)), ExtensionMethods.GetByteArray(text));
    }
    public ThreadPacket(uint threadId) {
        command = (int)Command.THREADINFO;
        data = ExtensionMethods.GetByteArray(threadId);
    }
    /// <summary>
    /// Network sends this with only the ids it has not cached yet, 4 bytes each.
    /// </summary>
    public ThreadPacket(uint[] threadIds) {
        command = (int)Command.THREADINFO;
        byte[][] tempBytes = new byte[threadIds.Length][];
        for (int i = 0; i < threadIds.Length; i++) {
            tempBytes[i] = ExtensionMethods.GetByteArray(threadIds[i]);
        }
        data = ExtensionMethods.CombineJagged(tempBytes);
    }

    private bool HasBytes(int count) {
        return data != null && data.Length >= count;
    }

    //thread creation
    public uint GetPOIID() {
        if(command == (int)Command.THREADCREATE && HasBytes(4)) {
            return ExtensionMethods.GetUInt32(data);
        }
        return 0;
    }
    public ushort GetRequestID() {
        if (command == (int)Command.THREADCREATE && HasBytes(6)) {
            return ExtensionMethods.GetUInt16(data, 4);
        }
        return 0;
    }

    //both creation of thread and query of thread info
    public uint GetID() {
        // A creation reply needs 10 bytes to reach the id after the poi id and request id; other
        // commands read the first 4 bytes.
        if (command == (int)Command.THREADCREATE) {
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

    //thread information
    public uint GetUID() {
        if (command == (int)Command.THREADCREATE || !HasBytes(8)) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data, 4);
    }
    public int GetTimestamp() {
        if (command == (int)Command.THREADCREATE || !HasBytes(12)) {
            return 0;
        }
        return (int)ExtensionMethods.GetUInt32(data, 8);
    }
    /// <summary>
    /// null marks a creation packet, while an empty string marks an info payload too short to hold
    /// any text.
    /// </summary>
    public string GetText() {
        if (command == (int)Command.THREADCREATE) {
            return null;
        }
        if (!HasBytes(12)) {
            return "";
        }
        return ExtensionMethods.GetString(ExtensionMethods.SubArray(data, 12));
    }
}
