/*
 * Abstract subclass of Abstract_Behavior that adds no members and serves only as a shared base
 * type.
 */
using UnityEngine;

public abstract class Abstract_Appear_Desappear_Behavior : Abstract_Behavior {

}
