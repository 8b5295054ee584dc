/*
 * Wraps Photon networking calls in static helpers and answers PUN callbacks to move a client from
 * connection into a two-player room and then into game setup. Awake stores the singleton and turns
 * on scene syncing, and Connect reads instance.Version, so Connect must run after Awake. Reaching
 * the master server or a lobby leads straight to joining or creating the fixed test room, and the
 * room callbacks hand off to the setup UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon;
using System;

public class PF_NetworkManager : PunBehaviour {

    public const string TEST_ROOM = "TestRoom";

    public static PF_NetworkManager instance;

    /// <summary>
    /// Connect joins this with the active scene build index, so Version 1 in scene 0 gives the
    /// version string 1.0, and Photon matches only clients whose strings agree.
    /// </summary>
    public byte Version = 1;

    public const string GAME_VERSION = "Test";

    #region UNITY

    void Awake() {
        instance = this;
        PhotonNetwork.automaticallySyncScene = true;
    }

    void Start() {
        // With lobby auto-join off, OnJoinedLobby runs only after an explicit JoinLobby call.
        PhotonNetwork.autoJoinLobby = false;
    }

    #endregion

    #region PUBLIC METHODS

    #region CONNECT

    public static void ConnectToCloud() {

        PhotonNetwork.ConnectToBestCloudServer(GAME_VERSION);
    }

    public static void Connect() {

        PhotonNetwork.ConnectUsingSettings(instance.Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
    }

    public static void JoinLobby() {

        PhotonNetwork.JoinLobby();
    }

    public static void JoinOrCreateTestRoom() {

        RoomOptions options = new RoomOptions();
        options.MaxPlayers = 2;
        TypedLobby lobby = new TypedLobby();

        // The fixed name and the default lobby put every client on this path into the same room,
        // capped at two players.
        PhotonNetwork.JoinOrCreateRoom(TEST_ROOM, options, lobby);
    }

    public static void CreateRoom(string room) {

        RoomOptions options = new RoomOptions();
        options.MaxPlayers = 2;
        TypedLobby lobby = new TypedLobby();

        PhotonNetwork.CreateRoom(room, options, lobby);
    }

    public static void JoinRoom(string room) {

        PhotonNetwork.JoinRoom(room);
    }

    public static void JoinOrCreateRoom(string room, RoomOptions options, TypedLobby lobby) {

        PhotonNetwork.JoinOrCreateRoom(room, options, lobby);
    }

    #endregion

    #endregion

    #region MONO

    public override void OnJoinedLobby() {
        Debug.Log("Joined Lobby");
        JoinOrCreateTestRoom();
    }

    public override void OnConnectedToMaster() {
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
        // The call made here joins or creates the room named by TEST_ROOM.
        JoinOrCreateTestRoom();
    }

    public override void OnJoinedRoom() {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");

        // In offline mode the setup UI is not entered.
        if (!PhotonNetwork.offlineMode) {
            PF_GameSetupUI.instance.Enter();
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer other) {

        // Only the master client reacts, and only once the room holds more than one player. With
        // MaxPlayers set to 2, that means the second player has arrived.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount > 1) {
            PF_GameSetupUI.instance.PlayerJoined();
        }
    }
    #endregion

}
