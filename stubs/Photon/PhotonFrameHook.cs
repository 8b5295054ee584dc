// Stand-in for Photon PUN classic (not the real library): serves the queued answers of the
// stand-in server once a frame, from the engine stand-in's frame loop.
internal static class PhotonFrameHook
{
    private static bool hooked;

    internal static void Ensure()
    {
        if (hooked) return;
        hooked = true;
        UnityEngine.HostLoop.AfterLateUpdate += PhotonNetwork.Service;
    }
}
