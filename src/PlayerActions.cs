/*
 * Implements the player character as an Action. It walks from input with smoothing, jumps and
 * steers in the air by force, attacks with a box cast and dodges by sliding a fixed distance.
 * FixedUpdate watches health to fire the hit animation and counts the dodge cooldown down. Special
 * starts ApplyDodge only when that cooldown is spent, and the coroutine sets it again. Attack and
 * the dodge both use facingRight, which Move and ForceMove keep in step with input through Flip.
 * HealPlayer restores health to the base value from CharacterStats.
 */
using UnityEngine;
using System.Collections;

public class PlayerActions : MonoBehaviour, Action {

    [Range(0, .3f)] [SerializeField] private float m_MovementSmoothing = .05f;
    /// <summary>
    /// Speed of the dodge slide in units per second, passed to MoveTowards, not a physics force. At
    /// 50, a 4-unit dodge takes about 0.08 seconds.
    /// </summary>
    [SerializeField] private float dodgeForce = 50f;
    /// <summary>
    /// Seconds between dodges. ApplyDodge stores this in dodgeTimer when a dodge starts.
    /// </summary>
    [SerializeField] private float dodgeCD = 0.75f;
    /// <summary>
    /// World units the dodge slides toward the facing side. The distance is shortened when ground
    /// lies in the way.
    /// </summary>
    [SerializeField] private float dodgeDistance = 4f;

    private Vector3 velocity = Vector3.zero;
    public bool facingRight;
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    private bool disableObject;
    private float curHealth;
    private CharacterStats playerStats;
    private float dodgeTimer;

    // Start is called before the first frame update
    public void Start()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        facingRight = true;
        playerStats = GetComponent<CharacterStats>();
        curHealth = playerStats.GetCurrentHealth();
        dodgeTimer = 0f;
    }

    public void FixedUpdate() {
        // Compared with the health seen last time, so each drop fires Attacked once.
        if (playerStats.GetCurrentHealth() < curHealth) {
            animator.SetTrigger("Attacked");
            curHealth = playerStats.GetCurrentHealth();
        }

        if (dodgeTimer > 0) {
            dodgeTimer -= Time.deltaTime;
        }
    }

    public void Move(float moveSpeed, Rigidbody2D rb) {
        float hor = Input.GetAxis("Horizontal");

        animator.SetFloat("MoveSpeed", Mathf.Abs(hor));

        // A vertical speed within ±0.01 counts as grounded, so the peak of a jump can also read as
        // grounded for a moment.
        if (rb.linearVelocityY < 0.01f && rb.linearVelocityY > -0.01f) {
            animator.SetBool("IsGrounded", true);
        } else {
            animator.SetBool("IsGrounded", false);
        }

        if (hor > 0 && !facingRight) {
            Flip();
        }
        if (hor < 0 && facingRight) {
            Flip();
        }
        // Only the horizontal speed is steered. For example, hor 1 with moveSpeed 5 targets (5,
        // current y speed).
        Vector3 targetVelocity = new Vector2(hor * moveSpeed, rb.linearVelocity.y);
        // The velocity field carries SmoothDamp's state between calls.
        rb.linearVelocity = Vector3.SmoothDamp(rb.linearVelocity, targetVelocity, ref velocity, m_MovementSmoothing);
    }

    public void Jump(float jumpForce, Rigidbody2D rb) {
        animator.SetTrigger("Jump");
        animator.SetBool("IsGrounded", false);
        rb.AddForce(new Vector2(0, jumpForce));
    }

    public void ForceMove(float moveSpeed, Rigidbody2D rb) {
        float hor = Input.GetAxis("Horizontal");
        if (hor > 0 && !facingRight) {
            Flip();
        }
        if (hor < 0 && facingRight) {
            Flip();
        }
        // Pushes sideways with half of moveSpeed as a force, leaving the vertical motion to
        // physics.
        rb.AddForce(new Vector2(hor * (moveSpeed / 2), 0));
    }


    public void Flip() {
        facingRight = !facingRight;
        Vector3 scaler = transform.localScale;
        scaler.x *= -1;
        transform.localScale = scaler;
    }

    public void Attack() {
        float attackDamage = playerStats.GetAttackDamage();
        animator.SetTrigger("Attack");

        Transform attackOrigin = transform.Find("AttackOrigin");
        // Without an AttackOrigin child, the animation plays but nothing is hit.
        if (attackOrigin == null) return;

        Vector2 attackDirection;
        if (facingRight) {
            // Negative scale does not rotate the transform, so transform.right stays the same
            // after Flip. The side is therefore chosen from facingRight.
            attackDirection = transform.right;
        } else {
            attackDirection = transform.right * -1;
        }

        // The 0.3 by 0.4 box starts 1.1 units ahead of AttackOrigin and sweeps 2.5 units further
        // along the attack direction.
        Vector2 boxCenter = (Vector2)attackOrigin.position + attackDirection * 1.1f;

        float attackLength = 2.5f;
        Vector2 attackSize = new Vector2(0.3f, 0.4f);

        // BoxCastAll returns every collider along the sweep, so enemies lined up along the sweep
        // are all struck by one swing.
        RaycastHit2D[] hits = Physics2D.BoxCastAll(boxCenter, attackSize, 0f, attackDirection, attackLength);
                // this chunk is for visual debugging
        Vector2 halfSize = attackSize * 0.5f;
        Vector2 start = boxCenter;
        Vector2 end = boxCenter + attackDirection * attackLength;

        Vector2 startTopLeft = start + new Vector2(-halfSize.x, halfSize.y);
        Vector2 startTopRight = start + new Vector2(halfSize.x, halfSize.y);
        Vector2 startBottomRight = start + new Vector2(halfSize.x, -halfSize.y);
        Vector2 startBottomLeft = start + new Vector2(-halfSize.x, -halfSize.y);

        Vector2 endTopLeft = end + new Vector2(-halfSize.x, halfSize.y);
        Vector2 endTopRight = end + new Vector2(halfSize.x, halfSize.y);
        Vector2 endBottomRight = end + new Vector2(halfSize.x, -halfSize.y);
        Vector2 endBottomLeft = end + new Vector2(-halfSize.x, -halfSize.y);


        Debug.DrawLine(startTopLeft, startTopRight, Color.red, 1f);
        Debug.DrawLine(startTopRight, startBottomRight, Color.red, 1f);
        Debug.DrawLine(startBottomRight, startBottomLeft, Color.red, 1f);
        Debug.DrawLine(startBottomLeft, startTopLeft, Color.red, 1f);

        // End face
        Debug.DrawLine(endTopLeft, endTopRight, Color.red, 1f);
        Debug.DrawLine(endTopRight, endBottomRight, Color.red, 1f);
        Debug.DrawLine(endBottomRight, endBottomLeft, Color.red, 1f);
        Debug.DrawLine(endBottomLeft, endTopLeft, Color.red, 1f);

        // Connecting lines
        Debug.DrawLine(startTopLeft, endTopLeft, Color.red, 1f);
        Debug.DrawLine(startTopRight, endTopRight, Color.red, 1f);
        Debug.DrawLine(startBottomRight, endBottomRight, Color.red, 1f);
        Debug.DrawLine(startBottomLeft, endBottomLeft, Color.red, 1f);

        foreach (RaycastHit2D hit in hits) {
            // Trigger colliders such as hit boxes and range areas are skipped, so only solid
            // bodies take damage.
            if (hit.collider.isTrigger) continue; // Skip if the collider is a trigger
            if (hit.collider.CompareTag("Enemy") || hit.collider.CompareTag("ControllableEnemy")) {
                CharacterStats enemyStats = hit.collider.GetComponent<CharacterStats>();
                
                Rigidbody2D enemyRb = hit.collider.GetComponent<Rigidbody2D>();

                if (enemyRb != null) {
                    // The knockback is an impulse of 20 along the horizontal offset plus 0.3
                    // upward. For example, an enemy 1.5 units to the left gives (-1.5, 0.3), about
                    // (-0.98, 0.2) after normalizing. The velocity is then clamped to ±8
                    // horizontally and ±4 vertically.
                    Vector2 force = Vector2.right * (hit.collider.transform.position.x - transform.position.x);
                    force += Vector2.up * 0.3f;
                    enemyRb.AddForce(force.normalized * 20f, ForceMode2D.Impulse);
                    Vector2 velocity = enemyRb.linearVelocity;
                    velocity.x = Mathf.Clamp(velocity.x, -8f, 8f);
                    velocity.y = Mathf.Clamp(velocity.y, -4f, 4f);
                    enemyRb.linearVelocity = velocity;
                }

                if (enemyStats != null) {
                    enemyStats.SetCurrentHealth(enemyStats.GetCurrentHealth() - attackDamage);
                }
            }
            // A Boss gets the same knockback, but its health is read and written through BossAI
            // instead of CharacterStats.
            if (hit.collider.CompareTag("Boss")) {
                BossAI boss = hit.collider.GetComponent<BossAI>();

                Rigidbody2D enemyRb = hit.collider.GetComponent<Rigidbody2D>();

                if (enemyRb != null) {
                    Vector2 force = Vector2.right * (hit.collider.transform.position.x - transform.position.x);
                    force += Vector2.up * 0.3f;
                    enemyRb.AddForce(force.normalized * 20f, ForceMode2D.Impulse);
                    Vector2 velocity = enemyRb.linearVelocity;
                    velocity.x = Mathf.Clamp(velocity.x, -8f, 8f);
                    velocity.y = Mathf.Clamp(velocity.y, -4f, 4f);
                    enemyRb.linearVelocity = velocity;
                }

                if (boss != null) {
                    boss.SetHealth(boss.GetHealth() - attackDamage);
                }
            }
        }
    }

    public void Special(Rigidbody2D rb) {
        // The dodge starts only once the cooldown has run out.
        if (dodgeTimer <= 0) {
            StartCoroutine(ApplyDodge(rb));
        }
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

    private IEnumerator ApplyDodge(Rigidbody2D rb) {
        // dodgeTimer is zero or below when the dodge starts, so this resumes on the next frame.
        yield return new WaitForSeconds(dodgeTimer);
        dodgeTimer = dodgeCD;
        animator.SetTrigger("Dodge");
        Vector3 dodgeTarget = new Vector3(transform.position.x + (facingRight ? dodgeDistance : -dodgeDistance), transform.position.y, transform.position.z);
        Debug.DrawRay(transform.position, ((dodgeTarget - transform.position).normalized) * Vector3.Distance(transform.position, dodgeTarget), Color.red, 1f);
        Vector2 rayOrigin = transform.position;
        Vector3 direction = dodgeTarget - transform.position;
        // Casts toward the target and takes the first Ground hit in the returned array.
        RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin, direction.normalized, Vector3.Distance(transform.position, dodgeTarget));
        foreach (RaycastHit2D hit in hits) {
            if (hit.collider.CompareTag("Ground")) {
                Vector3 dir = (dodgeTarget - transform.position).normalized;
                // Stops 0.2 units short of the ground surface. For example, a wall 3 units to the
                // right makes the target 2.8 units away.
                dodgeTarget = hit.point - ((Vector2)dir * 0.2f);
                break;
            }
        }
        // MoveTowards lands exactly on the target, so the loop ends. At 50 units per second and 60
        // frames per second, each frame moves about 0.83 units, so 4 units take 5 frames.
        while (transform.position != dodgeTarget) {
            transform.position = Vector3.MoveTowards(transform.position, dodgeTarget, dodgeForce * Time.deltaTime);
            yield return null;
        }
    }

    public CharacterStats GetCharacterStats() {
        return playerStats;
    }

    public void HealPlayer() {
        // Sets health straight to the base value rather than adding to it.
        playerStats.SetCurrentHealth(playerStats.GetBaseHealth());
    }
}
