/*
 * Applies contact damage and knockback from an enemy's trigger collider to the hit box it
 * overlaps, with a one-second cooldown between hits. The stats come from the parent object. While
 * those stats report the enemy as controlled, it stops targeting the player and controlled
 * characters and targets other enemies instead. Update counts the cooldown down, OnTriggerStay2D
 * picks the target, and the takeDamage coroutine pushes the target's Rigidbody2D away and
 * subtracts this enemy's attack damage from the target's CharacterStats.
 */
using UnityEngine;
using System.Collections;

public class EnemyCollision : MonoBehaviour
{
    private Collider2D hitBox;

    private CharacterStats enemyStats;

    /// <summary>
    /// Seconds between hits. takeDamage resets the counter to this value, and OnTriggerStay2D
    /// starts a hit only once the counter is zero or below.
    /// </summary>
    private const float hitTimer = 1.0f;
    private float hitTimerCounter;


    // Start is called before the first frame update
    void Start()
    {
        hitTimerCounter = 0;
        enemyStats = GetComponentInParent<CharacterStats>();
        hitBox = GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // The counter can end a little below zero, which still counts as ready.
        if (hitTimerCounter > 0) {
            hitTimerCounter -= Time.deltaTime;
        }
    }

    private void OnTriggerStay2D(Collider2D other) {
        if (!enemyStats.GetIsControlled()) {
            // An uncontrolled enemy hits any HitBox whose parent is tagged Player, or whose parent
            // stats report that it is controlled.
            if ((other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Player")
            || (other.gameObject.tag == "HitBox" && other.GetComponentInParent<CharacterStats>().GetIsControlled())) {
                if (hitTimerCounter <= 0f) {
                    StartCoroutine(takeDamage(other));
                }
            }
        } else {
            if (other.gameObject.tag == "HitBox") {
                // A controlled enemy hits only HitBox children of objects tagged Enemy or
                // ControllableEnemy.
                if (other.gameObject.transform.parent.gameObject.tag == "Enemy" || other.gameObject.transform.parent.gameObject.tag == "ControllableEnemy") {
                    Debug.Log("Hit: " +  other.gameObject.transform.parent.name);
                    if (hitTimerCounter <= 0f) {
                        StartCoroutine(takeDamage(other));
                    }
                }
            }
        }
    }

    private IEnumerator takeDamage(Collider2D collider) {
        Rigidbody2D rb = collider.GetComponentInParent<Rigidbody2D>();
        // Waits out whatever cooldown remains; at zero it continues on the next frame. The cooldown
        // is set before the wait, so contact in the meantime starts no second hit.
        float wait = hitTimerCounter;
        hitTimerCounter = hitTimer;
        yield return new WaitForSeconds(wait);
        // The knockback is the horizontal offset plus 0.3 upward, normalized, times an impulse of
        // 35. For example, a target 2 units to the right gives (2, 0.3), about (0.99, 0.15) after
        // normalizing. The velocity is then clamped to ±8 horizontally and ±4 vertically.
        Vector2 force = new Vector2(collider.transform.position.x - transform.position.x, 0);
        force += Vector2.up * 0.3f;
        rb.AddForce(force.normalized * 35, ForceMode2D.Impulse);
        Vector2 velocity = rb.linearVelocity;
        velocity.x = Mathf.Clamp(velocity.x, -8f, 8f);
        velocity.y = Mathf.Clamp(velocity.y, -4f, 4f);
        rb.linearVelocity = velocity;
        CharacterStats playerStats = collider.gameObject.GetComponentInParent<CharacterStats>();
        playerStats.SetCurrentHealth(playerStats.GetCurrentHealth() - this.enemyStats.GetAttackDamage());
        Debug.Log("Player hit! Current health: " + playerStats.GetCurrentHealth());
    }
}
