/*
 * Passes movement, jumps, special moves and attacks to whichever character is controlled, through
 * that character's Action and Rigidbody2D. SwapCharacter hands control from the player to another
 * character, hiding the player and parenting it to the new host. RevertCharacter gives control
 * back, ejects the host, tags it Enemy and deactivates it shortly after. A ground check, redone
 * each physics step and repointed on each swap, decides whether movement and jumps apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterHandler : MonoBehaviour
{
    [SerializeField] private GameObject playerCharacter;
    [SerializeField] private GameObject curCharacter;

    private Object camController;

    private Action charActions;
    private CharacterStats curCharStats;
    
    private Rigidbody2D rb;

    [SerializeField] private Transform groundCheck;
    [SerializeField] private LayerMask whatIsGround;

    const float GROUNDRADIUS = .2f;
    private bool isGrounded;

    private void Start()
    {
        curCharacter = playerCharacter;
        curCharStats = playerCharacter.GetComponent<CharacterStats>();
        charActions = curCharacter.GetComponent<Action>();
        rb = curCharacter.GetComponent<Rigidbody2D>();

        camController = FindFirstObjectByType<CameraController>();
    }

    private void FixedUpdate()
    {
        isGrounded = false;

        // Uses a 0.2-unit circle on the ground layers. Any hit not on this handler's own object
        // counts as ground.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(groundCheck.position, GROUNDRADIUS, whatIsGround);

        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject != gameObject)
            {
                isGrounded = true;
            }
        }

    }

    void Update()
    {
        
    }

    public void HandleMove(CharacterStats stats, bool jump)
    {
        // Flyers always move. Otherwise grounded characters move, and airborne ones move only with
        // air control.
        if (isGrounded || stats.GetCanFly())
        {
            charActions.Move(stats.GetMoveSpeed(), rb);
        }
        else if (!isGrounded && stats.GetAirControl())
        {
            charActions.Move(stats.GetMoveSpeed(), rb);
        }
        if (isGrounded && jump == true)
        {
            // Cleared at once so a second call before the next ground check cannot jump again.
            isGrounded = false;
            charActions.Jump(stats.GetJumpForce(), rb);
        }
    }

    public void HandleSpecial()
    {
        charActions.Special(rb);
    }

    public void HandleAttack(CharacterStats stats)
    {
        charActions.Attack();
    }

    public void SwapCharacter(GameObject newChar)
    {
        curCharacter = newChar;

        curCharStats = curCharacter.GetComponent<CharacterStats>();

        // Stops the outgoing body before rb is repointed to the host.
        rb.linearVelocity = Vector3.zero;
        rb = curCharacter.GetComponent<Rigidbody2D>();

        charActions = curCharacter.GetComponent<Action>();

        groundCheck = curCharacter.transform.Find("GroundPosition");

        curCharStats.SetIsControlled(true);

        // The player is hidden and taken out of physics rather than deactivated, then parented to
        // the host so it travels with it.
        playerCharacter.GetComponent<CircleCollider2D>().enabled = false;
        playerCharacter.GetComponent<Rigidbody2D>().simulated = false;
        playerCharacter.GetComponent<SpriteRenderer>().enabled = false;
        playerCharacter.GetComponentInChildren<CapsuleCollider2D>().enabled = false;

        playerCharacter.transform.position = curCharacter.transform.position;

        playerCharacter.transform.SetParent(curCharacter.transform);
    }

    public void RevertCharacter()
    {
        GameObject oldChar = curCharacter;

        curCharacter.transform.Find("HitBox").gameObject.SetActive(false);

        curCharacter.tag = "Enemy";
		
		// Marking the host uncontrolled lets CharacterStats resume its death countdown if the
		// host's health is at or below zero.
		curCharStats.SetIsControlled(false);

		curCharacter = playerCharacter;
        curCharStats = playerCharacter.GetComponent<CharacterStats>();

        rb.linearVelocity = Vector3.zero;
        rb = curCharacter.GetComponent<Rigidbody2D>();

        // The host's facing is read before its Action is disabled and replaced by the player's.
        bool originalFacingRight = charActions.GetFacingRight();
        charActions.DisableObject();
       

        charActions = curCharacter.GetComponent<Action>();

        bool newFacingRight = charActions.GetFacingRight();

        // Makes the player take the host's facing. When they differ it calls Flip; when they match
        // it calls Flip and then stores the original value.
        if (originalFacingRight != newFacingRight)
        {
            charActions.Flip();
        }
        else
        {
            charActions.Flip();
            charActions.SetFacingRight(originalFacingRight);
        }

        playerCharacter.transform.SetParent(null);


        float swapOffset = 2;
        // The host is moved 2 units behind the player's facing; for example, a player facing right
        // moves it to x minus 2. The player is also lifted 0.6, so the two separate.
        Vector3 oldOffset = charActions.GetFacingRight() ? new Vector3(-swapOffset, 0, 0) : new Vector3(swapOffset, 0, 0);
        oldChar.transform.position += oldOffset;
        playerCharacter.transform.position += new Vector3(0, 0.6f, 0);

        playerCharacter.GetComponent<CircleCollider2D>().enabled = true;
        playerCharacter.GetComponent<Rigidbody2D>().simulated = true;
        playerCharacter.GetComponent<SpriteRenderer>().enabled = true;
        playerCharacter.GetComponentInChildren<CapsuleCollider2D>().enabled = true;

        groundCheck = playerCharacter.transform.Find("GroundPosition");

        // Deactivation waits GROUNDRADIUS seconds, 0.2 s, after the player's components are back
        // on.
        StartCoroutine(DeactivateCharacter(oldChar));
    }

    public GameObject GetCurCharacter()
    {
        return curCharacter;
    }

    public GameObject GetPlayerCharacter()
    {
        return playerCharacter;
    }

    private IEnumerator DeactivateCharacter(GameObject character)
    {
        yield return new WaitForSeconds(GROUNDRADIUS);

        character.SetActive(false);
    }
}
