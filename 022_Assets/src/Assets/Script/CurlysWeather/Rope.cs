/*
 * Simulates a hanging chain of nodes whose head follows this GameObject, drawing it each frame
 * through a LineRenderer. Awake picks chain and physics settings by the object's name, and each
 * Update pins the head, steps the chain with TentacleData.NodeUpdate, then copies node positions
 * into the renderer. Objects not named "rope" also ramp their sideways wind each frame in a
 * sawtooth. The slope and ceiling of that sawtooth come from the wind level, set on enable and on
 * each WeatherCenter event.
 */
using UnityEngine;

namespace CurlysWeather
{
    public class Rope : MonoBehaviour
    {
        [SerializeField]
        private TentacleData tentacleData;

        [SerializeField]
        private Setting setting;

        private LineRenderer kiteStringRenderer;

        private GameObject origin;

        // tail animation properties
        private float maxWindSet4TailAnimation;
        private float windPower4TailAnimation;

        [System.Serializable]
        class Node
        {
            public float x;
            public float y;
            public float ox;
            public float oy;
            public float vx;
            public float vy;
            /// <summary>
            /// Old position starts equal to the current one, so the node begins with zero velocity.
            /// </summary>
            public Node(float x, float y)
            {
                this.x = x;
                this.y = y;
                this.ox = x;
                this.oy = y;
            }

            public Node()
            {

            }

            public Vector2 GetVec()
            {
                return new Vector2(x, y);
            }
        }
        [System.Serializable]
        private class Setting
        {
            public float length;
            public float radius;
            public float gravity;
            public float wind;
            public float friction;

            public float thickness;

            public Setting(float length, float radius, float gravity, float wind, float friction, float thickness)
            {
                this.length = length;
                this.radius = radius;
                this.gravity = gravity;
                this.wind = wind;
                this.friction = friction;
                this.thickness = thickness;
            }
        }

        [System.Serializable]
        class TentacleData
        {
            public float length;
            public float radius;
            public float spacing;
            public float friction;

            public TentacleData(float length, float radius, float spacing, float friction)
            {
                this.length = length;
                this.radius = radius;
                this.spacing = spacing;
                this.friction = friction;
                Nodes = new System.Collections.Generic.List<Node>();
                // One node per unit of length, so 20 makes a 20-node chain; every node starts at
                // the origin with zero velocity.
                for (int i = 0; i < length; i++)
                {
                    this.Nodes.Add(new Node());
                }
            }

            private System.Collections.Generic.List<Node> nodes;
            public System.Collections.Generic.List<Node> Nodes
            {
                get { return nodes; }
                set { nodes = value; }
            }

            public void MoveHead(Vector2 position)
            {
                Nodes[0].x = position.x;
                Nodes[0].y = position.y;
            }

            public void NodeUpdate(
                float radius,
                float length,
                float friction,
                float wind,
                float gravity)
            {
                int m = 0;
                int k = 0;
                float c;
                float f;
                float e;
                float d;
                float i;
                float x;
                float y;

                var self = new Node();

                var last = Nodes[0];

                radius = this.radius * radius;
                float branching = radius / this.length;

                // Node 0 is the head set by MoveHead and is never moved here; each later node is
                // solved against the one before it, already updated this frame.
                for (k = 0, m = 1; m < this.length; ++m, ++k)
                {
                    self = Nodes[m];
                    self.x += self.vx;
                    self.y += self.vy;
                    e = last.x - self.x;
                    d = last.y - self.y;
                    // Angle from this node toward the previous node.
                    i = Mathf.Atan2(d, e);
                    x = self.x + Mathf.Cos(i) * spacing * length;
                    y = self.y + Mathf.Sin(i) * spacing * length;
                    // Together with the lines above this places the node spacing*length from the
                    // previous node along that angle, on the side it was already on; with spacing
                    // 0.5 and length 0.5 each link is 0.25 long.
                    self.x = last.x - (x - self.x);
                    self.y = last.y - (y - self.y);
                    // Velocity is the displacement since last frame, damped by this.friction*(1 -
                    // friction), e.g. 0.2*0.98 = 0.196. Wind is then added to x and gravity to y
                    // before the next frame's move.
                    self.vx = self.x - self.ox;
                    self.vy = self.y - self.oy;
                    self.vx *= this.friction * (1 - friction);
                    self.vy *= this.friction * (1 - friction);
                    self.vx += wind;
                    self.vy += gravity;
                    self.ox = self.x;
                    self.oy = self.y;
                    c = Mathf.Sin(i + Mathf.PI / 2);
                    f = Mathf.Cos(i + Mathf.PI / 2);
                    this.radius -= branching;
                    last = self;
                }
            }
        }

        private void Awake()
        {
            this.origin = this.gameObject;

            this.kiteStringRenderer = GetComponent<LineRenderer>();
            this.kiteStringRenderer.startWidth = 0.04f;
            this.kiteStringRenderer.endWidth = 0.04f;

            // Other names keep the setting and tentacleData already serialized on the component.
            if (this.name == "rope")
            {
                this.setting = new Setting(0.5f, 5, -0.02f, 0.0f, 0.02f, 5);
                this.tentacleData = new TentacleData(20f, 2f, .5f, .2f);

                this.kiteStringRenderer.startWidth = 0.02f;
                this.kiteStringRenderer.endWidth = 0.02f;
            }
            else if (this.name == "tail_Yellow")
            {
                this.setting = new Setting(0.5f, 5, -0.032f, -0.005f, 0.02f, 5);
                this.tentacleData = new TentacleData(10f, 2f, .5f, .2f);
            }
            else if (this.name == "tail_Red")
            {
                this.setting = new Setting(0.5f, 5, -0.034f, 0.0f, 0.02f, 5);
                this.tentacleData = new TentacleData(10f, 2f, .5f, .2f);
            }
            else if (this.name == "tail_Blue")
            {
                this.setting = new Setting(0.5f, 5, -0.036f, 0.005f, 0.02f, 5);
                this.tentacleData = new TentacleData(10f, 2f, .5f, .2f);
            }

            // The renderer needs one point per node before SetPositions in Update.
            this.kiteStringRenderer.positionCount = this.tentacleData.Nodes.Count;


            this.maxWindSet4TailAnimation = UnityEngine.Random.Range(0.1f, 0.2f);
            this.windPower4TailAnimation = 0.2f;

            WeatherCenter.OnWindLevelChanged += OnWindLevelChanged;
        }

        private void OnDestroy()
        {
            WeatherCenter.OnWindLevelChanged -= OnWindLevelChanged;
        }

        private void Update()
        {
            this.tentacleData.MoveHead(this.origin.transform.position);
            this.tentacleData.NodeUpdate(
                this.setting.radius,
                this.setting.length,
                this.setting.friction,
                this.setting.wind,
                this.setting.gravity);

            Vector3[] points = new Vector3[this.tentacleData.Nodes.Count];
            for (int i = 0; i < this.tentacleData.Nodes.Count; i++)
            {
                // All points share a z of 27, so only x and y come from the simulation.
                points[i] = new Vector3(this.tentacleData.Nodes[i].GetVec().x, this.tentacleData.Nodes[i].GetVec().y, 27);
            }

            this.kiteStringRenderer.SetPositions(points);

            // The plain rope keeps its fixed wind; only tails animate it.
            if (this.name == "rope")
                return;

            // Wind climbs at windPower per second and jumps back to -0.01 once above the ceiling;
            // at level One it rises from -0.01 at 0.02 per second and resets after 0.75 seconds.
            this.setting.wind += this.windPower4TailAnimation * Time.deltaTime;
            if (this.setting.wind > this.maxWindSet4TailAnimation)
            {
                this.setting.wind = -0.01f;
            }
        }

        private void OnWindLevelChanged(int prev, int level)
        {
            if (level == (int)Element.WindLevel.One.Value)
            {
                this.maxWindSet4TailAnimation = 0.005f;
                this.windPower4TailAnimation = 0.02f;
            }
            else if (level == (int)Element.WindLevel.Two.Value)
            {
                this.maxWindSet4TailAnimation = UnityEngine.Random.Range(.05f, .1f);
                this.windPower4TailAnimation = 0.2f;
            }
            else if (level == (int)Element.WindLevel.Three.Value)
            {
                this.maxWindSet4TailAnimation = UnityEngine.Random.Range(.2f, .3f);
                this.windPower4TailAnimation = 0.4f;
            }
            else
            {
                // Levels above Three get a negative ceiling and a negative rate.
                this.maxWindSet4TailAnimation = -UnityEngine.Random.Range(.1f, .2f);
                this.windPower4TailAnimation = -0.2f;
            }
        }

        private void OnEnable()
        {
            // OnEnable runs after Awake, so each enable picks up the current wind level; the
            // handler ignores the previous-level argument.
            OnWindLevelChanged(1, WeatherCenter.GetWeather().WindLevel);
        }
    }
}
