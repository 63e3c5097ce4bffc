/*
 * Tests the movement components directly, without scripts. It covers spline evaluation and
 * closest-point queries, SplineFollower motion and its static FollowerReachedDestination event,
 * TransformJumper arcs, GroundMover falling, snapping, bouncing and warping, and MovementAnimator
 * flags. Each test builds its objects, steps the engine with Engine.Frame, RunFrames or RunUntil,
 * and checks positions, times and flags, taking a frame as 1/30 s. Line and Ground are internal
 * helpers, which the scripting tests also use to lay splines and flat ground.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Movement.Components;
using Movement.Splines;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class MovementTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from Boot.Fresh rather
        /// than from objects left behind by another test.
        /// </summary>
        public MovementTests()
        {
            Boot.Fresh();
        }

        /// <summary>A linear spline object from start to end, its length measured as the editor does when it is set.</summary>
        internal static LinearSpline Line(string name, Vector3 start, Vector3 end)
        {
            var spline = new GameObject(name).AddComponent<LinearSpline>();
            // The cast assumes that LinearSpline's Spline is a LinearCurve. CalculateDistance runs
            // after Set so that the measured length belongs to the new end points rather than the
            // default ones.
            var curve = (LinearCurve)spline.Spline;
            curve.Set(start, end);
            curve.CalculateDistance();
            return spline;
        }

        /// <summary>A flat box collider whose top is at the height.</summary>
        internal static GameObject Ground(Vector3 center, float top, float size = 10f)
        {
            var ground = new GameObject("Ground", typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(size, 1f, size);
            // The box is one unit tall, so its centre sits half a unit below the top. For example,
            // a top of 0.3 puts the centre at y=-0.2 and the top face at 0.3. With the default
            // size of 10, a box centred at x=10 covers x from 5 to 15.
            ground.transform.position = new Vector3(center.x, top - 0.5f, center.z);
            return ground;
        }

        [Fact]
        public void EachSplineKindEvaluatesPointsAndVelocityAndFindsItsClosestPoint()
        {
            // Each kind is used with the points it gets when it is added, so the checks hold for
            // its default shape.
            var kinds = new SplineBehaviour[]
            {
                new GameObject().AddComponent<LinearSpline>(), new GameObject().AddComponent<QuadraticBezierSpline>(),
                new GameObject().AddComponent<CubicBezierSpline>(), new GameObject().AddComponent<OpenCatmullRomSpline>(),
                new GameObject().AddComponent<ClosedCatmullRomSpline>(), new GameObject().AddComponent<CameraSpline>()
            };
            foreach (SplineBehaviour spline in kinds)
            {
                Vector3[] points = spline.Points.ToArray();
                InputScene.Near(points[0], spline.EvaluatePoint(0f));
                // A loopable spline returns to its first point at time 1, while the other kinds
                // end on their last point.
                InputScene.Near(spline.IsLoopable ? points[0] : points[points.Length - 1], spline.EvaluatePoint(1f));

                // A central difference over 0.002 around t=0.4 approximates the velocity
                // numerically.
                Vector3 slope = (spline.EvaluatePoint(0.401f) - spline.EvaluatePoint(0.399f)) / 0.002f;
                Assert.True(Vector3.Angle(slope, spline.EvaluateVelocity(0.4f)) < 1f); // Catmull-Rom velocity is per segment: only its way is compared
                // EvaluateForward must match the unit-length slope within a tolerance of 0.01.
                InputScene.Near(slope.normalized, spline.EvaluateForward(0.4f), 0.01f);

                // A point taken on the curve at t=0.3 must be its own closest point, and the
                // closest time must come back within 0.01 of 0.3.
                Vector3 onCurve = spline.EvaluatePoint(0.3f);
                InputScene.Near(onCurve, spline.GetClosestPoint(onCurve), 0.05f);
                Assert.InRange(spline.GetClosestT(onCurve), 0.29f, 0.31f);
            }

            // kinds[5] is the CameraSpline. Set gives its points rotations that run from -90
            // degrees about y at the start to +90 at the end, with identity between them.
            CameraSpline camera = (CameraSpline)kinds[5];
            Quaternion left = Quaternion.Euler(0f, -90f, 0f), right = Quaternion.Euler(0f, 90f, 0f);
            ((CameraCatmullRom)camera.Spline).Set(camera.Points.ToArray(), new[] { left, Quaternion.identity, Quaternion.identity, right });
            Assert.True(Quaternion.Angle(left, camera.EvaluateRotation(0f)) < 0.1f);
            Assert.True(Quaternion.Angle(right, camera.EvaluateRotation(1f)) < 0.1f);
            // A non-camera spline, here the cubic Bezier, is expected to report the identity
            // rotation.
            Assert.Equal(Quaternion.identity, kinds[2].EvaluateRotation(0.5f));
        }

        [Fact]
        public void TheClosestPointIsTheNearestEndOrTheFootOfThePerpendicular()
        {
            LinearSpline line = Line("Line", Vector3.zero, new Vector3(4f, 0f, 0f));
            // The point (9,2,0) lies past the end, so the result is clamped to (4,0,0). Likewise
            // (-3,0,1) lies before the start and gives (0,0,0).
            InputScene.Near(new Vector3(4f, 0f, 0f), line.GetClosestPoint(new Vector3(9f, 2f, 0f)));
            InputScene.Near(Vector3.zero, line.GetClosestPoint(new Vector3(-3f, 0f, 1f)));
            // The point (1,3,-2) projects onto x=1, so the foot of the perpendicular is (1,0,0) at
            // time 0.25.
            InputScene.Near(new Vector3(1f, 0f, 0f), line.GetClosestPoint(new Vector3(1f, 3f, -2f)));
            Assert.Equal(0.25f, line.GetClosestT(new Vector3(1f, 3f, -2f)), 3);

            var arch = new GameObject().AddComponent<CubicBezierSpline>(); // (0,0,0) up over y = 1.5 to (0,0,4)
            Vector3 query = new Vector3(0f, 5f, 1.5f);
            // On a curve the closest point has no exact formula to check against. The test accepts
            // it if the line to the query is nearly square to the forward direction, and if the
            // point is nearer than the points 0.05 on either side in time.
            float t = arch.GetClosestT(query);
            Vector3 closest = arch.GetClosestPoint(query);
            Assert.True(Vector3.Dot((query - closest).normalized, arch.EvaluateForward(t)) < 0.05f); // the way to the query is square to the curve
            Assert.True((query - closest).magnitude < (query - arch.EvaluatePoint(t + 0.05f)).magnitude);
            Assert.True((query - closest).magnitude < (query - arch.EvaluatePoint(t - 0.05f)).magnitude);
        }

        [Fact]
        public void FollowersMoveAlongTheirSplinesByTimeOrDistanceAndTurnAsTheirRotationModeSays()
        {
            var reached = new List<SplineFollower>();
            SplineFollower.FollowerDelegate onReach = f => reached.Add(f);
            // FollowerReachedDestination is static, so the handler is removed in finally.
            // Otherwise followers in later tests would still add to this list.
            SplineFollower.FollowerReachedDestination += onReach;
            try
            {
                LinearSpline line = Line("Line", Vector3.zero, new Vector3(4f, 0f, 0f));
                // Runner does not use constant speed, so its speed of 2 is measured in spline
                // lengths a second. A rotationTime of 0.01 lets it turn to face +x almost at once.
                var runner = (SplineFollower)Boot.Add(new GameObject("Runner"), typeof(SplineFollower),
                    ("spline", line), ("speed", 2f), ("rotationMode", SplineFollower.RotationModes.Forward), ("rotationTime", 0.01f), ("startEnabled", true));
                var arch = new GameObject("Arch").AddComponent<CubicBezierSpline>();
                LinearSpline sights = Line("Sights", new Vector3(5f, 0f, 0f), new Vector3(5f, 0f, 4f));
                // Walker moves at constant speed, 1 unit a second of arc length over the arch. In
                // LookAt mode it faces the point on Sights at its own spline time. It is not
                // started enabled, so StartMoving is called.
                var walker = (SplineFollower)Boot.Add(new GameObject("Walker"), typeof(SplineFollower),
                    ("spline", arch), ("lookAtSpline", sights), ("constantSpeed", true), ("speed", 1f), ("rotationMode", SplineFollower.RotationModes.LookAt));
                walker.StartMoving();

                Engine.RunFrames(6); // six frames of 1/30 s
                Assert.Equal(0.4f, runner.SplineTime, 3); // by time: 2 spline lengths a second
                // Six frames are 0.2 s, which gives a time of 0.4, and 0.4 of the four-unit line
                // is x=1.6.
                InputScene.Near(new Vector3(1.6f, 0f, 0f), runner.transform.position);
                Assert.True(Vector3.Angle(Vector3.right, runner.transform.forward) < 1f);
                // 0.2 s at 1 unit a second gives about 0.2 units along the arch.
                Assert.InRange(arch.DistanceBetweenTimes(0f, walker.SplineTime), 0.19f, 0.21f); // by distance: 1 unit a second
                Vector3 look = sights.EvaluatePoint(walker.SplineTime) - walker.transform.position;
                Assert.True(Vector3.Angle(look, walker.transform.forward) < 1f);

                // Runner needs 0.3 s more, nine frames, to go from 0.4 to 1. The arch is at least
                // 4 units long, so walker is still running and runner is the only follower
                // reported.
                Assert.True(Engine.RunUntil(() => reached.Count > 0, 30));
                Assert.Equal(new[] { runner }, reached);
                Assert.False(runner.IsRunning);
                Assert.True(walker.IsRunning);
                InputScene.Near(new Vector3(4f, 0f, 0f), runner.transform.position);
            }
            finally
            {
                SplineFollower.FollowerReachedDestination -= onReach;
            }
        }

        [Fact]
        public void FollowersStopAtTheEndTheyRunTowardAndGoRoundLoops()
        {
            var reached = new List<SplineFollower>();
            SplineFollower.FollowerDelegate onReach = f => reached.Add(f);
            SplineFollower.FollowerReachedDestination += onReach;
            try
            {
                LinearSpline line = Line("Line", Vector3.zero, new Vector3(4f, 0f, 0f));
                // Back runs at speed -1 from time 0.5, so it heads for the start. Half a length at
                // one length a second takes 15 frames. Back is not started enabled, so it only
                // moves once StartMoving is called.
                var back = (SplineFollower)Boot.Add(new GameObject("Back"), typeof(SplineFollower), ("spline", line), ("speed", -1f));
                back.SplineTime = 0.5f;
                var round = (SplineFollower)Boot.Add(new GameObject("Round"), typeof(SplineFollower),
                    ("spline", new GameObject("Loop").AddComponent<ClosedCatmullRomSpline>()), ("speed", 1f), ("startEnabled", true));
                // Braking moves toward speed 1 with acceleration 4 on the same line, and it is
                // expected to arrive after Back.
                var braking = (SplineFollower)Boot.Add(new GameObject("Braking"), typeof(SplineFollower),
                    ("spline", line), ("speed", 1f), ("useAcceleration", true), ("acceleration", 4f), ("startEnabled", true));
                back.StartMoving();

                // reached lists the followers in arrival order. A negative speed stops at time 0,
                // and a positive one stops at time 1.
                Assert.True(Engine.RunUntil(() => reached.Count == 2, 90));
                Assert.Equal(new[] { back, braking }, reached);
                Assert.Equal(0f, back.SplineTime);
                InputScene.Near(Vector3.zero, back.transform.position);
                Assert.Equal(1f, braking.SplineTime);
                Assert.True(round.IsRunning); // a loop has no end: its time wraps round
                Assert.InRange(round.SplineTime, 0f, 1f);
                // Thirty more frames add no report: the stopped followers stay stopped and the
                // loop still never arrives.
                Engine.RunFrames(30);
                Assert.Equal(2, reached.Count);
            }
            finally
            {
                SplineFollower.FollowerReachedDestination -= onReach;
            }
        }

        [Fact]
        public void TransformJumperJumpsOverAnArcAndLandsOnItsDestination()
        {
            var jumper = new GameObject("Frog").AddComponent<TransformJumper>();
            var landings = new List<(Vector3, Vector3)>();
            // OnFinishedJump hands over the start and end of each jump, so the list counts the
            // landings.
            jumper.OnFinishedJump += (start, end) => landings.Add((start, end));
            Quaternion turned = Quaternion.Euler(0f, 90f, 0f);

            // The destination is (4,0,0), the height 1 and the time 0.5 s, which is 15 frames.
            // With false, the landing takes the turned rotation, as checked after it.
            jumper.Jump(new Vector3(4f, 0f, 0f), false, turned, 1f, 0.5f);
            Engine.RunFrames(8); // past the middle of the 15 frames of the jump
            Assert.InRange(jumper.transform.position.y, 0.9f, 1.01f); // an arc as high as the jump height
            Assert.Empty(landings);
            // Sixteen frames in all pass the 15 of the jump. It lands exactly on (4,0,0) and
            // reports its start, the origin, once.
            Engine.RunFrames(8);
            Assert.Equal((Vector3.zero, new Vector3(4f, 0f, 0f)), landings.Single());
            Assert.Equal(new Vector3(4f, 0f, 0f), jumper.transform.position);
            Assert.True(Quaternion.Angle(turned, jumper.transform.rotation) < 0.1f);

            // With true, the rotation stays turned even though identity is passed.
            jumper.JumpWithSpeed(Vector3.zero, true, Quaternion.identity, 1f, 2f); // twice the speed: half a second
            Engine.RunFrames(15);
            Assert.Equal(2, landings.Count);
            Assert.True(Quaternion.Angle(turned, jumper.transform.rotation) < 0.1f); // the rotation was left alone
        }

        [Fact]
        public void AJumpStopsTheOtherMoversAndTheGroundMoverHoldsItsLanding()
        {
            // There are two grounds. One has its top at 0 around the origin. The other has its top
            // at 1 and covers x from 15 to 25, which is where the jump lands.
            Ground(Vector3.zero, 0f);
            Ground(new Vector3(20f, 0f, 0f), 1f);
            // One object carries all four movers, so the test can see the jump stop the others.
            var runner = new GameObject("Runner", typeof(NavMeshAgent), typeof(GroundMover), typeof(SplineFollower), typeof(TransformJumper));
            var follower = runner.GetComponent<SplineFollower>();
            follower.Spline = Line("Line", Vector3.zero, new Vector3(4f, 0f, 0f));
            follower.StartMoving();
            var agent = runner.GetComponent<NavMeshAgent>();
            agent.destination = new Vector3(0f, 0f, 8f);
            var ground = runner.GetComponent<GroundMover>();
            // One frame lets the components start before the jump is given.
            Engine.Frame();

            // A height of 2 and a time of 0.5 make a 15-frame jump. Starting it stops the agent,
            // the follower and the ground mover at once, before any frame runs.
            runner.GetComponent<TransformJumper>().Jump(new Vector3(20f, 1f, 0f), true, Quaternion.identity, 2f, 0.5f);
            Assert.True(agent.isStopped);
            Assert.False(follower.IsRunning);
            Assert.False(ground.IsActive);
            // After 16 frames the jump is over and the ground mover is active again.
            Engine.RunFrames(16);
            Assert.True(ground.IsActive);
            // Ten more frames check that the ground mover holds the landing at y=1, the top of the
            // second box, rather than letting it drop.
            Engine.RunFrames(10);
            InputScene.Near(new Vector3(20f, 1f, 0f), runner.transform.position);
            Assert.True(ground.IsOnGround);
        }

        [Fact]
        public void GroundMoverKeepsItsObjectOnTheGround()
        {
            // Flat ground with its top at 0 covers x from -5 to 5, and a step with its top at 0.3
            // covers x from 5 to 15.
            Ground(Vector3.zero, 0f);
            Ground(new Vector3(10f, 0f, 0f), 0.3f);
            var ball = new GameObject("Ball").AddComponent<GroundMover>();
            ball.transform.position = new Vector3(0f, 2f, 0f);
            // Starting two units up, the ball is still falling after 10 frames. It must land
            // within 30 more frames and rest at exactly y=0.
            Engine.RunFrames(10);
            Assert.False(ball.IsOnGround); // falling
            Assert.True(Engine.RunUntil(() => ball.IsOnGround, 30));
            Assert.Equal(0f, ball.transform.position.y);

            ball.transform.position = new Vector3(7f, 0f, 0f); // onto the step
            // A single frame lifts the ball to the top of the step, 0.3, within four decimals.
            Engine.Frame();
            Assert.Equal(0.3f, ball.transform.position.y, 4);

            // A bouncyness of 0.8 makes the drop from y=2 rebound above 0.5 five frames after
            // touching down. The ball must still come to rest within 150 frames.
            ball.Bouncyness = 0.8f;
            ball.transform.position = new Vector3(0f, 2f, 0f);
            Assert.True(Engine.RunUntil(() => ball.transform.position.y == 0f, 30));
            Engine.RunFrames(5);
            Assert.True(ball.transform.position.y > 0.5f); // bounced back up
            Assert.True(Engine.RunUntil(() => ball.IsOnGround, 150));

            // While the mover is inactive, Warp puts the ball exactly where asked, and it does not
            // fall over five frames. Once active, Warp drops it straight to the ground below, y=0
            // at x=-3, and sets IsOnGround without a frame.
            ball.IsActive = false;
            ball.Warp(new Vector3(-3f, 5f, 0f));
            Engine.RunFrames(5);
            Assert.Equal(new Vector3(-3f, 5f, 0f), ball.transform.position);
            ball.IsActive = true;
            ball.Warp(new Vector3(-3f, 5f, 0f));
            Assert.Equal(new Vector3(-3f, 0f, 0f), ball.transform.position);
            Assert.True(ball.IsOnGround);

            // New objects sit on layer 0, so a mask of only layer 8 finds no ground under the ball
            // and IsOnGround turns false.
            ball.GroundLayers = 1 << 8; // no ground on that layer
            Engine.RunFrames(5);
            Assert.False(ball.IsOnGround);
        }

        [Fact]
        public void MovementAnimatorWalksAndRunsWithTheSpeedOnTheGround()
        {
            // A ground 100 units wide leaves room for the walk to z=40.
            Ground(Vector3.zero, 0f, 100f);
            var walker = new GameObject("Walker", typeof(GroundMover), typeof(NavMeshAgent), typeof(MovementAnimator));
            // The Animator sits on a child object, so MovementAnimator is expected to find it
            // below its own object.
            var body = new GameObject("Body", typeof(Animator));
            body.transform.SetParent(walker.transform);
            Animator animator = body.GetComponent<Animator>();
            // The controller declares the two parameters that GetBool reads.
            animator.runtimeAnimatorController = new RuntimeAnimatorController(
                new AnimatorControllerParameter { name = "IsWalking" }, new AnimatorControllerParameter { name = "IsRunning" });
            var agent = walker.GetComponent<NavMeshAgent>();
            // One frame lets the agent and the animator start before the speed and destination are
            // set.
            Engine.Frame();

            agent.speed = 1f;
            agent.destination = new Vector3(0f, 0f, 40f);
            // At speed 1 the walker is walking, and not running, after three frames.
            Engine.RunFrames(3);
            Assert.True(animator.GetBool("IsWalking"));
            Assert.False(animator.GetBool("IsRunning"));

            agent.speed = 4f;
            // At speed 4 it is still walking after 10 frames, and it is running, no longer
            // walking, 25 frames after the change.
            Engine.RunFrames(10);
            Assert.True(animator.GetBool("IsWalking")); // a run must last the safe time first
            Engine.RunFrames(15);
            Assert.True(animator.GetBool("IsRunning"));
            Assert.False(animator.GetBool("IsWalking"));

            agent.isStopped = true;
            // Stopping the agent clears both flags within two frames.
            Engine.RunFrames(2);
            Assert.False(animator.GetBool("IsRunning"));
            Assert.False(animator.GetBool("IsWalking"));
        }
    }
}
