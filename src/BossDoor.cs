/*
 * Moves this object once toward a target point. Each physics step checks whether a Player-tagged
 * collider overlaps the interact range. Pressing E while in range starts the move and calls Spawn
 * on the attached SpawnOnActivate.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossDoor : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Collider2D interactRange;
    [SerializeField] private float speed = 5;


    private bool playerInRange;
    private bool hasMoved;

    private List<Collider2D> colliders = new List<Collider2D>();
    private Vector3 nextPosition;
    private bool move;
    private bool returnTo;
    private SpawnOnActivate spawn;

    void Start()
    {
        spawn = GetComponent<SpawnOnActivate>();
        // The destination is captured once here, so later moves of target are not followed.
        nextPosition = target.position;

    }

    void Update()
    {
        if (playerInRange && Input.GetKeyDown("e") && !hasMoved)
        {
            move = true;
            // hasMoved blocks any second activation, so Spawn runs at most once.
            hasMoved = true;
            spawn.Spawn();
        }
        if (move)
        {
            Debug.Log("Moving Terrain");
            // move is never cleared, but MoveTowards never overshoots. The object therefore comes
            // to rest at nextPosition, travelling at speed units per second.
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, speed * Time.deltaTime);
        }


    }

    private void FixedUpdate()
    {
        // Found again each step, so range is lost once the player leaves.
        Physics2D.OverlapCollider(interactRange, colliders);
        playerInRange = false;
        foreach (var collider in colliders)
        {
            if (collider.CompareTag("Player"))
            {
                playerInRange = true;
            }
        }
    }

    private void MoveTerrain()
    {
        while (Vector3.Distance(transform.position, nextPosition) > 0.1f)
        {
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, speed * Time.deltaTime);
        }
    }
}
