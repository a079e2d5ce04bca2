// Stand-in for the Photon room server (a console program on 127.0.0.1).
// Rooms per game version, actors and the master client, matchmaking, events relayed in one order
// per room, and the buffer replayed to late joiners.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PhotonWire;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 5055;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port >= 0 && port <= 65535)
            {
                i++;
            }
            else
            {
                Console.Error.WriteLine("usage: PhotonServer [--port N]");
                return 2;
            }
        }
        // This stub takes only TCP connections on loopback, and this one process does both
        // matchmaking and the rooms. In Photon, 5055 is a UDP port, and name, master and game
        // servers are separate.
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        try
        {
            listener.Start();
        }
        catch (SocketException e)
        {
            Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + e.Message);
            return 1;
        }
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Console.Out.WriteLine("Photon room server listening on 127.0.0.1:" + port);
        Console.Out.Flush();
        RoomServer server = new RoomServer();
        while (true)
        {
            Socket socket;
            try
            {
                socket = listener.AcceptSocket();
            }
            catch (SocketException e)
            {
                RoomServer.Log("accept failed: " + e.Message);
                continue;
            }
            server.Accept(socket);
        }
    }
}

// All room state, changed under one lock: that lock is what puts a room's events in one order.
internal sealed class RoomServer
{
    /// <summary>
    /// These error codes are small numbers of this stub's own, not the values Photon's ErrorCode
    /// class gives for the same failures.
    /// </summary>
    const short ErrorExists = 1, ErrorMissing = 2, ErrorClosed = 3, ErrorFull = 4, ErrorNoMatch = 5, ErrorState = 6;

    readonly object gate = new object();
    public List<Peer> Batch;   // the receivers of what one read is making the server send
    readonly List<Room> rooms = new List<Room>();   // creation order: oldest first
    int nextPeer;
    int nextRoom;

    public void Accept(Socket socket)
    {
        socket.NoDelay = true;
        Peer peer = new Peer(this, socket, Interlocked.Increment(ref nextPeer));
        Log("peer " + peer.Id + " connected from " + socket.RemoteEndPoint);
        peer.Start();
    }

    public static void Log(string text)
    {
        Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
    }

    // Called by a peer's reader with every whole message that arrived in one read. What they make
    // the server send goes to each receiver in one write, as a client's own batch would arrive,
    // so that the receiver handles it in one frame.
    public void Received(Peer peer, List<object[]> messages)
    {
        lock (gate)
        {
            Batch = new List<Peer>();
            foreach (object[] message in messages)
            {
                if (!peer.Closed)
                {
                    Handle(peer, message);
                }
            }
            List<Peer> batched = Batch;
            Batch = null;
            batched.ForEach(p => p.Release());
        }
    }

    public void Closed(Peer peer)
    {
        lock (gate)
        {
            if (peer.Room != null)
            {
                RemoveActor(peer);
            }
            Log("peer " + peer.Id + " disconnected");
        }
    }

    void Handle(Peer peer, object[] message)
    {
        byte code = (byte)message[0];
        if (code == Op.Hello)
        {
            peer.Version = (string)message[1] ?? string.Empty;
            peer.Send(Protocol.Frame(new object[] { Op.Welcome }));
            Log("peer " + peer.Id + " says hello with game version \"" + peer.Version + "\"");
            return;
        }
        if (peer.Version == null)
        {
            throw new InvalidDataException("message " + code + " before hello");
        }
        switch (code)
        {
            case Op.CreateRoom:
                CreateRoom(peer, (string)message[1], (int)message[2], (bool)message[3], (bool)message[4], (Hashtable)message[5]);
                break;
            case Op.JoinRoom:
                JoinRoom(peer, (string)message[1]);
                break;
            case Op.JoinRandom:
                JoinRandom(peer, (Hashtable)message[1], (int)message[2]);
                break;
            case Op.LeaveRoom:
                if (peer.Room != null)
                {
                    RemoveActor(peer);
                }
                peer.Send(Protocol.Frame(new object[] { Op.Left }));
                break;
            case Op.Raise:
                Raise(peer, (byte)message[1], (bool)message[2], (int)message[3], (object[])message[4]);
                break;
            case Op.DestroyPlayer:
                DestroyPlayer(peer, (int)message[1]);
                break;
            case Op.State:
                State(peer, (int)message[1], (int)message[2], (object[])message[3]);
                break;
            default:
                throw new InvalidDataException("unknown message " + code);
        }
    }

    void Fail(Peer peer, byte request, short error, string text)
    {
        Log("peer " + peer.Id + ": request " + request + " failed: " + text);
        peer.Send(Protocol.Frame(new object[] { Op.Failed, request, (int)error, text }));
    }

    Room Find(string version, string name)
    {
        return rooms.Find(r => r.Version == version && r.Name == name);
    }

    void CreateRoom(Peer peer, string name, int maxPlayers, bool isOpen, bool isVisible, Hashtable properties)
    {
        if (peer.Room != null)
        {
            Fail(peer, Op.CreateRoom, ErrorState, "Already in a room.");
            return;
        }
        if (string.IsNullOrEmpty(name))
        {
            do
            {
                name = "Room" + (++nextRoom) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            }
            while (Find(peer.Version, name) != null);
        }
        if (Find(peer.Version, name) != null)
        {
            Fail(peer, Op.CreateRoom, ErrorExists, "A room named \"" + name + "\" already exists.");
            return;
        }
        Room room = new Room
        {
            Name = name,
            Version = peer.Version,
            MaxPlayers = maxPlayers,
            IsOpen = isOpen,
            IsVisible = isVisible,
            Properties = properties ?? new Hashtable()
        };
        rooms.Add(room);
        Log("room \"" + name + "\" (version \"" + room.Version + "\", max " + maxPlayers + ", open " + isOpen + ", visible " + isVisible + ") created by peer " + peer.Id);
        AddActor(room, peer, true);
    }

    void JoinRoom(Peer peer, string name)
    {
        Room room = Find(peer.Version, name);
        if (peer.Room != null)
        {
            Fail(peer, Op.JoinRoom, ErrorState, "Already in a room.");
        }
        else if (room == null)
        {
            Fail(peer, Op.JoinRoom, ErrorMissing, "The room \"" + name + "\" does not exist.");
        }
        else if (!room.IsOpen)
        {
            Fail(peer, Op.JoinRoom, ErrorClosed, "The room \"" + name + "\" is closed.");
        }
        else if (room.Full)
        {
            Fail(peer, Op.JoinRoom, ErrorFull, "The room \"" + name + "\" is full.");
        }
        else
        {
            AddActor(room, peer, false);
        }
    }

    void JoinRandom(Peer peer, Hashtable expected, int expectedMaxPlayers)
    {
        if (peer.Room != null)
        {
            Fail(peer, Op.JoinRandom, ErrorState, "Already in a room.");
            return;
        }
        // Rooms are taken oldest first, as in Photon's default FillRoom matchmaking mode. Photon's
        // other matchmaking modes, lobbies and SQL filters have no counterpart in this stub.
        Room room = rooms.Find(r => r.Version == peer.Version && r.IsOpen && r.IsVisible && !r.Full
            && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers) && Matches(expected, r.Properties));
        if (room == null)
        {
            Fail(peer, Op.JoinRandom, ErrorNoMatch, "No open room matches.");
            return;
        }
        AddActor(room, peer, false);
    }

    static bool Matches(Hashtable expected, Hashtable properties)
    {
        if (expected == null)
        {
            return true;
        }
        foreach (DictionaryEntry entry in expected)
        {
            if (!properties.ContainsKey(entry.Key) || !SameValue(entry.Value, properties[entry.Key]))
            {
                return false;
            }
        }
        return true;
    }

    static bool SameValue(object a, object b)
    {
        if (a == null || b == null)
        {
            return a == null && b == null;
        }
        if (IsInteger(a) && IsInteger(b))
        {
            return Convert.ToInt64(a) == Convert.ToInt64(b);
        }
        return a.Equals(b);
    }

    static bool IsInteger(object value)
    {
        return value is byte || value is int || value is long;
    }

    // The join answer first, then the buffered events in order and the observed views' latest
    // states, then the others hear of it.
    void AddActor(Room room, Peer peer, bool created)
    {
        peer.Room = room;
        peer.Actor = room.NextActor++;
        room.Actors.Add(peer);
        if (room.Actors.Count == 1)
        {
            room.Master = peer.Actor;
        }
        int[] actors = room.Actors.ConvertAll(p => p.Actor).ToArray();
        peer.Send(Protocol.Frame(new object[] { Op.Joined, room.Name, peer.Actor, actors, room.Master, created }));
        foreach (BufferedEvent buffered in room.Buffer)
        {
            peer.Send(buffered.Frame);
        }
        foreach (BufferedEvent state in room.States.Values)
        {
            peer.Send(state.Frame);
        }
        byte[] joined = Protocol.Frame(new object[] { Op.PlayerJoined, peer.Actor });
        foreach (Peer other in room.Actors)
        {
            if (other != peer)
            {
                other.Send(joined);
            }
        }
        Log("peer " + peer.Id + " is actor " + peer.Actor + " in room \"" + room.Name + "\" (" + room.Actors.Count + " players, master " + room.Master + ", " + room.Buffer.Count + " buffered events replayed)");
    }

    void RemoveActor(Peer peer)
    {
        Room room = peer.Room;
        int actor = peer.Actor;
        room.Actors.Remove(peer);
        peer.Room = null;
        peer.Actor = 0;
        // An emptied room is removed at once, as Photon does with its default EmptyRoomTtl of 0.
        // This stub has no room time-to-live at all, and no PlayerTtl that would let a departed
        // actor rejoin.
        if (room.Actors.Count == 0)
        {
            rooms.Remove(room);
            Log("actor " + actor + " (peer " + peer.Id + ") left room \"" + room.Name + "\"; the room is empty and removed");
            return;
        }
        if (room.Master == actor)
        {
            room.Master = int.MaxValue;
            foreach (Peer other in room.Actors)
            {
                room.Master = Math.Min(room.Master, other.Actor);
            }
        }
        // A leaving actor's buffered events are always dropped here. Photon drops them only while
        // the room's CleanupCacheOnLeave option is on, which is its default.
        room.Buffer.RemoveAll(e => e.Sender == actor || e.Owner == actor);
        RemoveStates(room, actor);
        byte[] left = Protocol.Frame(new object[] { Op.PlayerLeft, actor, room.Master });
        foreach (Peer other in room.Actors)
        {
            other.Send(left);
        }
        Log("actor " + actor + " (peer " + peer.Id + ") left room \"" + room.Name + "\" (" + room.Actors.Count + " players, master " + room.Master + ")");
    }

    void Raise(Peer peer, byte receivers, bool buffered, int owner, object[] data)
    {
        Room room = peer.Room;
        if (room == null)
        {
            return;
        }
        byte[] frame = Protocol.Frame(new object[] { Op.Event, peer.Actor, data });
        foreach (Peer other in room.Actors)
        {
            bool send = receivers == Receivers.All
                || receivers == Receivers.Others && other != peer
                || receivers == Receivers.Master && other.Actor == room.Master;
            if (send)
            {
                other.Send(frame);
            }
        }
        if (buffered)
        {
            room.Buffer.Add(new BufferedEvent { Sender = peer.Actor, Owner = owner, Frame = frame });
        }
    }

    // An observed view's state goes to the others, and the latest is kept for whoever joins later.
    void State(Peer peer, int viewId, int owner, object[] data)
    {
        Room room = peer.Room;
        if (room == null)
        {
            return;
        }
        byte[] frame = Protocol.Frame(new object[] { Op.Event, peer.Actor, data });
        room.States[viewId] = new BufferedEvent { Sender = peer.Actor, Owner = owner, Frame = frame };
        foreach (Peer other in room.Actors)
        {
            if (other != peer)
            {
                other.Send(frame);
            }
        }
    }

    static void RemoveStates(Room room, int actor)
    {
        foreach (int viewId in new List<int>(room.States.Keys))
        {
            if (room.States[viewId].Owner == actor)
            {
                room.States.Remove(viewId);
            }
        }
    }

    void DestroyPlayer(Peer peer, int actor)
    {
        Room room = peer.Room;
        if (room == null)
        {
            return;
        }
        int removed = room.Buffer.RemoveAll(e => e.Owner == actor);
        RemoveStates(room, actor);
        byte[] frame = Protocol.Frame(new object[] { Op.PlayerDestroyed, actor });
        foreach (Peer other in room.Actors)
        {
            if (other != peer)
            {
                other.Send(frame);
            }
        }
        Log("actor " + peer.Actor + " destroyed the objects of actor " + actor + " in room \"" + room.Name + "\" (" + removed + " buffered events dropped)");
    }
}

internal sealed class Room
{
    public string Name;
    public string Version;
    public int MaxPlayers;      // 0: unlimited
    public bool IsOpen;
    public bool IsVisible;
    public Hashtable Properties;
    public int NextActor = 1;
    public int Master;
    public readonly List<Peer> Actors = new List<Peer>();
    public readonly List<BufferedEvent> Buffer = new List<BufferedEvent>();
    public readonly Dictionary<int, BufferedEvent> States = new Dictionary<int, BufferedEvent>();

    public bool Full
    {
        get { return MaxPlayers > 0 && Actors.Count >= MaxPlayers; }
    }
}

internal sealed class BufferedEvent
{
    public int Sender;      // the actor that sent it
    public int Owner;       // the actor whose object it concerns (an instantiation: the sender; an RPC: the view's owner)
    public byte[] Frame;
}

// One client connection: a reader thread that hands whole messages to the server, and a writer
// thread that sends what the server queued, so that a slow client never holds the lock.
internal sealed class Peer
{
    public readonly int Id;
    public string Version;
    public Room Room;
    public int Actor;
    public volatile bool Closed;

    readonly RoomServer server;
    readonly Socket socket;
    readonly BlockingCollection<byte[]> outbox = new BlockingCollection<byte[]>();
    MemoryStream held;

    public Peer(RoomServer server, Socket socket, int id)
    {
        this.server = server;
        this.socket = socket;
        Id = id;
    }

    public void Start()
    {
        new Thread(ReadLoop) { IsBackground = true, Name = "peer " + Id + " reader" }.Start();
        new Thread(WriteLoop) { IsBackground = true, Name = "peer " + Id + " writer" }.Start();
    }

    public void Send(byte[] frame)
    {
        if (server.Batch != null)
        {
            if (held == null)
            {
                held = new MemoryStream();
                server.Batch.Add(this);
            }
            held.Write(frame, 0, frame.Length);
            return;
        }
        try
        {
            outbox.Add(frame);
        }
        catch (InvalidOperationException)
        {
            // The connection is closing.
        }
    }

    public void Release()
    {
        byte[] frames = held.ToArray();
        held = null;
        Send(frames);
    }

    void ReadLoop()
    {
        FrameReader frames = new FrameReader();
        byte[] buffer = new byte[65536];
        try
        {
            while (true)
            {
                int count = socket.Receive(buffer);
                if (count == 0)
                {
                    break;
                }
                frames.Append(buffer, count);
                List<object[]> messages = new List<object[]>();
                object[] message;
                while (frames.TryNext(out message))
                {
                    messages.Add(message);
                }
                if (messages.Count > 0)
                {
                    server.Received(this, messages);
                }
            }
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception e)
        {
            RoomServer.Log("peer " + Id + " sent a bad message: " + e.Message);
        }
        Closed = true;
        server.Closed(this);
        outbox.CompleteAdding();
    }

    void WriteLoop()
    {
        try
        {
            foreach (byte[] first in outbox.GetConsumingEnumerable())
            {
                MemoryStream batch = new MemoryStream();
                batch.Write(first, 0, first.Length);
                byte[] next;
                while (outbox.TryTake(out next))
                {
                    batch.Write(next, 0, next.Length);
                }
                socket.Send(batch.GetBuffer(), 0, (int)batch.Length, SocketFlags.None);
            }
            socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        socket.Close();
    }
}
