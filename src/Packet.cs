using UnityEngine;
using System.Collections.Generic;
using ByteArrayExtensionMethods;

/// <summary>
/// Wire frame: a 2-byte length, a 2-character command code, then data. The length counts the code
/// plus the data, so the whole frame is length + 2 bytes.
/// </summary>
public class Packet {
    public enum Command {
        INVALID = -1,
        INIT = 0,
        SETNICK,
        GETNICK,
        THREADCREATE,
        MESSAGECREATE,
        THREADINFO,
        MESSAGEINFO,
        THREADRANGE,
        MESSAGERANGE
    }
    public int command;
    //the length of the packet is 2 bytes, so the message must be 65536 - 4 bytes max
    public byte[] data;

    public Packet() {

    }
    public Packet(int _command, byte[] _data) {
        command = _command;
        data = _data;
    }

    /// <summary>
    /// Serializes to one frame. Returns null for INVALID or any unlisted command value.
    /// </summary>
    public byte[] GetBytes() {
        byte[] result = null;
        switch (command) {
            case (int)Command.INIT: //Init -> only server to client
                if (data != null) {
                    // With data present, the length is fixed at 18: a 2-byte code plus 16 data
                    // bytes (platform 2, version 2, uid 4, pass 8).
                    result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)18), ExtensionMethods.GetByteArray("PI")), data);
                } else {
                    // Without data, 16 zero bytes are written (4 + 4 + 8), so the frame still has
                    // the 18-byte length.
                    result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)18), ExtensionMethods.GetByteArray("PI")), ExtensionMethods.GetByteArray((uint)0)), ExtensionMethods.GetByteArray((uint)0)), ExtensionMethods.GetByteArray((ulong)0));
                }
                break;
            case (int)Command.SETNICK: //Set nick (data is nick) -> only client to server
                if (data != null) {
                    // Example: a 5-byte nick gives length 7 and a 9-byte frame.
                    result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("NI")), data);
                }
                else {
                    // An empty nick still produces a valid frame of length 2 with no data.
                    result = ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)2), ExtensionMethods.GetByteArray("NI"));
                }
                break;
            case (int)Command.GETNICK: //Get nick: -> client to server and server to client
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)6), ExtensionMethods.GetByteArray("GN")), data);
                break;
            case (int)Command.THREADCREATE: //New thread: poi, requestid, text -> only client to server
                // These cases read data.Length, so data must be non-null here.
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("TS")), data);
                break;
            case (int)Command.MESSAGECREATE: //New message: thread id, requestid, text -> only client to server
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("MS")), data);
                break;
            case (int)Command.THREADINFO: //Thread info -> request is client to server... for response only server to client
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("TI")), data);
                break;
            case (int)Command.MESSAGEINFO: //Message info -> request is client to server... for response only server to client
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("MI")), data);
                break;
            case (int)Command.THREADRANGE: //Thread range -> request is client to server... for response only server to client
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("TP")), data);
                break;
            case (int)Command.MESSAGERANGE: //Message range -> request is client to server... for response only server to client
                result = ExtensionMethods.Concat(ExtensionMethods.Concat(ExtensionMethods.GetByteArray((ushort)(2 + data.Length)), ExtensionMethods.GetByteArray("MT")), data);
                break;
        }
        return result;
    }

    /// <summary>
    /// Parses one frame from the start of bytes; any bytes after it are ignored. At least 4 bytes
    /// are needed for the length and code.
    /// </summary>
    public void SetPacketFromBytes(byte[] bytes) {
        if (bytes != null && bytes.Length >3) {
            ushort length = ExtensionMethods.GetUInt16(bytes);
            // A length under 2 cannot hold the code. A buffer shorter than length + 2 holds only
            // part of a frame, so it is reported as INVALID with null data; the receive loop
            // relies on that null.
            if (length < 2 || bytes.Length < length + 2) {
                command = (int)Command.INVALID;
                data = null;
                return;
            }
            string sCommand = ExtensionMethods.GetString(ExtensionMethods.SubArray(bytes, 2, 2));
            switch (sCommand) {
                case "PI":
                    command = (int)Command.INIT;
                    break;
                case "NI":
                    command = (int)Command.SETNICK;
                    break;
                case "GN":
                    command = (int)Command.GETNICK;
                    break;
                case "TS":
                    command = (int)Command.THREADCREATE;
                    break;
                case "MS":
                    command = (int)Command.MESSAGECREATE;
                    break;
                case "TI":
                    command = (int)Command.THREADINFO;
                    break;
                case "MI":
                    command = (int)Command.MESSAGEINFO;
                    break;
                case "TP":
                    command = (int)Command.THREADRANGE;
                    break;
                case "MT":
                    command = (int)Command.MESSAGERANGE;
                    break;
                // An unknown code still keeps its data, so the frame is consumed rather than
                // stalling the stream.
                default:
                    command = (int)Command.INVALID;
                    break;
            }
            // Example: length 7 gives 5 data bytes starting at offset 4.
            data = ExtensionMethods.SubArray<byte>(bytes, 4, length - 2);
        }
        else {
            command = (int)Command.INVALID;
            data = null;
        }
    }
}
