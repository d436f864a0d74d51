// Stand-in only: puts the plain parts' static values (input, event systems, animators, physics settings, screen, listener) back to their start, for UnityPlayer.Reset.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    internal static class PlainState
    {
        internal static void Reset()
        {
            Input.ResetInputAxes();
            EventSystem.ResetPlain();
            Animator.ResetPlain();
            Physics2D.ResetPlain();
            Screen.SetResolution(1920, 1080, true);
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Gizmos.color = Color.white;
        }
    }
}
