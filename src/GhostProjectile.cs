/*
 * Runs a ghost's projectile. fire stores a normalized direction and speed; after a 0.5 s delay the
 * projectile turns and takes that velocity, its sprite flipping each physics step as a wobble.
 * Hitting a hitbox whose parent is tagged Player, ControllableEnemy or Enemy costs that character
 * 1 health and knocks it back, while hitting solid Ground ends it without damage. Either hit plays
 * the Hit animation, stops travel and destroys the object 0.2 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostProjectile : MonoBehaviour
{
    private GameObject projectile;

    private Animator animator;
    private SpriteRenderer spriteRenderer;

    private Rigidbody2D rb;

    private bool travelling;
    private Vector3 direction;
    private float speed;

    void Awake()
    {
        projectile = gameObject;
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>(); 
        rb = projectile.GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    { 
        if (travelling)
        {
            projWobble();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        // Other colliders, including triggers on the Ground layer, are ignored, and the projectile
        // flies on.
        if (isEntityHitBox(other))
        {
            animator.SetTrigger("Hit");
            StartCoroutine(DisableProjectile());
            travelling = false;
            // Spent: it hits nothing more while the hit plays out.
            GetComponent<Collider2D>().enabled = false;
            CharacterStats otherStats = other.gameObject.GetComponentInParent<CharacterStats>();
            otherStats.SetCurrentHealth(otherStats.GetCurrentHealth() - 1);

            Rigidbody2D otherRb = other.gameObject.GetComponentInParent<Rigidbody2D>();
            Vector2 knockbackForce = new Vector2(other.transform.position.x - transform.position.x, 0f);
            knockbackForce += Vector2.up * 0.3f;
            // Uses the same knockback as boss contact: away on x plus 0.3 up, normalized and
            // scaled to a 35 impulse, then velocity clamped to 8 sideways and 4 vertically.
            otherRb.AddForce(knockbackForce.normalized * 35f, ForceMode2D.Impulse);
            Vector2 velocity = otherRb.linearVelocity;
            velocity.x = Mathf.Clamp(velocity.x, -8f, 8f);
            velocity.y = Mathf.Clamp(velocity.y, -4f, 4f);
            otherRb.linearVelocity = velocity;
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Ground") && !other.isTrigger)
        {
            animator.SetTrigger("Hit");
            StartCoroutine(DisableProjectile());
            travelling = false;
            // Spent: it hits nothing more while the hit plays out.
            GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Reads transform.parent for any HitBox-tagged collider, so such a collider must have a
    /// parent.
    /// </summary>
    private bool isEntityHitBox(Collider2D other)
    {
        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Player")
        {
            return true;
        }
        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "ControllableEnemy")
        {
            return true;
        }
        if (other.gameObject.tag == "HitBox" && other.gameObject.transform.parent.gameObject.tag == "Enemy")
        {
            return true;
        }
        return false;
    }

    public void fire(Vector3 direction, float speed)
    {
        direction = direction.normalized;
        this.direction = direction;
        this.speed = speed;
        StartCoroutine(moveProjectile(direction, speed));

    }

    private IEnumerator moveProjectile(Vector3 direction, float speed)
    {
        // Until this delay ends, travelling is false, so there is no wobble and the body keeps
        // whatever velocity it had.
        yield return new WaitForSeconds(.5f);
        travelling = true;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Rotation is the direction's angle plus 90 degrees. For example, direction (1, 0) gives
        // an atan2 of 0 and a z rotation of 90.
        angle += 90;
        transform.rotation = Quaternion.Euler(0, 0, angle);
        Vector3 newVelocity = new Vector2(direction.x*speed, direction.y*speed);
        rb.linearVelocity = newVelocity;
    }

    private void projWobble() 
    {
        spriteRenderer.flipX = !spriteRenderer.flipX;
    }

    private IEnumerator DisableProjectile()
    {
        yield return new WaitForSeconds(.2f);
        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0;
        direction = Vector3.zero;
        speed = 0;
        transform.rotation = Quaternion.Euler(0, 0, 0);
        Destroy(projectile);
    }
}
