/*
 * Holds a serialized list of sprites, listDecoOutline, with no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class Outline : MonoBehaviour {
    public List<Sprite> listDecoOutline;
}
