/*
 * Drives the boss in three parts. Pathfinding components carry it toward a point beside the
 * player. Each physics step handles death, hit reactions, attack timing and facing. An attack
 * fires only when the path agent's velocity is exactly zero and the cooldown has run out; two
 * seconds later it drops a fixed marker at the player's left or right target point, alternating
 * sides. Other scripts read and write health through SetHealth and GetHealth, and reaching zero
 * plays the death animation, scatters death effects and destroys the boss after 1.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;
using UnityEngine;
using Pathfinding;

public class BossAI : MonoBehaviour
{
    [SerializeField] private Collider2D playerRange;
    [SerializeField] private GameObject attack1;
    [SerializeField] private float attackInterval;
    private Transform targetLeft;
    private Transform targetRight;
    [SerializeField] private GameObject deathObject;
    private float attackCD;
    private float curHealth;
    private float explosionOffset = 0.2f;

    private Animator animator;
    private SpriteRenderer spriteRenderer;

    private bool isDead;

    [SerializeField] private float moveSpeed = 1f;
    [SerializeField] private float maxHealth = 1f;

    private Rigidbody2D rb;
    private AIPath aiPath;
    private AIDestinationSetter setter;
    private bool disable;
    private bool attack;
    bool facingRight;
    private bool playerInRange;
    private Vector2 attackDirection;
    bool attackRotation;
    [SerializeField] private GameObject player;
    /// <summary>
    /// Last health value seen by FixedUpdate. A drop below it fires the Damaged trigger once; for
    /// example, health going from 10 to 8 triggers once and stores 8.
    /// </summary>
    private float damageTest;
    private float explodeTimer;
    private GameObject leftTargetObj;
    private GameObject rightTargetObj;

    private void Start()
    {
        attackCD = attackInterval;

        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();

        aiPath = GetComponent<AIPath>();
        aiPath.maxSpeed = moveSpeed;

        setter = GetComponent<AIDestinationSetter>();
        // Needs player assigned in the Inspector, with a child named BossTargetRight. This first
        // target is that live child, so it moves with the player until the first attack replaces
        // it.
        setter.target = player.transform.Find("BossTargetRight").gameObject.transform;

        curHealth = maxHealth;
        damageTest = curHealth;
        explodeTimer = 0f;
    }

    private void FixedUpdate()
    {
        if (explodeTimer > 0)
        {
            explodeTimer -= Time.deltaTime;
        }
        if (curHealth <= 0)
        {
            isDead = true;
            animator.SetBool("IsDead", isDead);
            StartCoroutine(HandleDeath());
            // Death effects spawn about every 0.2 s, each up to 0.5 units from the boss.
            if (explodeTimer <= 0)
            {
                explodeTimer = explosionOffset;
                Vector3 explosionPos = Random.insideUnitCircle * 0.5f;
                Instantiate(deathObject, transform.position + explosionPos, transform.rotation);
            }
        }

        if (isDead)
        {
            // Stopping the path agent and zeroing velocity holds the dying boss in place until it
            // is destroyed.
            aiPath.enabled = false;
            rb.linearVelocity = new Vector2(0f, 0f);
        }

        if (curHealth < damageTest)
        {
            animator.SetTrigger("Damaged");
            damageTest = curHealth;
        }

        if (attackCD > 0)
        {
            attackCD -= Time.deltaTime;
        }

        // Because the test is exact equality with zero, any residual movement postpones the attack
        // to a later step.
        if (aiPath.velocity == new Vector3(0f, 0f) && !isDead && attackCD <= 0f)
        {
            Attack();
        }

        if (aiPath.velocity.x > 0 && !facingRight && !isDead)
        {
            Flip();
        }
        if (aiPath.velocity.x < 0 && facingRight && !isDead)
        {
            Flip();
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {

        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Player")
        {
            // Only the sign of x is used here, to turn the boss toward the hitbox's parent.
            attackDirection = ((Vector2)other.transform.parent.position - (Vector2)transform.position).normalized;
            playerInRange = true;

            // Replaces the player reference, which SwapTarget searches for its BossTargetLeft and
            // BossTargetRight children.
            player = other.gameObject.transform.parent.gameObject;

            if (facingRight && attackDirection.x < 0 || !facingRight && attackDirection.x > 0)
            {
                Flip();
            }

        }
    }

    private void Attack()
    {
        attackCD = attackInterval;

        // Toggled before SwapTarget reads it, so the first attack targets the left marker and
        // later attacks alternate sides.
        attackRotation = !attackRotation;

        animator.SetTrigger("Attack");

        StartCoroutine(SwapTarget());
    }

    private void Flip()
    {
        Vector3 currentScale = gameObject.transform.localScale;
        currentScale.x *= -1;
        gameObject.transform.localScale = currentScale;
        facingRight = !facingRight;
    }

    public void SetHealth(float newValue)
    {
        curHealth = newValue;
    }

    public float GetHealth()
    {
        return curHealth;
    }

    public float GetMaxHealth()
    {
        return maxHealth;
    }

    private IEnumerator SwapTarget()
    {
        // Markers from the previous attack are destroyed at once.
        Destroy(leftTargetObj);
        Destroy(rightTargetObj);

        // During this wait the destination setter keeps its previous target.
        yield return new WaitForSeconds(2f);

        // The markers are standalone objects, so they record where the player's target points were
        // at this moment rather than following the player.
        leftTargetObj = new GameObject("WorldBossTargetLeft");
        leftTargetObj.transform.position = player.transform.Find("BossTargetLeft").position;
        targetLeft = leftTargetObj.transform;

        rightTargetObj = new GameObject("WorldBossTargetRight");
        rightTargetObj.transform.position = player.transform.Find("BossTargetRight").position;
        targetRight = rightTargetObj.transform;

        // Only the chosen marker survives; the other is destroyed straight after being made.
        if (attackRotation)
        {
            setter.target = targetLeft;
            Destroy(rightTargetObj);
        }
        else if (!attackRotation)
        {
            setter.target = targetRight;
            Destroy(leftTargetObj);
        }
    }

    private IEnumerator HandleDeath()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }
}
