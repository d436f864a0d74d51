// Stand-in for spine-unity's Spine.Unity.Modules (SkeletonGhost, SkeletonPartsRenderer, SkeletonUtilitySubmeshRenderer): plain components, no rendering.
using UnityEngine;

namespace Spine.Unity.Modules
{
    public class SkeletonGhost : MonoBehaviour
    {
        public float fadeSpeed = 10;
    }

    public class SkeletonPartsRenderer : MonoBehaviour
    {
    }

    public class SkeletonUtilitySubmeshRenderer : MonoBehaviour
    {
        public void SetMesh(MeshRenderer parentRenderer, Mesh mesh, Material mat)
        {
        }
    }
}
