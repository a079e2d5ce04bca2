// Stand-in for PUN's PhotonNetwork static class.
// Connecting to the room server, rooms and players, the master client, Instantiate, RPCs, observed
// components, and the callbacks the scripts define.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PhotonWire;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    enum Pending { None, Create, Join, JoinRandom, Leave }

    // The data of the events in a room (Op.Raise / Op.Event): the first element says which.
    const byte KindInstantiate = 1;     // prefab name, position (float[3]), rotation (float[4]), view ids (int[])
    const byte KindRpc = 2;             // view id, method name, arguments (object[])
    const byte KindSerialize = 3;       // view id, values (object[])


    public static bool autoJoinLobby = true;
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static NetworkingPeer networkingPeer = new NetworkingPeer();

    static PhotonHandler handler;
    static Link link;
    static string gameVersion;
    static Pending pending;
    static bool inRoom;
    static int masterId;
    static int lastViewNumber;
    static readonly PhotonPlayer localPlayer = new PhotonPlayer { ID = -1 };
    static readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer>();
    static readonly List<KeyValuePair<GameObject, int>> networkObjects = new List<KeyValuePair<GameObject, int>>();
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly Dictionary<(Type, string, int), MethodInfo> callbackMethods = new Dictionary<(Type, string, int), MethodInfo>();
    static readonly Dictionary<(Type, string), List<MethodInfo>> rpcMethods = new Dictionary<(Type, string), List<MethodInfo>>();

    public static bool connected
    {
        get { return link != null && link.welcomed; }
    }

    public static bool connectedAndReady
    {
        get { return connected && pending == Pending.None; }
    }

    public static bool isMasterClient
    {
        get { return masterId == localPlayer.ID; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static PhotonPlayer[] playerList
    {
        get
        {
            PhotonPlayer[] list = new PhotonPlayer[inRoom ? players.Count : 0];
            if (inRoom)
            {
                players.Values.CopyTo(list, 0);
            }
            return list;
        }
    }

    internal static bool inRoomNow
    {
        get { return inRoom; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (link != null)
        {
            Debug.LogWarning("ConnectUsingSettings() failed: the client is already " + (link.welcomed ? "connected." : "connecting."));
            return false;
        }
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        PhotonNetwork.gameVersion = gameVersion;
        pending = Pending.None;
        link = new Link(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort);
        return true;
    }

    /// <summary>
    /// Only clears the room and closes the socket, with no callback; PUN reports
    /// OnDisconnectedFromPhoton once the disconnect completes.
    /// </summary>
    public static void Disconnect()
    {
        if (link == null)
        {
            return;
        }
        Link old = link;
        link = null;
        pending = Pending.None;
        ClearRoom();
        old.Flush();
        old.Close();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return CreateRoom(roomName, roomOptions, typedLobby, null);
    }

    /// <summary>
    /// The typedLobby, expectedUsers and roomOptions.CustomRoomPropertiesForLobby are ignored here,
    /// while PUN uses them to pick the lobby, reserve slots for those users and list those
    /// properties in the lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!CanRequest("CreateRoom"))
        {
            return false;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        return Request(Pending.Create, new object[] { Op.CreateRoom, roomName, (int)options.MaxPlayers, options.IsOpen, options.IsVisible, options.CustomRoomProperties });
    }

    public static bool JoinRoom(string roomName)
    {
        return JoinRoom(roomName, null);
    }

    public static bool JoinRoom(string roomName, string[] expectedUsers)
    {
        if (!CanRequest("JoinRoom"))
        {
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom() failed: a room name is needed.");
            return false;
        }
        return Request(Pending.Join, new object[] { Op.JoinRoom, roomName });
    }

    /// <summary>
    /// The matchingType, typedLobby, sqlLobbyFilter and expectedUsers are ignored, unlike PUN,
    /// which passes them to the server's random matchmaking.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!CanRequest("JoinRandomRoom"))
        {
            return false;
        }
        return Request(Pending.JoinRandom, new object[] { Op.JoinRandom, expectedCustomRoomProperties, (int)expectedMaxPlayers });
    }

    static bool CanRequest(string operation)
    {
        string reason = null;
        if (!connected)
        {
            reason = "the client is not connected to the master server";
        }
        else if (inRoom)
        {
            reason = "the client is in a room";
        }
        else if (pending != Pending.None)
        {
            reason = "another room operation is pending";
        }
        if (reason != null)
        {
            Debug.LogError(operation + "() failed: " + reason + ".");
        }
        return reason == null;
    }

    static bool Request(Pending operation, object[] message)
    {
        try
        {
            link.Send(message);
        }
        catch (ArgumentException e)
        {
            Debug.LogError("The room request was not sent: " + e.Message + ".");
            return false;
        }
        pending = operation;
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("LeaveRoom() failed: the client is not in a room.");
            return false;
        }
        inRoom = false;
        pending = Pending.Leave;
        link.Send(new object[] { Op.LeaveRoom });
        return true;
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null)
        {
            Debug.LogError("DestroyPlayerObjects() failed: the player is null.");
            return;
        }
        if (!inRoom)
        {
            return;
        }
        // There is no owner check here, unlike PUN, where only the master client may destroy
        // another player's objects and any other caller gets an error.
        DestroyObjectsOf(targetPlayer.ID);
        link.Send(new object[] { Op.DestroyPlayer, targetPlayer.ID });
    }

    /// <summary>
    /// The group is ignored, while PUN puts the new object's views in that interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom)
        {
            Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\") failed: the client is not in a room.");
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\") failed: there is no such prefab in Resources.");
            return null;
        }
        int[] ids = new int[prefab.GetComponentsInChildren<PhotonView>(true).Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = AllocateViewId();
        }
        object[] data = new object[] { KindInstantiate, prefabName, new float[] { position.x, position.y, position.z }, new float[] { rotation.x, rotation.y, rotation.z, rotation.w }, ids };
        // No script of the copy, on this client or the others, gets OnPhotonInstantiate, which PUN
        // calls on the new object.
        return Spawn(prefab, position, rotation, ids, localPlayer.ID, () => Raise(Receivers.Others, true, localPlayer.ID, data));
    }

    /// <summary>
    /// This stub has an empty body, unlike PUN, which frees a manually allocated id for reuse.
    /// </summary>
    public static void UnAllocateViewID(int viewID)
    {
        // The ids are not reused while their views live, so there is nothing to give back.
    }

    static int AllocateViewId()
    {
        for (int tries = 0; tries < 999; tries++)
        {
            lastViewNumber = lastViewNumber % 999 + 1;
            int id = localPlayer.ID * 1000 + lastViewNumber;
            if (FindView(id) == null)
            {
                return id;
            }
        }
        Debug.LogError("PhotonNetwork.Instantiate: all 999 view ids of actor " + localPlayer.ID + " are in use.");
        return localPlayer.ID * 1000 + lastViewNumber;
    }

    // Copies the prefab inactive, so that the scripts wake (Awake) with their view ids and owner set.
    static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int[] ids, int owner, Action beforeWake)
    {
        bool active = prefab.activeSelf;
        GameObject go;
        prefab.SetActive(false);
        try
        {
            go = Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            prefab.SetActive(active);
        }
        PhotonView[] found = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < found.Length; i++)
        {
            found[i].ownerId = owner;
            if (i < ids.Length)
            {
                found[i].viewID = ids[i];
            }
        }
        networkObjects.RemoveAll(pair => pair.Key == null);
        networkObjects.Add(new KeyValuePair<GameObject, int>(go, owner));
        if (beforeWake != null)
        {
            beforeWake();
        }
        if (active)
        {
            go.SetActive(true);
        }
        return go;
    }

    static void DestroyObjectsOf(int actor)
    {
        foreach (KeyValuePair<GameObject, int> pair in networkObjects.ToArray())
        {
            if (pair.Value == actor)
            {
                if (pair.Key != null)
                {
                    Object.Destroy(pair.Key);
                }
                networkObjects.Remove(pair);
            }
        }
    }

    // Leaves the room on this side: its objects are destroyed and the outside-room values return.
    static void ClearRoom()
    {
        foreach (KeyValuePair<GameObject, int> pair in networkObjects)
        {
            if (pair.Key != null)
            {
                Object.Destroy(pair.Key);
            }
        }
        networkObjects.Clear();
        inRoom = false;
        players.Clear();
        masterId = 0;
        localPlayer.ID = -1;
    }

    internal static void RegisterView(PhotonView view, int oldId)
    {
        PhotonView current;
        if (oldId != 0 && views.TryGetValue(oldId, out current) && ReferenceEquals(current, view))
        {
            views.Remove(oldId);
        }
        if (view.viewID != 0)
        {
            if (views.TryGetValue(view.viewID, out current) && current != null && !ReferenceEquals(current, view))
            {
                Debug.LogWarning("Two PhotonViews have the view id " + view.viewID + ": " + current.name + " and " + view.name + "; the last one is used.");
            }
            views[view.viewID] = view;
        }
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView current;
        if (views.TryGetValue(view.viewID, out current) && ReferenceEquals(current, view))
        {
            views.Remove(view.viewID);
        }
    }

    static PhotonView FindView(int viewID)
    {
        PhotonView view;
        views.TryGetValue(viewID, out view);
        return view == null ? null : view;
    }

    static void Raise(byte receivers, bool buffered, int owner, object[] data)
    {
        link.Send(new object[] { Op.Raise, receivers, buffered, owner, data });
    }

    internal static void Rpc(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        if (!inRoom)
        {
            Debug.LogError("RPC \"" + method + "\" was not sent: the client is not in a room.");
            return;
        }
        if (view.viewID == 0)
        {
            Debug.LogError("RPC \"" + method + "\" was not sent: the PhotonView on " + view.name + " has no view id.");
            return;
        }
        bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient && isMasterClient;
        bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer;
        byte receivers = Receivers.Others;
        if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
        {
            receivers = Receivers.All;
        }
        else if (target == PhotonTargets.MasterClient)
        {
            receivers = Receivers.Master;
        }
        if (!(target == PhotonTargets.MasterClient && isMasterClient))
        {
            try
            {
                Raise(receivers, buffered, view.ownerId, new object[] { KindRpc, view.viewID, method, args });
            }
            catch (ArgumentException e)
            {
                Debug.LogError("RPC \"" + method + "\" was not sent: " + e.Message + ".");
                return;
            }
        }
        if (local)
        {
            ExecuteRpc(view, method, args);
        }
    }

    // Runs the [PunRPC] methods of that name on the view's object whose parameters take the arguments.
    static void ExecuteRpc(PhotonView view, string method, object[] args)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour target in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            object[] callArgs;
            MethodInfo info = FindRpcMethod(target.GetType(), method, args, out callArgs);
            if (info == null)
            {
                continue;
            }
            found = true;
            Invoke(target, info, callArgs);
        }
        if (!found)
        {
            Debug.LogError("RPC \"" + method + "\" with " + args.Length + " arguments: no [PunRPC] method of that name takes them on " + view.name + " (view id " + view.viewID + ").");
        }
    }

    static MethodInfo FindRpcMethod(Type type, string name, object[] args, out object[] callArgs)
    {
        List<MethodInfo> candidates;
        if (!rpcMethods.TryGetValue((type, name), out candidates))
        {
            candidates = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.IsDefined(typeof(PunRPC), true))
                    {
                        candidates.Add(m);
                    }
                }
            }
            rpcMethods[(type, name)] = candidates;
        }
        callArgs = args;
        foreach (MethodInfo m in candidates)
        {
            ParameterInfo[] parameters = m.GetParameters();
            if (parameters.Length == args.Length && Fits(parameters, args))
            {
                return m;
            }
        }
        // A [PunRPC] method whose last parameter is PhotonMessageInfo is matched here only when
        // that parameter is optional, whereas PUN fills in the PhotonMessageInfo itself.
        foreach (MethodInfo m in candidates)
        {
            ParameterInfo[] parameters = m.GetParameters();
            if (parameters.Length > args.Length && Fits(parameters, args) && Array.TrueForAll(parameters, p => p.Position < args.Length || p.IsOptional))
            {
                callArgs = new object[parameters.Length];
                args.CopyTo(callArgs, 0);
                for (int i = args.Length; i < parameters.Length; i++)
                {
                    callArgs[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : Type.Missing;
                }
                return m;
            }
        }
        return null;
    }

    static bool Fits(ParameterInfo[] parameters, object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    // Calls a script's method the way the engine calls a message: an IEnumerator runs as a
    // coroutine, an exception is logged and the caller goes on.
    static void Invoke(UnityEngine.MonoBehaviour target, MethodInfo method, object[] args)
    {
        try
        {
            IEnumerator routine = method.Invoke(target, args) as IEnumerator;
            if (routine != null)
            {
                target.StartCoroutine(routine);
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    // A PUN callback: every MonoBehaviour on an active object that defines a method of that name
    // gets it, with the arguments if the method takes them.
    static void Callback(string name, params object[] args)
    {
        foreach (UnityEngine.MonoBehaviour target in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                continue;
            }
            MethodInfo method = FindCallback(target.GetType(), name, args.Length);
            if (method != null)
            {
                Invoke(target, method, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    static MethodInfo FindCallback(Type type, string name, int argCount)
    {
        MethodInfo found;
        if (!callbackMethods.TryGetValue((type, name, argCount), out found))
        {
            MethodInfo withoutArgs = null;
            for (Type t = type; found == null && t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.Name == name ? m.GetParameters().Length : -1;
                    if (count > 0 && count == argCount)
                    {
                        found = m;
                        break;
                    }
                    if (count == 0 && withoutArgs == null)
                    {
                        withoutArgs = m;
                    }
                }
            }
            found = found ?? withoutArgs;
            callbackMethods[(type, name, argCount)] = found;
        }
        return found;
    }

    // Once a frame, from the handler: connect, send what was queued, handle what arrived, stream
    // the observed components.
    internal static void Service()
    {
        Link current = link;
        if (current == null)
        {
            return;
        }
        if (current.connecting != null)
        {
            if (!current.connecting.IsCompleted)
            {
                return;
            }
            if (!current.connecting.IsCompletedSuccessfully)
            {
                link = null;
                current.Close();
                Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            current.connecting = null;
            current.Send(new object[] { Op.Hello, gameVersion });
        }
        current.Flush();
        current.Receive();
        object[] message;
        while (link == current && current.Next(out message))
        {
            Handle(current, message);
        }
        if (link == current && current.lost.HasValue)
        {
            Lost(current);
            return;
        }
        if (link == current && inRoom)
        {
            SerializeViews();
        }
        if (link == current)
        {
            current.Flush();
        }
    }

    static void Lost(Link current)
    {
        bool wasConnected = current.welcomed;
        DisconnectCause cause = current.lost.Value;
        link = null;
        pending = Pending.None;
        current.Close();
        ClearRoom();
        if (wasConnected)
        {
            Callback("OnConnectionFail", cause);
            Callback("OnDisconnectedFromPhoton");
        }
        else
        {
            Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
        }
    }

    internal static void HandlerDestroyed(PhotonHandler destroyed)
    {
        if (ReferenceEquals(handler, destroyed))
        {
            handler = null;
            Disconnect();
        }
    }

    static void Handle(Link current, object[] message)
    {
        switch ((byte)message[0])
        {
            case Op.Welcome:
                current.welcomed = true;
                Callback("OnConnectedToMaster");
                if (autoJoinLobby)
                {
                    // The lobby is reported as joined at once, with no lobby operation on the
                    // server and no room list, unlike PUN, which calls OnJoinedLobby after the
                    // server confirms the join.
                    Callback("OnJoinedLobby");
                }
                break;
            case Op.Joined:
                EnterRoom((int)message[2], (int[])message[3], (int)message[4]);
                if ((bool)message[5])
                {
                    Callback("OnCreatedRoom");
                }
                Callback("OnJoinedRoom");
                break;
            case Op.Failed:
                pending = Pending.None;
                object codeAndMessage = new object[] { (short)(int)message[2], message[3] };
                byte request = (byte)message[1];
                Callback(request == Op.CreateRoom ? "OnPhotonCreateRoomFailed" : request == Op.JoinRoom ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed", codeAndMessage);
                break;
            case Op.Left:
                ClearRoom();
                pending = Pending.None;
                Callback("OnLeftRoom");
                Callback("OnConnectedToMaster");
                break;
            case Op.PlayerJoined:
                if (inRoom)
                {
                    PhotonPlayer joined = new PhotonPlayer { ID = (int)message[1] };
                    players[joined.ID] = joined;
                    Callback("OnPhotonPlayerConnected", joined);
                }
                break;
            case Op.PlayerLeft:
                if (inRoom)
                {
                    PlayerLeft((int)message[1], (int)message[2]);
                }
                break;
            case Op.Event:
                if (inRoom)
                {
                    HandleEvent((int)message[1], (object[])message[2]);
                }
                break;
            case Op.PlayerDestroyed:
                if (inRoom)
                {
                    DestroyObjectsOf((int)message[1]);
                }
                break;
        }
    }

    static void EnterRoom(int actor, int[] actors, int master)
    {
        pending = Pending.None;
        inRoom = true;
        localPlayer.ID = actor;
        players.Clear();
        foreach (int id in actors)
        {
            players[id] = id == actor ? localPlayer : new PhotonPlayer { ID = id };
        }
        masterId = master;
        lastViewNumber = 0;
    }

    static void PlayerLeft(int actor, int newMaster)
    {
        PhotonPlayer left;
        if (!players.TryGetValue(actor, out left))
        {
            left = new PhotonPlayer { ID = actor };
        }
        players.Remove(actor);
        bool switched = masterId != newMaster;
        masterId = newMaster;
        PhotonPlayer master;
        players.TryGetValue(newMaster, out master);
        DestroyObjectsOf(actor);
        if (switched)
        {
            Callback("OnMasterClientSwitched", master);
        }
        Callback("OnPhotonPlayerDisconnected", left);
    }

    static void HandleEvent(int sender, object[] data)
    {
        switch ((byte)data[0])
        {
            case KindInstantiate:
            {
                string prefabName = (string)data[1];
                GameObject prefab = Resources.Load<GameObject>(prefabName);
                if (prefab == null)
                {
                    Debug.LogError("Actor " + sender + " instantiated \"" + prefabName + "\", but there is no such prefab in Resources.");
                    return;
                }
                float[] p = (float[])data[2];
                float[] r = (float[])data[3];
                Spawn(prefab, new Vector3(p[0], p[1], p[2]), new Quaternion(r[0], r[1], r[2], r[3]), (int[])data[4], sender, null);
                break;
            }
            case KindRpc:
            {
                int viewID = (int)data[1];
                PhotonView view = FindView(viewID);
                if (view == null)
                {
                    Debug.LogError("RPC \"" + data[2] + "\" from actor " + sender + " was for view id " + viewID + ", which does not exist here.");
                    return;
                }
                ExecuteRpc(view, (string)data[2], (object[])data[3]);
                break;
            }
            case KindSerialize:
            {
                PhotonView view = FindView((int)data[1]);
                if (view != null)
                {
                    PhotonStream stream = new PhotonStream(false, new List<object>((object[])data[2]));
                    Observe(view, stream);
                }
                break;
            }
        }
    }

    // Every frame, after the frame's messages: what an owner changed while handling a message goes
    // out in the same batch as the messages it sent in answer.
    static void SerializeViews()
    {
        // This runs on each Service call, that is each frame, while PUN calls
        // OnPhotonSerializeView at PhotonNetwork.sendRateOnSerialize, ten times a second by
        // default.
        foreach (PhotonView view in new List<PhotonView>(views.Values))
        {
            if (view == null || view.ObservedComponents == null || view.ObservedComponents.Count == 0 || !view.gameObject.activeInHierarchy || !view.isMine)
            {
                continue;
            }
            PhotonStream stream = new PhotonStream(true, new List<object>());
            Observe(view, stream);
            if (stream.Values.Count > 0 && link != null && inRoom)
            {
                try
                {
                    link.Send(new object[] { Op.State, view.viewID, view.ownerId, new object[] { KindSerialize, view.viewID, stream.Values.ToArray() } });
                }
                catch (ArgumentException e)
                {
                    Debug.LogError("OnPhotonSerializeView of view id " + view.viewID + " wrote a value that cannot be sent: " + e.Message + ".");
                }
            }
        }
    }

    static void Observe(PhotonView view, PhotonStream stream)
    {
        foreach (Component observed in view.ObservedComponents.ToArray())
        {
            // Only IPunObservable components are serialized here, while PUN can also observe a
            // Transform, Rigidbody or Rigidbody2D directly and sync it.
            IPunObservable target = observed as IPunObservable;
            if (observed == null || target == null)
            {
                continue;
            }
            try
            {
                target.OnPhotonSerializeView(stream, new PhotonMessageInfo());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
