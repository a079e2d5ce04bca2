// Stand-in for the Photon PUN (classic) client's types (PhotonView, PhotonPlayer, PhotonStream, RoomOptions...).
// Only the members the game's scripts call; PhotonNetwork is in PhotonNetwork.cs, the connection in PhotonHandler.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum ServerConnection { MasterServer, GameServer }
public enum MatchmakingMode : byte { FillRoom, SerialMatching, RandomMatching }
public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class TypedLobby
{
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

// Where ConnectUsingSettings connects (PhotonNetwork.PhotonServerSettings); the start sets it.
public class ServerSettings
{
    public string ServerAddress = "127.0.0.1";
    public int ServerPort = 5055;
}

public class PhotonPlayer
{
    public int ID;

    public override string ToString()
    {
        return "#" + ID;
    }
}

public struct PhotonMessageInfo
{
}

// The values one view's observed components write, read back in the same order on the others.
public class PhotonStream
{
    readonly bool writing;
    readonly List<object> values;
    int next;

    internal PhotonStream(bool writing, List<object> values)
    {
        this.writing = writing;
        this.values = values;
    }

    public bool isWriting
    {
        get { return writing; }
    }

    internal List<object> Values
    {
        get { return values; }
    }

    public void SendNext(object obj)
    {
        if (!writing)
        {
            Debug.LogError("PhotonStream.SendNext() called on a stream that is reading.");
            return;
        }
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        if (writing)
        {
            Debug.LogError("PhotonStream.ReceiveNext() called on a stream that is writing.");
            return null;
        }
        if (next >= values.Count)
        {
            Debug.LogError("PhotonStream.ReceiveNext() read past the " + values.Count + " values that were sent.");
            return null;
        }
        return values[next++];
    }
}

public class NetworkingPeer
{
    public ServerConnection Server
    {
        get { return PhotonNetwork.inRoomNow ? ServerConnection.GameServer : ServerConnection.MasterServer; }
    }
}

public static class SceneManagerHelper
{
    public static int ActiveSceneBuildIndex
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; }
    }
}

// A networked object's identity. Scene views get fixed ids (1..999) from the start and belong to
// the master client (ownerId 0); PhotonNetwork.Instantiate gives actorNr * 1000 + n to its copies.
public class PhotonView : Photon.MonoBehaviour
{
    int id;
    public int ownerId;
    public List<Component> ObservedComponents = new List<Component>();

    public int viewID
    {
        get { return id; }
        set
        {
            int old = id;
            id = value;
            PhotonNetwork.RegisterView(this, old);
        }
    }

    public bool isMine
    {
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.Rpc(this, methodName, target, parameters ?? new object[0]);
    }

    void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }
}
