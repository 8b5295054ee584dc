// Stand-in for Photon PUN classic (not the real library): a networked object's view. With no
// other machine, an RPC runs on this machine only, where its targets include it.
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public int ownerId;

    /// <summary>Owned by the local player, or a scene object (or one whose owner is not in the
    /// room) while the local player is master client.</summary>
    public bool isMine
    {
        get
        {
            bool ownerActive = ownerId != 0 && PhotonNetwork.room != null && PhotonNetwork.room.players.Exists(p => p.ID == ownerId);
            return ownerId == PhotonNetwork.player.ID || (!ownerActive && PhotonNetwork.isMasterClient);
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room == null)
        {
            Debug.LogError("PhotonView with ID " + viewID + ": RPC \"" + methodName + "\" is not possible outside a room.");
            return;
        }
        bool here = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
            && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient);
        if (!here)
        {
            return;
        }
        if (parameters == null)
        {
            parameters = new object[0];
        }
        bool found = false;
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            // An override and the method it overrides run once, as one call.
            System.Collections.Generic.HashSet<MethodInfo> done = new System.Collections.Generic.HashSet<MethodInfo>();
            for (System.Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true) || !done.Add(m.GetBaseDefinition())) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = parameters;
                    if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        args = new object[ps.Length];
                        parameters.CopyTo(args, 0);
                        args[ps.Length - 1] = new PhotonMessageInfo();
                    }
                    else if (ps.Length != parameters.Length)
                    {
                        continue;
                    }
                    found = true;
                    m.Invoke(behaviour, args);
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method \"" + methodName + "\" takes " + parameters.Length + " parameters.");
        }
    }
}
