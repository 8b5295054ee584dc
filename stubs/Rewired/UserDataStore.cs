// Stand-in for the Rewired input plug-in (not the real library): the base of a component that
// saves and loads players' maps. The input manager uses the first one in the scene as
// ReInput.userDataStore.
namespace Rewired.Data
{
    public abstract class UserDataStore : UnityEngine.MonoBehaviour
    {
    }
}
