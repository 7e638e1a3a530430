/*
 * Reads and builds the INIT payload: platform, version, uid and pass are packed back to back, and
 * the getters read them at offsets 0, 2, 4 and 8.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class InitPacket : Packet {
    public InitPacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public InitPacket(ushort platform, ushort version, uint uid, ulong pass) {
        command = (int)Command.INIT;
        data = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray(platform), ExtensionMethods.GetByteArray(version)), ExtensionMethods.GetByteArray(uid)), ExtensionMethods.GetByteArray(pass));
    }

    /// <summary>
    /// Each getter checks for the end of its own field and returns 0 when the payload is shorter. A
    /// 6-byte payload still yields platform and version, but uid and pass come back 0.
    /// </summary>
    private bool HasBytes(int count) {
        return data != null && data.Length >= count;
    }

    public ushort GetPlatform() {
        if (!HasBytes(2)) {
            return 0;
        }
        return ExtensionMethods.GetUInt16(data);
    }
    public ushort GetVersion() {
        if (!HasBytes(4)) {
            return 0;
        }
        return ExtensionMethods.GetUInt16(data, 2);
    }
    public uint GetUid() {
        if (!HasBytes(8)) {
            return 0;
        }
        return ExtensionMethods.GetUInt32(data, 4);
    }
    public ulong GetPass() {
        if (!HasBytes(16)) {
            return 0;
        }
        return ExtensionMethods.GetUInt64(data, 8);
    }
}
