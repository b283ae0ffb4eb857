// Stand-in for the Unity engine (UnityEngine.AI): plain navigation. The whole world is walkable and
// an agent walks straight to its destination.
using System.Linq;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? target;

        public Vector3 destination { get => target ?? transform.position; set => target = value; }
        public Vector3 pathEndPosition => destination;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            return true;
        }

        /// <summary>Walks each enabled agent toward its destination at its speed, facing its way.</summary>
        internal static void StepAll()
        {
            foreach (NavMeshAgent agent in Scene.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<NavMeshAgent>()).ToList())
            {
                if (!agent.enabled || agent.target == null) continue;
                Vector3 from = agent.transform.position;
                Vector3 to = Vector3.MoveTowards(from, agent.target.Value, agent.speed * Time.deltaTime);
                Vector3 flat = new Vector3(to.x - from.x, 0, to.z - from.z);
                if (flat.magnitude > 1e-4f) agent.transform.rotation = Quaternion.LookRotation(flat);
                agent.transform.position = to;
            }
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Everything is walkable: the closest edge is the point itself.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshLink : Behaviour { }
}
