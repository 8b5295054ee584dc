// Stand-in for Photon PUN classic (not the real library): the game's server, played on this
// machine alone with no network traffic. Offline mode answers at once, as PUN does; the
// "server" answers connect, lobby and room calls on the next frame. Answers are the PUN
// callbacks, sent by name to every active behaviour that has them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
    private enum State { Disconnected, ConnectingToMaster, ConnectedToMaster, JoiningLobby, InLobby, JoiningRoom, InRoom }

    private static State state = State.Disconnected;
    private static bool offline;
    private static Room currentRoom;
    private static int lastViewId;
    private static readonly PhotonPlayer local = new PhotonPlayer(-1);
    private static readonly List<Action> answers = new List<Action>();

    public static bool automaticallySyncScene;
    public static bool autoJoinLobby = true;

    /// <summary>Offline mode: the local player is alone in a room made on this machine, and
    /// RPCs run at once. Turning it on "connects" at once (OnConnectedToMaster).</summary>
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && state != State.Disconnected)
            {
                // Going back to local play ends the session with the server.
                Debug.LogWarning("PhotonNetwork: leaving the server to go offline.");
                Drop();
            }
            offline = value;
            currentRoom = null;
            answers.Clear();
            if (offline)
            {
                local.ID = 1;
                state = State.ConnectedToMaster;
                Send("OnConnectedToMaster");
            }
            else
            {
                local.ID = -1;
                state = State.Disconnected;
            }
        }
    }

    public static PhotonPlayer player { get { return local; } }

    public static Room room { get { return currentRoom; } }

    /// <summary>Alone on the server, the local player is master client of any room it is in.</summary>
    public static bool isMasterClient
    {
        get { return offline || currentRoom != null; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline || state != State.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() is only possible while disconnected and not offline.");
            return false;
        }
        state = State.ConnectingToMaster;
        Later(() =>
        {
            state = State.ConnectedToMaster;
            Send("OnConnectedToPhoton");
            if (autoJoinLobby)
            {
                state = State.InLobby;
                Send("OnJoinedLobby");
            }
            else
            {
                Send("OnConnectedToMaster");
            }
        });
        return true;
    }

    /// <summary>There is one server region here, so this connects like ConnectUsingSettings.</summary>
    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        return ConnectUsingSettings(gameVersion);
    }

    public static bool JoinLobby()
    {
        if (offline || state != State.ConnectedToMaster)
        {
            Debug.LogWarning("JoinLobby() is only possible when connected to the master server.");
            return false;
        }
        state = State.JoiningLobby;
        Later(() =>
        {
            state = State.InLobby;
            Send("OnJoinedLobby");
        });
        return true;
    }

    /// <summary>No other machine makes rooms, so the room never exists yet: it is created.</summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Create(roomName, roomOptions);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Create(roomName, roomOptions);
    }

    /// <summary>Only rooms made by others can be joined, and there are none: the join fails.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (!ReadyForRoom()) return false;
        Answer(() => Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }));
        return true;
    }

    public static int AllocateViewID()
    {
        lastViewId++;
        return Math.Max(local.ID, 0) * 1000 + lastViewId;
    }

    public static void LoadLevel(string levelName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    private static bool ReadyForRoom()
    {
        if (currentRoom != null || (state != State.ConnectedToMaster && state != State.InLobby))
        {
            Debug.LogWarning("Room calls are only possible on the master server or in a lobby, outside a room.");
            return false;
        }
        return true;
    }

    private static bool Create(string roomName, RoomOptions roomOptions)
    {
        if (!ReadyForRoom()) return false;
        state = State.JoiningRoom;
        Answer(() =>
        {
            currentRoom = new Room();
            local.ID = 1;
            currentRoom.players.Add(local);
            state = State.InRoom;
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    private static void Drop()
    {
        currentRoom = null;
        state = State.Disconnected;
        answers.Clear();
    }

    /// <summary>Offline answers come at once, the server's on the next frame.</summary>
    private static void Answer(Action a)
    {
        if (offline) a();
        else Later(a);
    }

    private static void Later(Action a)
    {
        answers.Add(a);
        PhotonFrameHook.Ensure();
    }

    /// <summary>Runs the answers queued before this frame.</summary>
    internal static void Service()
    {
        Action[] due = answers.ToArray();
        answers.Clear();
        foreach (Action a in due) a();
    }

    /// <summary>Calls the PUN callback on every active behaviour that has a method of that name.</summary>
    private static void Send(string callback, params object[] args)
    {
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (b == null || !b.enabled || !b.gameObject.activeInHierarchy) continue;
            MethodInfo m = b.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (args.Length > 0)
            {
                foreach (MethodInfo candidate in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (candidate.Name == callback && candidate.GetParameters().Length == 1) m = candidate;
                }
            }
            if (m == null) continue;
            m.Invoke(b, m.GetParameters().Length == 0 ? null : (args.Length == 1 ? args : new object[] { args }));
        }
    }
}
