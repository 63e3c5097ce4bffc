using Movement.Components;
using CalmScript;
using UnityEngine;

namespace Movement.ScriptingNodes
{
    /// <summary>
    /// Gets the <see cref="GroundMover.IsActive"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Get/Get GroundMover Active",
        "Gets the active state of a ground mover.")]
    public sealed class GetGroundMoverActive : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The active state of the ground mover.
        /// </summary>
        [ScriptPort("isActive", "The active state of the ground mover.")]
        private OutputPort<bool> isActive = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                isActive.Value = gm.IsActive;
            }
            else
            {
                isActive.Value = false;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the <see cref="GroundMover.IsActive"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Set/Set GroundMover Active",
        "Sets the active state of a ground mover.")]
    public sealed class SetGroundMoverActive : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The active state of the ground mover.
        /// </summary>
        [ScriptPort("isActive", "The active state of the ground mover.")]
        private InputPort<bool> isActive = new InputPort<bool>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                gm.IsActive = isActive.GetValue();
            }
            
            SetAsDone();
        }
    }

    /// <summary>
    /// Toggles the <see cref="GroundMover.IsActive"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/GroundMover Toggle Active",
        "Toggles the active state of a ground mover.")]
    public sealed class GroundMoverToggleActive : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                gm.IsActive = !gm.IsActive;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Gets the <see cref="GroundMover.Bouncyness"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Get/Get GroundMover Bouncyness",
        "Gets the bouncyness of a ground mover.")]
    public sealed class GetGroundMoverBouncyness : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The bouncyness of the ground mover.
        /// </summary>
        [ScriptPort("bouncyness", "The bouncyness of the ground mover.")]
        private OutputPort<float> bouncyness = new OutputPort<float>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                bouncyness.Value = gm.Bouncyness;
            }
            else
            {
                bouncyness.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the <see cref="GroundMover.Bouncyness"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Set/Set GroundMover Bouncyness",
        "Sets the bouncyness of a ground mover.")]
    public sealed class SetGroundMoverBouncyness : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The bouncyness of the ground mover.
        /// </summary>
        [Range(0, 1)]
        [ScriptPort("bouncyness", "The bouncyness of the ground mover.")]
        private InputPort<float> bouncyness = new InputPort<float>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                gm.Bouncyness = bouncyness.GetValue();
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Gets the <see cref="GroundMover.GroundLayers"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Get/Get GroundMover GroundLayers",
        "Gets the ground layers of a ground mover.")]
    public sealed class GetGroundMoverLayer : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The ground layers of the ground mover.
        /// </summary>
        [ScriptPort("groundLayers", "The ground layers of the ground mover.")]
        private OutputPort<LayerMask> groundLayers = new OutputPort<LayerMask>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                groundLayers.Value = gm.GroundLayers;
            }
            else
            {
                groundLayers.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the <see cref="GroundMover.GroundLayers"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Ground Mover/Set/Set GroundMover GroundLayers",
        "Sets the ground layers of a ground mover.")]
    public sealed class SetGroundMoverLayer : ScriptAction
    {
        /// <summary>
        /// The ground mover.
        /// </summary>
        [ScriptPort("groundMover", "The ground mover.")]
        private InputPort<GroundMover> groundMover = new InputPort<GroundMover>();

        /// <summary>
        /// The ground layers of the ground mover.
        /// </summary>
        [ScriptPort("groundLayers", "The ground layers of the ground mover.")]
        private InputPort<LayerMask> groundLayers = new InputPort<LayerMask>();

        protected override void OnExecuted()
        {
            GroundMover gm = groundMover.GetValue();

            if (gm != null)
            {
                gm.GroundLayers = groundLayers.GetValue();
            }

            SetAsDone();
        }
    }
    
    /// <summary>
    /// Gets the closest point on a spline from a specific point.
    /// </summary>
    [ScriptNode("Actions/Movement/Spline/Spline Closest Point",
        "Gets the closest point on a spline from a specific point.")]
    public sealed class SplineClosestPoint : ScriptAction
    {
        /// <summary>
        /// The spline.
        /// </summary>
        [ScriptPort("spline", "The spline.")]
        private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

        /// <summary>
        /// The point used as a reference.
        /// </summary>
        [ScriptPort("point", "The point used as a reference.")]
        private InputPort<Vector3> point = new InputPort<Vector3>();

        /// <summary>
        /// The resulting point on the spline.
        /// </summary>
        [ScriptPort("result", "The resulting point on the spline.")]
        private OutputPort<Vector3> result = new OutputPort<Vector3>();

        protected override void OnExecuted()
        {
            SplineBehaviour spb = spline.GetValue();
            Vector3 p = point.GetValue();

            if (spb != null)
            {
                result.Value = spb.GetClosestPoint(p, 100);
            }
            else
            {
                result.Value = Vector3.zero;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Gets the closest time on a spline from a specific point.
    /// </summary>
    [ScriptNode("Actions/Movement/Spline/Spline Closest Time",
        "Gets the closest time on a spline from a specific point.")]
    public sealed class SplineClosestTime : ScriptAction
    {
        /// <summary>
        /// The spline.
        /// </summary>
        [ScriptPort("spline", "The spline.")]
        private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

        /// <summary>
        /// The point used as a reference.
        /// </summary>
        [ScriptPort("point", "The point used as a reference.")]
        private InputPort<Vector3> point = new InputPort<Vector3>();

        /// <summary>
        /// The closest time on the spline.
        /// </summary>
        [ScriptPort("time", "The closest time on the spline.")]
        private OutputPort<float> time = new OutputPort<float>();

        protected override void OnExecuted()
        {
            SplineBehaviour spb = spline.GetValue();
            Vector3 p = point.GetValue();

            if (spb != null)
            {
                time.Value = spb.GetClosestT(p, 100);
            }
            else
            {
                time.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Evaluates a point on a spline.
    /// </summary>
    [ScriptNode("Actions/Movement/Spline/Spline Evaluate Point",
        "Evaluates a point on a spline.")]
    public sealed class SplineEvaluatePoint : ScriptAction
    {
        /// <summary>
        /// The spline.
        /// </summary>
        [ScriptPort("spline", "The spline.")]
        private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

        /// <summary>
        /// The time on the spline to evaluate.
        /// </summary>
        [Range(0, 1)]
        [ScriptPort("time", "The time on the spline to evaluate.")]
        private InputPort<float> time = new InputPort<float>();

        /// <summary>
        /// The resulting point on the spline.
        /// </summary>
        [ScriptPort("point", "The resulting point on the spline.")]
        private OutputPort<Vector3> point = new OutputPort<Vector3>();

        protected override void OnExecuted()
        {
            SplineBehaviour spb = spline.GetValue();
            float t = time.GetValue();

            if (spb != null)
            {
                point.Value = spb.EvaluatePoint(t);
            }
            else
            {
                point.Value = Vector3.zero;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Evaluates a velocity on a spline.
    /// </summary>
    [ScriptNode("Actions/Movement/Spline/Spline Evaluate Velocity",
        "Evaluates a velocity on a spline.")]
    public sealed class SplineEvaluateVelocity: ScriptAction
    {
        /// <summary>
        /// The spline.
        /// </summary>
        [ScriptPort("spline", "The spline.")]
        private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

        /// <summary>
        /// The time on the spline to evaluate.
        /// </summary>
        [Range(0, 1)]
        [ScriptPort("time", "The time on the spline to evaluate.")]
        private InputPort<float> time = new InputPort<float>();

        /// <summary>
        /// The resulting velocity on the spline.
        /// </summary>
        [ScriptPort("velocity", "The resulting velocity on the spline.")]
        private OutputPort<Vector3> velocity = new OutputPort<Vector3>();

        protected override void OnExecuted()
        {
            SplineBehaviour spb = spline.GetValue();
            float t = time.GetValue();

            if (spb != null)
            {
                velocity.Value = spb.EvaluateVelocity(t);
            }
            else
            {
                velocity.Value = Vector3.zero;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the spline of a <see cref="SplineFollower"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Follower/Set/Set Follower Spline",
        "Sets the spline of a spline follower.")]
    public class SetFollowerSpline : ScriptAction
    {
        /// <summary>
        /// The spline follower.
        /// </summary>
        [ScriptPort("follower", "The spline follower.")]
        private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

        /// <summary>
        /// The spline of the spline follower.
        /// </summary>
        [ScriptPort("spline", "The spline of the spline follower.")]
        private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

        protected override void OnExecuted()
        {
            SplineFollower f = follower.GetValue();
            SplineBehaviour s = spline.GetValue();

            if (f != null)
            {
                f.Spline = s;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the time of a <see cref="SplineFollower"/>.
    /// </summary>
    [ScriptNode("Actions/Movement/Follower/Set/Set Follower Time",
        "Sets the time of a spline follower.")]
    public class SetFollowerTime : ScriptAction
    {
        /// <summary>
        /// The spline follower.
        /// </summary>
        [ScriptPort("follower", "The spline follower.")]
        private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

        /// <summary>
        /// The time of the spline follower.
        /// </summary>
        [Range(0,1)]
        [ScriptPort("time", "The time of the spline follower.")]
        private InputPort<float> time = new InputPort<float>(0);

        protected override void OnExecuted()
        {
            SplineFollower f = follower.GetValue();
            float t = time.GetValue();

            if (f != null)
            {
                f.SplineTime = t;
            }

            SetAsDone();
        }
    }
}
