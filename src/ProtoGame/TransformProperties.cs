/*
 * Holds a position, scale and rotation as plain Vector3 values. Each constructor sets a leading
 * subset of them, and the getters and setters read or replace one field each.
 */
using UnityEngine;

public class TransformProperties {

    Vector3 pos = Vector3.zero;
    /// <summary>
    /// Scale defaults to one, so the one-argument constructor yields a unit scale.
    /// </summary>
    Vector3 scale = Vector3.one;
    Vector3 rotation = Vector3.zero;

    public TransformProperties(Vector3 newPos) {
        pos = newPos;
    }

    public TransformProperties(Vector3 newPos, Vector3 newScale) {
        pos = newPos;
        scale = newScale;
    }

    public TransformProperties(Vector3 newPos, Vector3 newScale, Vector3 newRot) {
        pos = newPos;
        scale = newScale;
        rotation = newRot;
    }

    public void SetPos(Vector3 newPos) {
        pos = newPos;
    }

    public Vector3 GetPos() {
        return pos;
    }

    public void SetScale(Vector3 newScale) {
        scale = newScale;
    }

    public Vector3 GetScale() {
        return scale;
    }

    public void SetRot(Vector3 newRot) {
        rotation = newRot;
    }

    public Vector3 GetRotation() {
        return rotation;
    }


}
