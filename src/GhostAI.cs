/*
 * Steers a ghost with the Pathfinding Seeker. Every 0.5 s, if its actions report the player in
 * range and no search is running, it requests a path to target. Each physics step sets velocity
 * toward the current waypoint and turns the ghost to face that way.
 */
using UnityEngine;
using Pathfinding;

public class GhostAI : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float nextWaypointDistance = 1f;

    private GhostActions ghostAction;
    private CharacterStats ghostStats;

    private float speed;

    Path path;
    int currentWaypoint = 0;
    bool reachedEndOfPath = false;

    Seeker seeker;
    Rigidbody2D rb;

    private void Start()
    {
        seeker = GetComponent<Seeker>();
        rb = GetComponent<Rigidbody2D>();

        ghostAction = GetComponent<GhostActions>();
        ghostStats = GetComponent<CharacterStats>();

        // Speed is read once, so later stat changes do not affect it.
        speed = ghostStats.GetMoveSpeed();
        InvokeRepeating("UpdatePath", 0f, .5f);
    }

    private void UpdatePath()
    {
       if (ghostAction.IsPlayerInRange() && seeker.IsDone())
        {
            seeker.StartPath(transform.position, target.position, OnPathComplete);
        }
        
    }

    void OnPathComplete(Path p)
    {
        if (p.error)
            return;

        path = p;
        // Starts from the second point of vectorPath rather than the first.
        currentWaypoint = 1;
    }

    void FixedUpdate()
    {
        if (path == null)
            return;
        if (currentWaypoint >= path.vectorPath.Count)
        {
            // Past the last waypoint steering stops, leaving the last velocity set on the body.
            reachedEndOfPath = true;
            return;
        }
        else
        {
            reachedEndOfPath = false;
        }

        Vector2 direction = ((Vector2)path.vectorPath[currentWaypoint] - rb.position).normalized;

        if (direction.x < 0 && ghostAction.GetFacingRight())
        {
            ghostAction.Flip();
        }
        else if (direction.x > 0 && !ghostAction.GetFacingRight())
        {
            ghostAction.Flip();
        }

        rb.linearVelocity = direction * speed;

        float distance = Vector2.Distance(rb.position, path.vectorPath[currentWaypoint]);

        // A waypoint counts as reached within nextWaypointDistance, 1 unit by default.
        if (distance < nextWaypointDistance)
        {
            currentWaypoint++;
        }
    }
}
