using UnityEngine;

/// <summary>
/// Slime behaviour: leaps at the player while alive and uncontrolled, and can be driven through
/// Action once dead and taken over.
/// </summary>
public class SlimeActions : MonoBehaviour, Action
{
    public bool facingRight;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    
    [Range(0, .3f)][SerializeField] private float m_MovementSmoothing = .05f;
    private Vector3 velocity = Vector3.zero;
    private CharacterStats slimeStats;
    private bool disableObject = false;

    [SerializeField] private Collider2D playerRangeCollider;
    private bool playerInRange;
    private Vector3 jumpDirection;
    private Transform playerPosition;

    /// <summary>
    /// Starts at the full cooldown so a slime cannot attack in its first 1.3 seconds.
    /// </summary>
    private float attackCD = attack_cooldown;
    private const float attack_cooldown = 1.3f;
    private bool attackPressed;

    private Rigidbody2D rb;
    private Transform hitboxTransform;
    private GameObject hitboxObject;

    // Start is called before the first frame update
    public void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        facingRight = true;
        slimeStats = GetComponent <CharacterStats>();

        rb = GetComponent<Rigidbody2D>();
        hitboxTransform = gameObject.transform.Find("HitBox");
        hitboxObject = hitboxTransform.gameObject;
    }

    private void Update()
    {
        // R is latched here and consumed in FixedUpdate, because GetKeyDown is true for one
        // rendered frame only and could fall between physics steps.
        if (Input.GetKeyDown(KeyCode.R))
        {
            attackPressed = true;
        }
    }

    public void FixedUpdate()
    {
        // Keeps counting down below zero; the attack check only needs it to be at or under zero.
        attackCD -= Time.deltaTime;

        //Handling attacking behaviour
        if (!slimeStats.GetIsControlled() && !slimeStats.GetIsDead() && playerInRange && attackCD <= 0)
        {
            Attack();
        }

        // Disable turns on from half a second before the death timer runs out, or as soon as
        // DisableObject is called.
        if(slimeStats.GetDeathTimer() <= 0.5f || disableObject)
        {
            animator.SetBool("Disable", true);
        }
      
        if (slimeStats.GetIsDead())
        {
            animator.SetBool("IsDead", true);
            //Hitbox stays active only while controlled
            if (slimeStats.GetIsControlled())
            {
                // A dead, uncontrolled slime keeps no hitbox, so its body cannot hit anything.
                hitboxObject.SetActive(true);
            }
            else
            {
                hitboxObject.SetActive(false);
            }

        }

        animator.SetBool("IsControlled", slimeStats.GetIsControlled());
        // R attacks only while controlled; the automatic attack above is blocked for controlled or
        // dead slimes.
        if (attackPressed && slimeStats.GetIsControlled())
        {
            Attack();
        }
        attackPressed = false;
    }

    public void Move(float moveSpeed, Rigidbody2D rb)
    {
        float horizontalInput = Input.GetAxis("Horizontal");
        animator.SetFloat("MoveSpeed", Mathf.Abs(horizontalInput));
        // Vertical speed within ±0.2 counts as grounded; this is also true for an instant at the
        // top of a jump.
        if (rb.linearVelocity.y < 0.2f && rb.linearVelocity.y > -0.2f)
        {
            animator.SetBool("IsGrounded", true);
        }
        else
        {
            animator.SetBool("IsGrounded", false);
        }
        //Changing the facing way
        if (horizontalInput > 0 && !facingRight)
        {
            Flip();
        }
        else if (horizontalInput < 0 && facingRight)
        {
            Flip();
        }

        Vector3 targetVelocity = new Vector2(horizontalInput * moveSpeed, rb.linearVelocity.y);
        // And then smoothing it out and applying it to the character
        rb.linearVelocity = Vector3.SmoothDamp(rb.linearVelocity, targetVelocity, ref velocity, m_MovementSmoothing);
    }

    public void Jump(float jumpForce, Rigidbody2D rb)
    {
        animator.SetTrigger("Jump");
        animator.SetBool("IsGrounded", false);
        // Add a vertical force to the player.
        rb.AddForce(new Vector2(0f, jumpForce));
    }

    public void ForceMove(float moveSpeed, Rigidbody2D rb)
    {
        float horizontalInput = Input.GetAxis("Horizontal");
        //Changing the facing way
        if (horizontalInput > 0 && !facingRight)
        {
            Flip();
        }
        else if (horizontalInput < 0 && facingRight)
        {
            Flip();
        }
        // Uses force at half speed rather than setting velocity, so momentum already present is
        // kept.
        rb.AddForce(new Vector2(horizontalInput * (moveSpeed / 2), 0));
    }
    public void Flip()
    {
        // Switch the way the player is labelled as facing.
        facingRight = !facingRight;

        // Multiply the player's x local scale by -1.
        Vector3 theScale = transform.localScale;
        // Flipping local scale also mirrors child objects such as the hitbox.
        theScale.x *= -1;
        transform.localScale = theScale;

    }

    public void Attack()
    {
        // The cooldown resets even when no target is known and no leap happens.
        attackCD = attack_cooldown;
        Debug.Log("Slime Attacking");
        //Slime jump towards the player
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        
        //calculate attack direction
        if (playerPosition != null)
        {
            Vector2 toPlayer = playerPosition.position - transform.position;
            Vector2 horizontalDir = new Vector2(toPlayer.x, 0f);

          

            // When the player is almost straight above or below, the slime leaps the way it faces
            // instead of normalizing a near-zero vector.
            if (horizontalDir.magnitude < 0.1f)
            {
                horizontalDir = facingRight ? Vector2.right : Vector2.left;
            }

            horizontalDir.Normalize();


            float horizontalDistance = 8f;   // how far to go left/right
            float jumpHeight = 4f;           // how high to go
            float jumpStrength = 1.2f;       // how strong it is

            // Example with gravity 9.81: vertical speed sqrt(2·9.81·4) ≈ 8.86, air time ≈ 1.81 s,
            // horizontal speed ≈ 4.43; jumpStrength 1.2 gives about (5.3, 10.6).
            float gravity = Mathf.Abs(Physics2D.gravity.y);


            // v = sqrt(2gh)
            float verticalVelocity = Mathf.Sqrt(2f * gravity * jumpHeight);

            // flight time = 2 * vertical velocity / gravity
            float flightTime = (2f * verticalVelocity) / gravity;

            // horizontal speed = how far we want to go / time in air
            float horizontalSpeed = horizontalDistance / flightTime;

            Vector2 attackVelocity =
                new Vector2(horizontalDir.x * horizontalSpeed * jumpStrength,
                            verticalVelocity * jumpStrength);

            // Velocity is set directly, so whatever motion the slime had before is replaced.
            rb.linearVelocity = attackVelocity;
        }
    }

    public void Special(Rigidbody2D rb)
    {
        return;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.tag == "HitBox")
        {
            // Only a HitBox whose parent is tagged Player is tracked; the parent transform is
            // treated as the player's position.
            if(other.gameObject.transform.parent.gameObject.tag == "Player")
            {
                playerPosition = other.gameObject.transform.parent;
                jumpDirection = ((Vector2)other.transform.parent.position - (Vector2)transform.position).normalized;
                playerInRange = true;

                //Change to the player position
                if (facingRight && jumpDirection.x < 0 || !facingRight && jumpDirection.x > 0)
                {
                    Flip();
                }

            }

        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        // Range is cleared when the player's body or its HitBox child, which entry came from,
        // leaves.
        if (collider.gameObject.CompareTag("Player") || (collider.gameObject.CompareTag("HitBox") && collider.transform.parent.CompareTag("Player")))
        {
            playerInRange = false;
        }
    }


    public bool GetFacingRight()
    {
        return facingRight;
    }

    public void SetFacingRight(bool facingRight)
    {
        this.facingRight = facingRight;
    }

    public void DisableObject()
    {
        disableObject = true;
    }

    public bool isPlayerInRange()
    {
        return playerInRange;
    }

    public CharacterStats GetCharacterStats()
    {
        return slimeStats;
    }

}
