/*
 * Sets up spine access for the skeleton on the manager's own GameObject. It caches the skeleton
 * and the names of every skin and animation in the skeleton data. Tracks are cleared at the end so
 * that no animation plays until a state sets one.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PowerJumpSpineManager : SpineManager
{
    public override void InitView()
    {
        spineGo = gameObject;
        if (spineGo != null)
        {
            skeletonAnimation = spineGo.GetComponent<SkeletonAnimation>();
            if (skeletonAnimation != null)
            {
                skeletonSpine = skeletonAnimation.skeleton;
                listSkin = new List<string>();
                foreach (Spine.Skin newSkin in skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).skins)
                {
                    listSkin.Add(newSkin.name);
                }
                listAnims = new List<string>();
                foreach (Spine.Animation animation in skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).animations)
                {
                    listAnims.Add(animation.name);
                }
                skeletonAnimation.state.ClearTracks();
            }
        }
    }
}
