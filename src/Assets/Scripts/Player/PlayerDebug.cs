using UnityEngine;

/// <summary>
/// Exposes PrefabPowerAttack for Inspector assignment; it has no runtime behaviour.
/// </summary>
public class PlayerDebug : MonoBehaviour
{
    public GameObject PrefabPowerAttack;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
