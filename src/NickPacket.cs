/*
 * Builds and reads nick payloads. A GETNICK request holds a user id and its reply holds that id
 * followed by the nick, while SETNICK holds the nick alone.
 */
using UnityEngine;
using ByteArrayExtensionMethods;

public class NickPacket : Packet {
    public NickPacket(Packet pack) {
        command = pack.command;
        data = pack.data;
    }
    public NickPacket(uint uid) {
        command = (int)Command.GETNICK;
        data = ExtensionMethods.GetByteArray(uid);
    }
    public NickPacket(string nick) {
        command = (int)Command.SETNICK;
        // An empty nick leaves data null rather than an empty array, and GetNick turns that back
        // into an empty string.
        if(nick.Length > 0) {
            data = ExtensionMethods.GetByteArray(nick);
        }
        else {
            data = null;
        }
    }

    public uint GetUID() {
        if (command == (int)Command.GETNICK && data != null && data.Length >= 4) {
            return ExtensionMethods.GetUInt32(data);
        }
        return 0;
    }

    public string GetNick() {
        string result = "";
        if (command == (int)Command.SETNICK) {
            if(data != null) {
                result = ExtensionMethods.GetString(data);
            }
        }
        else if(command == (int)Command.GETNICK && data != null && data.Length >= 4) {
            // Skips the 4-byte uid that comes before the nick in a GETNICK reply.
            result = ExtensionMethods.GetString(ExtensionMethods.SubArray(data, 4));
        }
        return result;
    }
}
