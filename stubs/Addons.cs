// Stand-ins for the engine add-ons the game uses: A* Pathfinding (AIPath, AIDestinationSetter,
// Seeker, Path), Cinemachine (CinemachineCamera), TextMeshPro (TextMeshProUGUI), Unity UI (Slider)
// and Unity.Jobs. Only the members the game calls, written from those calls; not the add-ons.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Walks straight toward its AIDestinationSetter's target at maxSpeed.</summary>
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1f;
        public float endReachedDistance = 0.2f;
        private Vector3 moving;

        /// <summary>Zero once at the target or while disabled.</summary>
        public Vector3 velocity => enabled ? moving : Vector3.zero;
        public Vector3 desiredVelocity => velocity;

        private void FixedUpdate()
        {
            moving = Vector3.zero;
            AIDestinationSetter setter = GetComponent<AIDestinationSetter>();
            if (setter == null || setter.target == null) return;
            Vector2 to = setter.target.position - transform.position;
            if (to.magnitude <= endReachedDistance) return;
            moving = to.normalized * maxSpeed;
            transform.position += moving * Time.deltaTime;
        }
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    /// <summary>Hands a straight path from start to end to the callback at once.</summary>
    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var path = new Path { vectorPath = { start, end } };
            callback?.Invoke(path);
            return path;
        }

        public bool IsDone() => true;
    }
}

namespace Unity.Cinemachine
{
    /// <summary>Moves its own object to follow Follow, keeping its depth.</summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;

        private void Update()
        {
            if (Follow == null) return;
            Vector3 p = Follow.position;
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }
    }
}

namespace TMPro
{
    /// <summary>Holds its text; draws nothing.</summary>
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float maxValue = 1f;
        public float value;
    }
}

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }
}
