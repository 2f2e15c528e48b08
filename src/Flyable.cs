/*
 * Gives free eight-direction movement from the Horizontal and Vertical input axes, as an Action
 * whose Jump, ForceMove, Attack and Special do nothing. Move turns the sprite to face the
 * horizontal input and sets the body's velocity from both axes times moveSpeed. Flip mirrors the
 * object by negating the x scale, and facingRight records which way it faces.
 */
using UnityEngine;
using TMPro;

public class Flyable : MonoBehaviour, Action {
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
        float ver = Input.GetAxis("Vertical");

        // Flip runs only when the input points against the current facing. Zero input keeps the
        // facing as it is.
        if (hor > 0 && !facingRight) {
            Flip();
        }
        if (hor < 0 && facingRight) {
            Flip();
        }
        // For example, hor 0.5, ver -1 and moveSpeed 4 give a target of (2, -4).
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
