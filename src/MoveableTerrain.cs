/*
 * Moves this object once toward a target's position when the player is inside an interaction
 * collider and presses E. FixedUpdate checks for the player by overlap each physics step. Update
 * reads the key and then glides the object every frame at speed units per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveableTerrain : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Collider2D interactRange;

    [SerializeField] private float speed = 5.0f;
    private bool playerInRange;
    private List<Collider2D> colliders = new List<Collider2D>();
    private bool hasMoved = false;
    private Vector3 nextPosition;
    private bool move = false;


    // Start is called before the first frame update
    void Start()
    {
        // The destination is captured at start, so moving the target later does not change it.
        nextPosition = target.position;
    }

    // Update is called once per frame
    void Update()
    {
        // hasMoved makes only the first press count.
        if (playerInRange && Input.GetKeyDown("e") && hasMoved == false) {
            Debug.Log("Moving Terrain");
            move = true;
            hasMoved = true;
        }

        if (move) {
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, speed * Time.deltaTime);
        }
    }

    void FixedUpdate() {
        // Fills the list with the colliders that currently overlap interactRange.
        Physics2D.OverlapCollider(interactRange, colliders);

        // Found again each step, so range is lost once the player leaves.
        playerInRange = false;
        foreach (Collider2D col in colliders) {
            if (col.CompareTag("Player")) {
                playerInRange = true;
            }
        }
    }

    private void MoveTerrain() {
        while (Vector3.Distance(transform.position, nextPosition) > 0.1f) {
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, speed * Time.deltaTime);
        }
    }



}
