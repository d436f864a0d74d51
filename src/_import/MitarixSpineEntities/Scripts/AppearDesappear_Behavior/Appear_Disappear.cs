/*
 * Concrete Abstract_Behavior with no additions; all its behavior comes from the base class.
 */
using UnityEngine;

public class Appear_Disappear : Abstract_Behavior {
}
