/*
 * A detection callback; detected defaults to null, so a caller may pass only the detector.
 */
using UnityEngine;


public delegate void OnDetectEvent(GameObject detector, GameObject detected = null);
