/*
 * Delegate signatures for state-machine, game, player, challenge, main-menu and generic state
 * events. Most take trailing params object[] arguments, so callers pass extra data untyped and
 * handlers must cast it.
 */
using UnityEngine;

public delegate void OnStateMachineBehaviourEvent(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
public delegate void OnUpdateGameStateEvent(GameManager.CmdGame gameCmd, params object[] args);
public delegate void OnUpdatePlayerStateEvent(CmdPlayer cmdPlayer, params object[] args);
public delegate void OnUpdateChallengeStateEvent(params object[] args);
public delegate void OnUIMainMenuEvent(params object[] args);
public delegate void OnStateEvent(params object[] args);

public delegate void OnUpdateStateEvent();
