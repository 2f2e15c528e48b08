/*
 * Drives a ghost enemy that follows and shoots at the player through A* Pathfinding's AIPath and
 * AIDestinationSetter, and that can also be put under control. OnTriggerStay2D marks the player in
 * range, aims fireDirection at them and makes them the path target. OnTriggerExit2D clears the
 * range flag. Update enables pathing only while the player is in range and the ghost is not dead
 * and uncontrolled. FixedUpdate runs the shared attack cooldown, the animator states, death
 * handling and both firing paths. Attack spawns a projectile aimed at the mouse when controlled,
 * and along the last player direction otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Pathfinding;

public class GhostActions : MonoBehaviour, Action {
    [Range(0, .3f)] [SerializeField] private float m_MovementSmoothing = .05f;

    private Vector3 velocity = Vector3.zero;
    public bool facingRight;
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    private CharacterStats ghostStats;
    private bool disableObject;
    /// <summary>
    /// Health as of the last check. A drop below it in FixedUpdate fires the Attacked trigger once
    /// per drop.
    /// </summary>
    private float curHealth;
    /// <summary>
    /// Starts at the full cooldown, so the first shot comes at least 1.6 seconds of physics time
    /// after spawning.
    /// </summary>
    private float attackCD = attack_cooldown;
    [SerializeField] private GameObject ghostProjectile;
    /// <summary>
    /// Unit vector toward the player, set on each trigger contact or by mouse aim. It stays zero
    /// until one of these sets it.
    /// </summary>
    private Vector3 fireDirection;
    [SerializeField] private Collider2D playerRangeCollider;
    private bool playerInRange;
    private AIPath aiPath;
    private Rigidbody2D rb;
    private const float attack_cooldown = 1.6f;
    private bool firePressed;

    AIDestinationSetter setter;

    public void Start() {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        facingRight = true;
        animator = GetComponent<Animator>();
        ghostStats = GetComponent<CharacterStats>();
        curHealth = ghostStats.GetCurrentHealth();
        aiPath = GetComponent<AIPath>();
        setter = GetComponent<AIDestinationSetter>();
        // The path speed is read from stats once here, so later changes to the move speed do not
        // reach AIPath.
        aiPath.maxSpeed = ghostStats.GetMoveSpeed();
    }

    private void Update() {
        // F is latched here and consumed in FixedUpdate, because GetKeyDown is true for one
        // rendered frame only and could fall between physics steps.
        if (Input.GetKeyDown(KeyCode.F)) {
            firePressed = true;
        }

        // Pathing runs only while the player is in range and the ghost is not lying dead; otherwise
        // the ghost holds still.
        if (!playerInRange || (ghostStats.GetIsDead() && !ghostStats.GetIsControlled())) {
            aiPath.enabled = false;
            return;
        }

        aiPath.enabled = true;
    }

    public void FixedUpdate() {
        // Time.deltaTime inside FixedUpdate is the fixed physics step.
        if (attackCD > 0) {
            attackCD -= Time.deltaTime;
        }

        if (ghostStats.GetCurrentHealth() < curHealth) {
            Debug.Log("Attacked");
            animator.SetTrigger("Attacked");
            curHealth = ghostStats.GetCurrentHealth();
        }
        // Disable becomes true once the death timer is at or below 0.5, or after DisableObject.
        // Nothing here sets it back.
        if (ghostStats.GetDeathTimer() <= 0.5f || disableObject) {
            animator.SetBool("Disable", true);
        }

        // A dead, uncontrolled ghost stops in place, and its child named HitBox is deactivated so
        // it takes no further part in trigger contacts.
        if (ghostStats.GetIsDead() && !ghostStats.GetIsControlled()) {
            animator.SetBool("IsDead", true);
            aiPath.enabled = false;
            rb.linearVelocity = new Vector2(0, 0);
            gameObject.transform.Find("HitBox").gameObject.SetActive(false);
        }

        if (ghostStats.GetIsControlled()) {
            animator.SetBool("IsControlled", true);
        }

        // The AI fires only while its desired horizontal velocity is exactly zero, the player is
        // in range, it is alive and uncontrolled, and the cooldown has run out.
        if (!ghostStats.GetIsControlled() && !ghostStats.GetIsDead() && aiPath.desiredVelocity.x == 0 && playerInRange && attackCD <= 0) {
            Attack();
        }

        // A controlled ghost fires on the latched F press once the cooldown allows. The latch is
        // cleared every step, so presses made during the cooldown are dropped.
        if (firePressed && ghostStats.GetIsControlled() && attackCD <= 0) {
            Attack();
        }
        firePressed = false;

        animator.SetFloat("MoveSpeed", Mathf.Abs(aiPath.velocity.x));

        // Facing follows the path direction here. OnTriggerStay2D also turns the ghost toward the
        // player.
        if (aiPath.desiredVelocity.x > 0 && !facingRight) {
            Flip();
        }
        if (aiPath.desiredVelocity.x < 0 && facingRight) {
            Flip();
        }
    }

    public void Move(float moveSpeed, Rigidbody2D rb) {
        float hor = Input.GetAxis("Horizontal");
        float ver = Input.GetAxis("Vertical");

        // Unlike the path-driven animation in FixedUpdate, this drives MoveSpeed from the raw
        // input axis.
        animator.SetFloat("MoveSpeed", Mathf.Abs(hor));

        if (hor > 0 && !facingRight) {
            Flip();
        }
        if (hor < 0 && facingRight) {
            Flip();
        }
        Vector3 targetVelocity = new Vector2(hor * moveSpeed, ver * moveSpeed);
            rb.linearVelocity = targetVelocity;
        // Smooth the movement
        rb.linearVelocity = Vector3.SmoothDamp(rb.linearVelocity, targetVelocity, ref velocity, m_MovementSmoothing);
    }

    public void Jump(float jumpForce, Rigidbody2D rb) {
        return;
    }

    public void ForceMove(float moveSpeed, Rigidbody2D rb) {
        return;
    }


    public void Flip() {
        facingRight = !facingRight;
        Vector3 scaler = transform.localScale;
        scaler.x *= -1;
        transform.localScale = scaler;
    }

    public void Attack() {
        attackCD = attack_cooldown;
        // The projectile spawns one unit ahead on the side the ghost faces.
        Vector3 offset = new Vector3((facingRight)? 1 : -1, 0, 0);
        GameObject projectileObject = Instantiate(ghostProjectile, transform.position + offset, transform.rotation);
        GhostProjectile projectile = projectileObject.GetComponent<GhostProjectile>();
        if (ghostStats.GetIsControlled()) {
            // Zeroing z keeps the aim direction in the 2D plane.
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            fireDirection = (mousePosition - transform.position).normalized;
            projectile.fire(fireDirection, 10f);
        } else {
            projectile.fire(fireDirection, 10f);
        }
    }

    public void Special(Rigidbody2D rb) {
        return;
    }

    public bool GetFacingRight() {
        return facingRight;
    }

    public void SetFacingRight(bool facingRight) {
        this.facingRight = facingRight;
    }

    public void DisableObject() {
        disableObject = true;
    }


    private void OnTriggerStay2D(Collider2D other) {
        // Only a HitBox whose parent is tagged Player counts, and that parent becomes the path
        // target.
        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Player") {
            fireDirection = ((Vector2)other.transform.parent.position - (Vector2)transform.position).normalized;
            playerInRange = true;
            setter.target = other.gameObject.transform.parent;
            // Turns the ghost at once when the player is on the side it is not facing.
            if ((facingRight && fireDirection.x < 0) || (!facingRight && fireDirection.x > 0)) {
                Flip();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider) {
        // Clears range when the player's body or its HitBox child, which entry is detected by,
        // leaves.
        if (collider.gameObject.CompareTag("Player") || (collider.gameObject.CompareTag("HitBox") && collider.transform.parent.CompareTag("Player"))) {
            playerInRange = false;
        }
    }

    public bool IsPlayerInRange() {
        return playerInRange;
    }

    public CharacterStats GetCharacterStats() {
        return ghostStats;
    }
}
