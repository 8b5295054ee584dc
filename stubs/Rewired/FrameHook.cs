// Stand-in for the Rewired input plug-in (not the real library): Rewired's once-a-frame work,
// run from the engine stand-in's frame loop (after LateUpdate): the listening input mappers.
namespace Rewired
{
    internal static class FrameHook
    {
        private static bool hooked;

        internal static void Ensure()
        {
            if (hooked) return;
            hooked = true;
            UnityEngine.HostLoop.AfterLateUpdate += Frame;
        }

        private static void Frame()
        {
            InputMapper.UpdateAll(UnityEngine.Time.unscaledDeltaTime);
        }
    }
}
