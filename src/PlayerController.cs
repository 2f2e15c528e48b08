/*
 * Reads input each frame and drives the active character through CharacterHandler. Tab takes
 * control of a dead "ControllableEnemy" overlapping the swap range, and LeftControl reverts to the
 * player. curChar and curStats always point at whichever body is controlled. Jump is latched in
 * Update and consumed in FixedUpdate, so a one-frame key press is not lost between physics steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{

    [SerializeField] private Collider2D swapRange;
    [SerializeField] private TagHandle whatIsControllable;
    [SerializeField] private float cameraOffsetY;


    private CharacterStats curStats;
    private CharacterStats playerStats;
    private bool jump;
    private bool swapped;
    private CharacterHandler handler;
    /// <summary>
    /// Reused buffer that OverlapCollider fills each frame, avoiding a new list per frame.
    /// </summary>
    private List<Collider2D> colliders;

    private GameObject curChar;
    private GameObject playerChar;
    private Camera cam;

    /// <summary>
    /// Seconds between attacks; at 60 fps, 0.36 s is about 22 frames.
    /// </summary>
    private const float AttackCooldown = 0.36f;
    private float attackCD = 0.0f;
    void Start()
    {
        cam = Camera.main;
        handler = gameObject.GetComponent<CharacterHandler>();
        playerStats = GetComponent<CharacterStats>();
        curStats = playerStats;
        playerChar = handler.GetPlayerCharacter();
        curChar = playerChar;
        jump = false;
        swapped = false;
        colliders = new List<Collider2D>();
    }

    void Update()
    {
        Physics2D.OverlapCollider(swapRange, colliders);
        for(int i = 0; i < colliders.Count; i++)
        {
            // Only dead controllable enemies can be taken over, and the break means the first
            // match wins when several overlap.
            if (colliders[i].gameObject.tag == "ControllableEnemy" && Input.GetKeyDown(KeyCode.Tab) && colliders[i].gameObject.GetComponent<CharacterStats>().GetIsDead())
            {
                Debug.Log("Swapping to " + colliders[i].gameObject.name);
                handler.SwapCharacter(colliders[i].gameObject);
                swapped = true;
                curChar = handler.GetCurCharacter();
                curStats = curChar.GetComponent<CharacterStats>();
                break;
            }
        }

        // Reverting is only allowed after a swap, so pressing it as the player does nothing.
        if (Input.GetKeyDown(KeyCode.LeftControl) && swapped)
        {
            handler.RevertCharacter();
            swapped = false;
            curChar = playerChar;
            curStats = playerStats;
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            jump = true;
        }
        if (Input.GetKeyDown("e"))
        {
            if(attackCD <= 0)
            {
                handler.HandleAttack(curStats);
                attackCD = AttackCooldown;
            }
            
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            handler.HandleSpecial();
        }

        // The countdown can go below zero, which is why the attack test uses <= 0.
        if (attackCD > 0)
        {
            attackCD -= Time.deltaTime;
        }
    }

    private void FixedUpdate()
    {
        handler.HandleMove(curStats, jump);
        // Cleared after one physics step, so each press gives at most one jump.
        jump = false;
    }
}
