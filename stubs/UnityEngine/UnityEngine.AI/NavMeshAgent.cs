// Stand-in for Unity's NavMeshAgent: moves its object straight toward its destination at its speed (the stand-in
// has no navigation mesh); Warp puts it elsewhere at once.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 target, nextPosition;
        bool hasPath;

        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { target = value; hasPath = true; }
        }

        public bool Warp(Vector3 newPosition)
        {
            hasPath = false;
            nextPosition = newPosition;
            transform.position = newPosition;
            return true;
        }

        void Awake() { nextPosition = transform.position; }

        void Update()
        {
            if (!hasPath || isStopped) return;
            Vector3 from = nextPosition;
            nextPosition = Vector3.MoveTowards(from, target, speed * Time.deltaTime);
            if (nextPosition == target) hasPath = false;
            if (updateRotation && nextPosition != from) transform.rotation = Quaternion.LookRotation(nextPosition - from);
            if (updatePosition) transform.position = nextPosition;
        }
    }
}
