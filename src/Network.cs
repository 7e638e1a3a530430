/*
 * Runs the chat client as a Unity component. Start connects over TCP, sends INIT and starts a
 * reader thread. The reader thread splits the byte stream into packets and pushes them into a ring
 * buffer, and Update pops one packet per frame and reacts to it. Each reply triggers the next
 * request, running from INIT to SETNICK to THREADRANGE to THREADINFO, and the user, message and
 * thread caches hold what comes back. Ids are put into a cache as empty entries before their info
 * is requested, so an id already present is not requested again by these handlers.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Threading;
using ByteArrayExtensionMethods;

public class Network : MonoBehaviour {
    public static string serverHost = "203.0.113.10";
    public static int serverPort = 7281;
    private TcpClient clientSocket;
    private Thread readerThread;

    /// <summary>
    /// The ring buffer holds 64 * 1024 slots. unhandledPointer is the next slot the reader thread
    /// writes and handledPointer the next slot Update reads; equal pointers mean the buffer is
    /// empty.
    /// </summary>
    private static int PACKET_STACK_SIZE = 64 * 1024;
    private Packet[] receivedPacketStack;
    private int handledPointer;
    /// <summary>
    /// Marked volatile so the main thread sees each store the reader thread makes to it.
    /// </summary>
    private volatile int unhandledPointer;

    /// <summary>
    /// Keyed by server id. An entry may be a placeholder whose content has not arrived yet.
    /// </summary>
    private Dictionary<uint, User> userCache;
    private Dictionary<uint, Message> messageCache;
    private Dictionary<uint, MessageThread> threadCache;


    void Start() {
        userCache = new Dictionary<uint, User>();
        messageCache = new Dictionary<uint, Message>();
        threadCache = new Dictionary<uint, MessageThread>();


        // The buffer and caches are created before the reader thread starts, since that thread
        // writes into the buffer as soon as packets arrive.
        receivedPacketStack = new Packet[PACKET_STACK_SIZE];
        clientSocket = new TcpClient();
        // Connect blocks the main thread until connected and throws on failure, so nothing below
        // runs without a connection.
        clientSocket.Connect(serverHost, serverPort); // Server IP and Port

        InitPacket initPack = new InitPacket(0, 1, 1124571689, 0 /* ACCOUNT_PASSWORD */);
        // INIT is written before the reader thread starts, and that thread then queues the reply
        // like any other packet.
        SendData(initPack.GetBytes());

        readerThread = new Thread(new ThreadStart(ReceiveData));
        readerThread.Start();
    }

    void Update() {
        // At most one packet is taken per frame, so a burst of replies is worked through over
        // several frames.
        if (HasUnhandledPackets()) {
            Packet packet = GetPacketFromStack();
            switch (packet.command) {
                case (int)Packet.Command.INIT:
                    InitPacket init = new InitPacket(packet);
                    UnityEngine.Debug.Log("Init --- platform: " + init.GetPlatform() + " - version: " + init.GetVersion() + " - uid: " + init.GetUid());
                    //set nick
                    NickPacket nick = new NickPacket("");
                    SendData(nick.GetBytes());
                    break;
                case (int)Packet.Command.GETNICK:
                    NickPacket userNick = new NickPacket(packet);
                    if (userCache.ContainsKey(userNick.GetUID())) {
                        userCache[userNick.GetUID()].name = userNick.GetNick();
                    }
                    else {
                        userCache.Add(userNick.GetUID(), new User());
                        userCache[userNick.GetUID()].name = userNick.GetNick();
                    }
                    break;
                case (int)Packet.Command.SETNICK:
                    NickPacket ownNick = new NickPacket(packet);
                    UnityEngine.Debug.Log("Own name received: " + ownNick.GetNick());
                    //request threads
                    ThreadRangePacket threadRange = new ThreadRangePacket(0);
                    SendData(threadRange.GetBytes());
                    break;
                case (int)Packet.Command.THREADCREATE:
                    ThreadPacket createdThread = new ThreadPacket(packet);
                    UnityEngine.Debug.Log("Thread packet received: " + createdThread.GetID() + " (reqid: " + createdThread.GetRequestID() + ")");
                    //send message to thread
                    MessagePacket newMessage = new MessagePacket(createdThread.GetID(), 54321, "Varpisti homppeli!!!1");
                    SendData(newMessage.GetBytes());
                    break;
                case (int)Packet.Command.MESSAGECREATE:
                    MessagePacket createdMessage = new MessagePacket(packet);
                    UnityEngine.Debug.Log("New message (id: " + createdMessage.GetID() + ") in thread: " + createdMessage.GetThreadID() + " (reqid: " + createdMessage.GetRequestID() + ")");
                    break;
                case (int)Packet.Command.THREADINFO:
                    ThreadPacket receivedThread = new ThreadPacket(packet);
                    // The entry may be a placeholder added by a range reply; Update fills it in
                    // and sets hasContent.
                    if (threadCache.ContainsKey(receivedThread.GetID())) {
                        threadCache[receivedThread.GetID()].Update(receivedThread.GetUID(), receivedThread.GetText(), receivedThread.GetTimestamp());
                    }
                    else {
                        threadCache.Add(receivedThread.GetID(), new MessageThread());
                        threadCache[receivedThread.GetID()].Update(receivedThread.GetUID(), receivedThread.GetText(), receivedThread.GetTimestamp());
                    }
                    // A new author gets an empty User at once plus one GETNICK request, so later
                    // threads or messages by the same author do not ask for the nick again.
                    if (!userCache.ContainsKey(receivedThread.GetUID())) {
                        userCache.Add(receivedThread.GetUID(), new User());
                        NickPacket threadAuthorNick = new NickPacket(receivedThread.GetUID());
                        SendData(threadAuthorNick.GetBytes());
                    }
                    break;
                case (int)Packet.Command.MESSAGEINFO:
                    MessagePacket receivedMessage = new MessagePacket(packet);
                    if (messageCache.ContainsKey(receivedMessage.GetID())) {
                        messageCache[receivedMessage.GetID()].Update(receivedMessage.GetUID(), receivedMessage.GetText(), receivedMessage.GetTimestamp());
                    }
                    else {
                        messageCache.Add(receivedMessage.GetID(), new Message());
                        messageCache[receivedMessage.GetID()].Update(receivedMessage.GetUID(), receivedMessage.GetText(), receivedMessage.GetTimestamp());
                    }
                    if (!userCache.ContainsKey(receivedMessage.GetUID())) {
                        userCache.Add(receivedMessage.GetUID(), new User());
                        NickPacket messageAuthorNick = new NickPacket(receivedMessage.GetUID());
                        SendData(messageAuthorNick.GetBytes());
                    }
                    break;
                case (int)Packet.Command.THREADRANGE:
                    ThreadRangePacket receivedThreadRange = new ThreadRangePacket(packet);
                    uint[] threads = receivedThreadRange.GetThreads();
                    // Sized for the worst case where every id is new; queryPointer counts how many
                    // slots are used.
                    uint[] queryThreads = new uint[threads.Length];
                    int queryPointer = 0;
                    for (int i = 0; i < threads.Length; i++) {
                        if ( ! threadCache.ContainsKey( threads[i] ) ) {
                            // Adding the placeholder here stops an id that repeats in this list,
                            // or arrives in a later range, from being queried twice.
                            threadCache.Add(threads[i], new MessageThread());
                            queryThreads[queryPointer++] = threads[i];
                        }
                    }
                    if(queryPointer > 0) {
                        // Copies only the used slots, since ThreadPacket encodes every element.
                        // With 5 ids of which 2 are new, the request carries 8 bytes.
                        uint[] tempArray = new uint[queryPointer];
                        for(int i = 0; i < queryPointer; i++) {
                            tempArray[i] = queryThreads[i];
                        }
                        ThreadPacket threadInfo = new ThreadPacket(tempArray);
                        SendData(threadInfo.GetBytes());
                    }
                    break;
                case (int)Packet.Command.MESSAGERANGE:
                    MessageRangePacket messageRange = new MessageRangePacket(packet);
                    uint[] messages = messageRange.GetMessages();
                    // The thread entry must exist before AddRange below indexes it. If the range
                    // arrives for an unknown thread, its info is requested as well.
                    if( ! threadCache.ContainsKey( messageRange.GetThreadID() ) ) {
                        threadCache.Add(messageRange.GetThreadID(), new MessageThread());
                        ThreadPacket threadInfo = new ThreadPacket(messageRange.GetThreadID());
                        SendData(threadInfo.GetBytes());
                    }
                    threadCache[messageRange.GetThreadID()].AddRange(messages);


                    // Uses the same placeholder-then-query pattern as for threads, sending one
                    // MESSAGEINFO request for all new ids.
                    uint[] queryMessages = new uint[messages.Length];
                    int messagePointer = 0;
                    for (int i = 0; i < messages.Length; i++) {
                        if (!messageCache.ContainsKey(messages[i])) {
                            messageCache.Add(messages[i], new Message());
                            queryMessages[messagePointer++] = messages[i];
                        }
                    }
                    if (messagePointer > 0) {
                        uint[] tempArray = new uint[messagePointer];
                        for (int i = 0; i < messagePointer; i++) {
                            tempArray[i] = queryMessages[i];
                        }
                        MessagePacket messageInfo = new MessagePacket(tempArray);
                        SendData(messageInfo.GetBytes());
                    }
                    break;
                case (int)Packet.Command.INVALID:
                    UnityEngine.Debug.Log("Invalid packet");
                    break;
            }
        }
    }

    /// <summary>
    /// Called from the reader thread. The pointers are shared with Update without locking, so the
    /// two sides need the one-writer, one-reader split: the slot is written before the pointer
    /// moves past it, and the pointer moves in one store.
    /// </summary>
    void AddPacketToStack(Packet packet) {
        // The write index wraps after the last slot, so from 65535 the next index is 0.
        int nextPointer = unhandledPointer + 1;
        if (nextPointer == PACKET_STACK_SIZE) {
            nextPointer = 0;
        }
        receivedPacketStack[unhandledPointer] = packet;
        unhandledPointer = nextPointer;
    }

    /// <summary>
    /// Returns null on an empty buffer; Update calls it only after HasUnhandledPackets.
    /// </summary>
    Packet GetPacketFromStack() {
        Packet result = null;
        if (handledPointer != unhandledPointer) {
            // Only the main thread moves handledPointer, so it needs no volatile; it wraps the
            // same way as the write index.
            result = receivedPacketStack[handledPointer++];
            if (handledPointer == PACKET_STACK_SIZE) {
                handledPointer = 0;
            }
        }
        return result;
    }
    bool HasUnhandledPackets() {
        if (handledPointer != unhandledPointer) {
            return true;
        }
        return false;
    }

    void SendData(byte[] msg) {
        // Called from Start and Update on the main thread, while the reader thread reads the same
        // stream.
        NetworkStream serverStream = clientSocket.GetStream();
        serverStream.Write(msg, 0, msg.Length);
    }

    /// <summary>
    /// Holds bytes received but not yet parsed. Only the reader thread touches it, and it can hold
    /// a partial packet between reads.
    /// </summary>
    byte[] receiveStream;

    void ReceiveData() {
        {
            NetworkStream clientStream = clientSocket.GetStream();
            receiveStream = new byte[0];

            while (true) {
                if (clientStream.CanRead) {
                    byte[] buffer = new byte[clientSocket.ReceiveBufferSize];
                    int bytesRead = clientStream.Read(buffer, 0, clientSocket.ReceiveBufferSize);
                    // Zero bytes means the server closed the connection.
                    if (bytesRead == 0) {
                        break;
                    }
                    // A read can return part of a packet or several packets, so the bytes are
                    // appended here and parsed from the combined buffer.
                    receiveStream = ExtensionMethods.Concat(receiveStream, ExtensionMethods.SubArray(buffer, 0, bytesRead));

                    bool processingDone = false;

                    while (!processingDone) {
                        // Parses as many whole frames as the buffer holds. SetPacketFromBytes
                        // leaves data null when fewer than 4 bytes are present or the declared
                        // length has not all arrived, and the loop then waits for the next read.
                        Packet packet = new Packet();
                        packet.SetPacketFromBytes(receiveStream);
                        if(packet.data == null || packet.data.Length > receiveStream.Length + 4) {
                            processingDone = true;
                        }
                        else {
                            // Frames with an unknown tag are queued too, as INVALID.
                            AddPacketToStack(packet);
                            // Each frame is a 2-byte length, a 2-byte tag and the data, so 4 +
                            // data.Length bytes are dropped. For example, a length field of 6
                            // means 4 data bytes and an 8-byte frame.
                            receiveStream = ExtensionMethods.SubArray(receiveStream, 4 + packet.data.Length);
                            if (receiveStream.Length == 0) {
                                processingDone = true;
                            }
                        }
                    }
                }
                else {
                    UnityEngine.Debug.Log("Can't read from stream");
                    break;
                }
            }
        }
    }
}
