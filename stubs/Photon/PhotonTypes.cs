// Stand-in for Photon PUN classic (not the real library): the small types the game names.
using System;

// The game names these namespaces in using lines only; a namespace reaches another assembly
// only through a type declared in it.
namespace Photon.Pun
{
    internal static class NamespaceAnchor { }
}

namespace ExitGames.Client.Photon
{
    internal static class NamespaceAnchor { }
}

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}

public class PhotonPlayer
{
    public int ID { get; internal set; }

    internal PhotonPlayer(int id)
    {
        ID = id;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby
{
}

/// <summary>A room on the stand-in server; only the local player is ever in it.</summary>
public class Room
{
    internal readonly System.Collections.Generic.List<PhotonPlayer> players = new System.Collections.Generic.List<PhotonPlayer>();

    public int PlayerCount { get { return players.Count; } }
}

public class PhotonStream
{
    public bool isWriting { get; }
}

public struct PhotonMessageInfo
{
}

public static class SceneManagerHelper
{
    public static int ActiveSceneBuildIndex
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; }
    }
}
