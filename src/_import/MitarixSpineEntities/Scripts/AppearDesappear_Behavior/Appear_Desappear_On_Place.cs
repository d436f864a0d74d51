/*
 * Alternates between two timed phases, waiting to disappear and waiting to appear, each lasting a
 * random number of seconds, and asks for a state change when a phase ends. If auto-timed, Start
 * arms the disappear phase; a counter of -1 marks the inactive phase. The timer stops after
 * asking. Only OnAskSuccess swaps to the other phase and restarts it, while OnAskReject leaves it
 * stopped.
 */
using UnityEngine;

public class Appear_Desappear_On_Place : Abstract_Appear_Desappear_Behavior {

    [Header("Appear Desappear On Place Behavior")]
    public bool isAutoTimed = true;
    public float currentWaitToDesappear, currentWaitToAppear;
    
    /// <summary>
    /// With isAutoTimed off, both counters stay -1 and the hook never advances either phase.
    /// </summary>
    public float minTimeRandWaitToDesappear = 3f, maxTimeRandWaitToDesappear = 5f, currentTimeBeforeDesappear = -1;
    public float minTimeRandWaitToAppear = 1f, maxTimeRandWaitToAppear = 3f, currentTimeBeforeAppear = -1;

    public override void Start() {
        base.Start();

        if (isAutoTimed) {
            this.currentTimeBeforeDesappear = 0f;
            this.currentWaitToDesappear = RandomToolUtil.GenBetweenTwoValue(minTimeRandWaitToDesappear, maxTimeRandWaitToDesappear);
            this.SetStateChange();
        }
    }

    protected override void Update() {
        base.Update();
    }

    public void SetStateChange() {
        this.OnUpdateState = UdpateState;
    }

    private void UdpateState() {
        if (currentTimeBeforeDesappear != -1) {
            // Uses <=, so the request fires on the first frame after the counter exceeds the
            // target; a 4-second target at stateSpeed 1 fires just after 4 seconds.
            if (currentTimeBeforeDesappear <= currentWaitToDesappear) {
                currentTimeBeforeDesappear += Time.deltaTime * this.stateSpeed;
            }
            else {
                // The hook is cleared before asking, so the request is raised once rather than
                // every frame while the answer is pending.
                this.OnUpdateState = null;
                if (OnAskToChange != null) {
                    this.OnAskToChange(this);
                }
            }
        }
        else if (currentTimeBeforeAppear != -1) {
            if (currentTimeBeforeAppear <= currentWaitToAppear) {
                currentTimeBeforeAppear += Time.deltaTime * this.stateSpeed;
            }
            else {
                this.OnUpdateState = null;
                if (OnAskToChange != null) {
                    this.OnAskToChange(this);
                }
            }
        }
    }

	public override void OnAskSuccess() {
        // Ending the disappear wait starts an appear wait drawn between its bounds, and vice
        // versa; then the hook is reinstalled.
        if (currentTimeBeforeDesappear != -1) {
            currentTimeBeforeDesappear = -1;
            currentWaitToAppear = RandomToolUtil.GenBetweenTwoValue(minTimeRandWaitToAppear, maxTimeRandWaitToAppear);
            currentTimeBeforeAppear = 0f;
        }
        else if(currentTimeBeforeAppear != -1) {
            currentTimeBeforeAppear = -1;
            currentWaitToDesappear = RandomToolUtil.GenBetweenTwoValue(minTimeRandWaitToDesappear, maxTimeRandWaitToDesappear);
            currentTimeBeforeDesappear = 0f;
        }

        this.SetStateChange();
    }
    public override void OnAskReject() {
    }
}
