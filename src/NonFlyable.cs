/*
 * Provides ground-bound movement as an Action. Horizontal input moves the body while gravity keeps
 * control of the vertical speed. Jump pushes up with a force, and ForceMove pushes sideways with a
 * force. Move and ForceMove both turn the sprite toward the input through Flip, which negates the
 * x scale. Attack and Special do nothing.
 */
using UnityEngine;
using TMPro;

public class NonFlyable : MonoBehaviour, Action {
    [Range(0, .3f)] [SerializeField] private float m_MovementSmoothing = .05f;
    private Vector3 velocity = Vector3.zero;
    private bool facingRight;
    private SpriteRenderer spriteRenderer;
    private bool disableObject;

    public void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        facingRight = true;
    }

    public void Move(float moveSpeed, Rigidbody2D rb) {
        float hor = Input.GetAxis("Horizontal");

        if (hor > 0 && !facingRight) {
            Flip();
        }
        if (hor < 0 && facingRight) {
            Flip();
        }
        // The current vertical speed is kept as the target. For example, hor -1, moveSpeed 6 and a
        // y speed of -2 give (-6, -2), which SmoothDamp approaches over m_MovementSmoothing
        // seconds.
        Vector3 targetVelocity = new Vector2(hor * moveSpeed, rb.linearVelocity.y);
        // Smooth the movement
        rb.linearVelocity = Vector3.SmoothDamp(rb.linearVelocity, targetVelocity, ref velocity, m_MovementSmoothing);
    }

    public void Jump(float jumpForce, Rigidbody2D rb) {
        // This uses the default ForceMode2D.Force, so one call changes the velocity by jumpForce
        // times the physics step, divided by the mass.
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
        // A horizontal force only; the vertical motion is left to physics.
        rb.AddForce(new Vector2(hor * (moveSpeed/2), 0));
    }


    public void Flip() {
        facingRight = !facingRight;
        Vector3 scaler = transform.localScale;
        scaler.x *= -1;
        transform.localScale = scaler;
    }

    public void Attack() {
        return;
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

    public CharacterStats GetCharacterStats() {
        return GetComponent<CharacterStats>();
    }
}
