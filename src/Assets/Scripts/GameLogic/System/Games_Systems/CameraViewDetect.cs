/*
 * Pauses an object while it is outside every player camera and resumes it when it comes back into
 * view. Start gathers the other MonoBehaviours and the Rigidbody2D of rootGoDetect and finds the
 * cameras. Update checks visibility each frame and calls EnableComponents only when it changes.
 * Hiding disables those behaviours, deactivates active children and freezes the body; showing
 * restores exactly what was hidden. For non-boss enemies with an AudioSource, the volume follows
 * the distance to the players while the object is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraViewDetect : MonoBehaviour
{
    [HideInInspector]
    public GameObject rootGoDetect;

    private List<MonoBehaviour> listMono;
    private Rigidbody2D rigid;
    private Vector3 savedVelocity;

    public bool viewIsEnableAtStart;
    public float distanceToAddX;
    public float distanceToAddY;
    private AudioSource audioSource;
    private CameraController cameraControllerP1 = null;
    private CameraController cameraControllerP2 = null;
    private GameObject player1GO;
    private GameObject player2GO;

    /// <summary>
    /// Children that were active when the object was hidden. Only these are reactivated, so
    /// children that were already inactive stay inactive.
    /// </summary>
    private List<GameObject> listchildToEnable = new List<GameObject>();

    public List<String> camerasDetected = new List<String>();

    private bool previousIsEnable = true;
    private bool isEnable = true;

    float LimitToCutSound = 4f;
    void Start()
    {
        MonoBehaviour[] listMonoTmp = rootGoDetect.GetComponents<MonoBehaviour>();
        listMono = new List<MonoBehaviour>();
        foreach (MonoBehaviour mono in listMonoTmp)
        {
            // Excludes this detector in case it sits on rootGoDetect, so it keeps running while
            // the rest is disabled.
            if (mono != this)
            {
                listMono.Add(mono);
            }
        }

        rigid = rootGoDetect.GetComponent<Rigidbody2D>();

        EnableComponents(viewIsEnableAtStart);
        // Both flags start equal, so Update toggles on its first frame only if visibility differs
        // from the start value.
        previousIsEnable = isEnable = viewIsEnableAtStart;

        InitDetectView();

        Enemy tmpEnemy = rootGoDetect.GetComponent<Enemy>();
        // Bosses and non-enemies get no distance-based volume.
        if(tmpEnemy != null && !(tmpEnemy is Boss))
        {
            audioSource = rootGoDetect.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                player1GO = GameObject.Find("Character_Main");
                player2GO = GameObject.Find("Character_MainJ2");
            }
        }
    }

    public void InitDetectView()
    {
        GameObject cameraController1GO = GameObject.Find("Main_Camera_Character");
        if (cameraController1GO != null)
        {
            cameraControllerP1 = cameraController1GO.GetComponent<CameraController>();
        }
        else
        {
            Debug.LogError("Camera Detect View - Camera Not Founded");
        }

        cameraController1GO = GameObject.Find("Main_Camera_Character_J2");
        if (cameraController1GO != null)
        {
            cameraControllerP2 = cameraController1GO.GetComponent<CameraController>();
        }
    }

    void Update()
    {

        // Without a player 1 camera nothing is ever toggled, so the object stays in its start
        // state.
        if (cameraControllerP1 != null)
        {
            previousIsEnable = isEnable;
            isEnable = cameraControllerP1.IsGameObjectInCamera(this.gameObject, distanceToAddX, distanceToAddY);

            if(cameraControllerP2 != null)
            {
                bool isEnable2 = cameraControllerP2.IsGameObjectInCamera(this.gameObject, distanceToAddX, distanceToAddY);
                // Being visible to either player is enough. distanceToAddX and distanceToAddY are
                // passed as extra distances to the camera test.
                isEnable = isEnable || isEnable2;
            }

            if (isEnable)
            {
                // Components toggle only when visibility changes, so they are not re-enabled every
                // frame.
                if (!previousIsEnable)
                {
                    EnableComponents(true);
                }

                if(audioSource != null)
                {
                    audioSource.volume = SoundViewDetect.GetVolumeFromDistance(this.gameObject, player1GO, player2GO);
                }
            }
            else
            {
                if (previousIsEnable)
                {
                    EnableComponents(false);
                }

            }
        }
    }

    public float GetDistanceBetween(GameObject testedGo, GameObject target)
    {
        // Distance in the XY plane only; z is ignored.
        return Vector2.Distance(target.transform.position, testedGo.transform.position);
    }


    public void EnableComponents(bool enable)
    {
        foreach (MonoBehaviour mono in listMono)
        {
            mono.enabled = enable;
        }

        for (int i = 0; i < rootGoDetect.transform.childCount; ++i)
        {
            Transform child = rootGoDetect.transform.GetChild(i);
            // Skips the detector when it is a direct child of the root, so it never deactivates
            // itself.
            if (this.transform != child)
            {
                if (enable)
                {
                    if (listchildToEnable.Contains(child.gameObject))
                    {
                        child.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Only active children are recorded, so calling this twice with false adds no
                    // duplicates.
                    if (child.gameObject.activeSelf)
                    {
                        listchildToEnable.Add(child.gameObject);
                        child.gameObject.SetActive(false);
                    }

                }
            }
        }
        if (enable)
        {
            // Clearing after the restore means the next hide records its children afresh.
            listchildToEnable.Clear();
        }
        if (rigid != null)
        {

            if (enable)
            {
                OnResumeGame();
            }
            else
            {
                OnPauseGame();
            }
        }
    }

    private void OnPauseGame()
    {
        // The velocity is stored before the body is made kinematic, so resuming continues the
        // motion.
        savedVelocity = rigid.velocity;
        rigid.isKinematic = true;
    }

    private void OnResumeGame()
    {
        rigid.isKinematic = false;
        rigid.velocity = savedVelocity;
        // Reset to zero, so a resume without a pause before it sets the velocity to zero. At Start
        // with the view enabled, the body's velocity is likewise set to zero.
        savedVelocity = Vector3.zero;
        rigid.WakeUp();
    }

    public GameObject GetPlayer1Go()
    {
        return player1GO;
    }

    public GameObject GetPlayer2Go()
    {
        return player2GO;
    }
}
