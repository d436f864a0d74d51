/*
 * Concrete Abstract_Behavior whose constructor and Start add nothing to the base behavior.
 */
using UnityEngine;

public class Attack_Cac : Abstract_Behavior {

    public Attack_Cac() {
    }

    public override void Start() { base.Start(); }

}
