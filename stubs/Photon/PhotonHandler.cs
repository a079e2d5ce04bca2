// Stand-in for PUN's hidden PhotonHandler and its connection (peer) to the room server.
// A MonoBehaviour kept across scene loads services the socket once a frame without blocking the frame.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using PhotonWire;

internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.Service();
    }

    void OnDestroy()
    {
        // Nothing would service the connection any more (the tests reset the engine between tests).
        PhotonNetwork.HandlerDestroyed(this);
    }
}

// One connection: connecting in the background, then non-blocking reads and queued writes that
// go out together once a frame (loopback writes are quick enough to make synchronously).
internal sealed class Link
{
    readonly Socket socket;
    readonly FrameReader frames = new FrameReader();
    readonly MemoryStream outgoing = new MemoryStream();
    readonly byte[] buffer = new byte[65536];
    internal Task connecting;
    internal bool welcomed;
    internal DisconnectCause? lost;

    internal Link(string address, int port)
    {
        socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
        socket.NoDelay = true;
        try
        {
            connecting = socket.ConnectAsync(address, port);
        }
        catch (Exception e)
        {
            connecting = Task.FromException(e);
        }
    }

    // Queues a message; throws ArgumentException when a value cannot be sent.
    internal void Send(object[] message)
    {
        byte[] frame = Protocol.Frame(message);
        outgoing.Write(frame, 0, frame.Length);
    }

    internal void Flush()
    {
        if (connecting != null || lost.HasValue || outgoing.Length == 0)
        {
            return;
        }
        try
        {
            socket.Send(outgoing.GetBuffer(), 0, (int)outgoing.Length, SocketFlags.None);
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
            lost = DisconnectCause.Exception;
        }
        outgoing.SetLength(0);
    }

    // Reads whatever has arrived; notes a closed or broken connection.
    internal void Receive()
    {
        if (lost.HasValue)
        {
            return;
        }
        try
        {
            while (socket.Poll(0, SelectMode.SelectRead))
            {
                int count = socket.Receive(buffer);
                if (count == 0)
                {
                    lost = DisconnectCause.DisconnectByServer;
                    return;
                }
                frames.Append(buffer, count);
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
            lost = DisconnectCause.Exception;
        }
    }

    internal bool Next(out object[] message)
    {
        try
        {
            return frames.TryNext(out message);
        }
        catch (InvalidDataException e)
        {
            UnityEngine.Debug.LogError("Photon: a bad message arrived from the room server: " + e.Message);
            lost = DisconnectCause.Exception;
            message = null;
            return false;
        }
    }

    internal void Close()
    {
        if (connecting != null)
        {
            connecting.ContinueWith(t => t.Exception, TaskContinuationOptions.ExecuteSynchronously);
        }
        socket.Close();
    }
}
