/*
 * Drops a projectile that falls under its own force until it touches ground, a one-way platform or
 * a moving platform. It then reports a landing point, its level and the platform prefab to the
 * player handler, and destroys itself when "die" ends. Initialize wires the callback, fetches the
 * rigidbody, selects downward movement, starts the animations and sets a fixed scale, so it has to
 * run before FixedUpdate uses the rigidbody. A moving platform that was touched is forwarded with
 * the report.
 */
using UnityEngine;


/// <summary>
/// Gere le projectile de powerPlant
/// </summary>
public class PowerPlantProjectile : MonoBehaviour {

    public OnUpdatePlayerStateEvent OnUpdateState;
    public GameObject prefabPowerPlantPlatform;
    public float moveForce = 300f;
    public float maxSpeed = 3f;
    public float direction = 1.0f;

    /// <summary>
    /// Stored by UpdateStateLvl and only forwarded with PowerPlantCreated; it does not change the
    /// scale.
    /// </summary>
    private int level = 1;
    /// <summary>
    /// Same x and y scale at every level.
    /// </summary>
    private const float SIZE_POWER_PLANT = 0.2f;
    private Rigidbody2D currentRigidbody2D;
    private OnUpdateStateEvent FixedUpdateSpe;
    private OnUpdateStateEvent OnUpdateStateWait;
    private AudioSourceContainer audioSourceContainer;

    void Update()
    {
        if (OnUpdateStateWait != null)
        {
            OnUpdateStateWait();
        }
    }

    void FixedUpdate()
    {
        if (FixedUpdateSpe != null)
        {
            FixedUpdateSpe();
        }
    }

    public void Initialize(OnUpdatePlayerStateEvent eventPlayer, int level = 0)
    {
        OnUpdateState += eventPlayer;
        currentRigidbody2D = GetComponent<Rigidbody2D>();
        FixedUpdateSpe = OnFixedUpdateVertical;
        SetAnimation();
        UpdateStateLvl(level);
    }

    void SetAnimation()
    {
        var childSpine = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        childSpine.state.SetAnimation(0, "start", false);
        childSpine.state.AddAnimation(0, "idle", true, 0.000f);
    }

    void UpdateStateLvl(int level)
    {
        this.level = level;
        var scale = transform.localScale;
        scale.x = SIZE_POWER_PLANT; 
        scale.y = SIZE_POWER_PLANT;
        transform.localScale = scale;
    }

    void OnFixedUpdateVertical()
    {
        // Force always points down; direction only matters by being non-zero. The y speed is then
        // clamped to maxSpeed.
        if (direction != 0)
        {
            if (direction * currentRigidbody2D.velocity.y < moveForce)
            {
                currentRigidbody2D.AddForce(Vector2.down * moveForce);
            }
        }
        if (Mathf.Abs(currentRigidbody2D.velocity.y) > maxSpeed)
        {
            currentRigidbody2D.velocity = new Vector2(currentRigidbody2D.velocity.x, Mathf.Sign(currentRigidbody2D.velocity.y) * maxSpeed);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Ground") ||
            other.gameObject.layer == LayerMask.NameToLayer("OneWayPlatform"))
        {
            // Platforms already built from earlier power plant projectiles are passed through.
            if(other.gameObject.tag != "PowerPlantPlatform")
            {
                SetDestroyAnimation();
            }
        }else if(other.gameObject.layer == LayerMask.NameToLayer("MovePlatform"))
        {
            // Objects tagged Wind on the moving-platform layer are passed through.
            if(other.gameObject.tag != "Wind"){
                SetDestroyAnimation(other.gameObject);
            }
        }
    }

    /// <summary>
    /// Faire disparaitre et généré les plateformes
    /// </summary>
    /// <param name="moveObject">Move object.</param>
    void SetDestroyAnimation(GameObject moveObject = null)
    {
        OnUpdateStateWait = null;
        // Acts as an alive flag so one landing produces a single platform report; rigidbody and
        // collider are removed to stop motion and further triggers.
        if (FixedUpdateSpe != null)
        {
            FixedUpdateSpe = null;
            this.moveForce = 0;
            currentRigidbody2D.velocity = Vector3.zero;
            Destroy(GetComponent<Rigidbody2D>());
            Destroy(GetComponent<Collider2D>());
            var childSpine = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            childSpine.state.SetAnimation(0, "die", false);
            childSpine.state.End += DestroyEndAnimation;
            // The landing point is raised by one, floored to a whole unit and offset by half: y
            // 2.3 gives 3.5, y -0.4 gives 0.5.
            var pos = transform.position;
            pos.y += 1;
            pos.y = Mathf.Floor(pos.y);
            pos.y += 0.5f;
            if (OnUpdateState != null)
            {
                OnUpdateState(CmdPlayer.PowerPlantCreated, pos, level, prefabPowerPlantPlatform, moveObject);
            }
        }
    }

    void DestroyEndAnimation(Spine.AnimationState state, int trackIndex)
    {
        Destroy(gameObject);
    }
}
