// Stand-in for spine-unity's SkeletonExtensions.SetColor; in the global namespace, as ToolSquare.cs calls it with only `using UnityEngine;`.
using Spine;
using UnityEngine;

public static class SkeletonExtensions
{
    public static void SetColor(this Skeleton skeleton, Color color)
    {
        skeleton.A = color.a;
        skeleton.R = color.r;
        skeleton.G = color.g;
        skeleton.B = color.b;
    }
}
