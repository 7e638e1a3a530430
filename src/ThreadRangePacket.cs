/*
 * Builds a THREADRANGE request for one poi id and reads the reply, where that id comes first and
 * the thread ids follow in 4-byte slots.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class ThreadRangePacket : Packet {
    public ThreadRangePacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public ThreadRangePacket(uint poi) {
        command = (int)Command.THREADRANGE;
        data = ExtensionMethods.GetByteArray(poi);
    }

    public uint GetPOIID() {
        if (data == null || data.Length < 4) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data);
    }
    public uint[] GetThreads() {
        // Subtracts the leading poi slot, so a 12-byte reply holds 2 thread ids and a reply of 4
        // bytes or fewer yields an empty array.
        int count = data == null ? 0 : Mathf.Max((data.Length/4)-1, 0);
        uint[] threads = new uint[count];
        Debug.Log("datalength: " + (data == null ? 0 : data.Length));
        for (int i = 0; i < count; i++) {
            threads[i] = ExtensionMethods.GetUInt32(data, 4+(i*4));
        }
        return threads;
    }
}
