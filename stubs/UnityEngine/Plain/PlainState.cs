// Stand-in only: puts the plain parts' static values (input, event systems, animators, gizmos) back to their start, for UnityPlayer.Reset.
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
            Gizmos.color = Color.white;
        }
    }
}
