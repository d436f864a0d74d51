/*
 * Relays three public end-of-animation callbacks as Anim_Event values through AnimationEvent,
 * which must be assigned before any of them runs.
 */
using UnityEngine;

public class PlayerEventDetect : MonoBehaviour
{
    public PlayerAnimationEventPrevious AnimationEvent;
    public enum Anim_Event
    {
        End_Hurt,
        End_Attack,
        End_Die
    }

    void Start()
    {
    }
    void Update()
    {
    }

    public void EndAttackEvent()
    {
        AnimationEvent.Invoke(Anim_Event.End_Attack);
    }
    public void EndHurtEvent()
    {
        AnimationEvent.Invoke(Anim_Event.End_Hurt);
    }
    public void EndDieEvent()
    {
        AnimationEvent.Invoke(Anim_Event.End_Die);
    }
}
