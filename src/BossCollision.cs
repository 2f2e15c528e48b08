/*
 * Deals contact damage from the boss. While a player's hitbox stays inside this trigger, the
 * player loses 0.5 health and is knocked away horizontally, at most once per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossCollision : MonoBehaviour
{
    private Collider2D hitBox;
    /// <summary>
    /// Cooldown in seconds between hits, counted down in Update.
    /// </summary>
    private const float hitTimer = 1;
    private float hitTimerCounter;

    void Start()
    {
        hitTimerCounter = 0;
        hitBox = GetComponent<Collider2D>();
    }

    void Update()
    {
        if (hitTimerCounter > 0)
        {
            hitTimerCounter -= Time.deltaTime;
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Player" && hitTimerCounter <= 0f)
        {
            StartCoroutine(takeDamage(other));
        }
    }

    private IEnumerator takeDamage(Collider2D collider)
    {
        Rigidbody2D rb = collider.GetComponentInParent<Rigidbody2D>();

        // The cooldown is set before this wait, so contact in the meantime starts no second hit.
        float wait = hitTimerCounter;
        hitTimerCounter = hitTimer;
        yield return new WaitForSeconds(wait);

        // The push points away from the boss on x, with a small upward part. For example, a player
        // 2 units to the right gives (2, 0.3), which normalizes to about (0.99, 0.15) and scales
        // to an impulse of about (34.6, 5.2).
        Vector2 knockbackForce = new Vector2(collider.transform.position.x - transform.position.x, 0f);
        knockbackForce += Vector2.up * 0.3f;

        rb.AddForce(knockbackForce.normalized * 35f, ForceMode2D.Impulse);
        Vector2 velocity = rb.linearVelocity;

        // Clamping after the impulse caps the resulting speed at 8 sideways and 4 vertically,
        // whatever the player's mass.
        velocity.x = Mathf.Clamp(velocity.x, -8f, 8f);
        velocity.y = Mathf.Clamp(velocity.y, -4f, 4f);

        rb.linearVelocity = velocity;

        CharacterStats playerStats = collider.gameObject.GetComponentInParent<CharacterStats>();

        playerStats.SetCurrentHealth(playerStats.GetCurrentHealth() - 0.5f);

        Debug.Log("Player hit! Current health: " + playerStats.GetCurrentHealth());

    }
}
