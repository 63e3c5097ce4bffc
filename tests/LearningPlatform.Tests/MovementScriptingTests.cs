/*
 * Tests the movement scripting nodes end to end. Each test builds a ScriptDefinition graph of
 * nodes joined by Flow links for control and Data links for values, hosts its text with
 * CalmScene.Host, and activates screen_A so the graph starts from its ScreenActivatedEvent node.
 * Record nodes and RecordPosition steps push labelled values into the static LabelRecordAction
 * store. The assertions then check both the order of Labels and each recorded value. The
 * constructor resets the scene and that store, then lays the shared fixture: one screen, a ground
 * whose top is at height zero, and the four-unit Path spline along x.
 */
using System.Collections.Generic;
using Movement.Components;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// This class shares the "Engine" collection with MovementTests, so xUnit runs the two classes
    /// one after another rather than in parallel. Both rely on static state such as
    /// LabelRecordAction.Records and the helpers of MovementTests.
    /// </summary>
    [Collection("Engine")]
    public class MovementScriptingTests
    {
        /// <summary>
        /// This is the prefix of the movement node type names. The screen event node is named in
        /// full because it lives under Screens, not under Movement.
        /// </summary>
        const string Nodes = "Movement.ScriptingNodes.";

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test. Records
        /// is static and would otherwise carry labels from an earlier test into the Labels order
        /// asserted below. The ground is 20 units wide, so it spans x from -10 to 10 beneath the
        /// whole Path from (0,0,0) to (4,0,0).
        /// </summary>
        public MovementScriptingTests()
        {
            CalmScene.Reset();
            LabelRecordAction.Records.Clear();
            CalmScene.AddScreen("screen_A");
            MovementTests.Ground(Vector3.zero, 0f, 20f);
            MovementTests.Line("Path", Vector3.zero, new Vector3(4f, 0f, 0f));
        }

        /// <summary>
        /// Names and values alternate, as in Ports("actor", "Hero", "speed", 2). Anonymous objects
        /// with x, y and z are given wherever a node takes a vector.
        /// </summary>
        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        static void Near(Vector3 expected, object actual)
        {
            // The cast unboxes the recorded value, so a label that recorded something other than a
            // Vector3 fails with an InvalidCastException before any distance is compared.
            InputScene.Near(expected, (Vector3)actual);
        }

        [Fact]
        public void ActorNodesMoveTheActorAndItsFollowerReachOccurs()
        {
            var hero = new GameObject("Hero", typeof(GroundMover));
            hero.transform.position = new Vector3(-3f, 0f, 0f);
            // The chain sets bouncyness to 0.25 and reads it back, toggles the mover's active flag
            // and reads it, then sets it active again. It then warps, moves along Path, reads the
            // follower's time and makes two jumps, recording Hero's position after each move. The
            // one getMover output feeds every mover node through Data links, so all of them act on
            // Hero's GroundMover.
            var script = new ScriptDefinition()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("getMover", Nodes + "GetActorGroundMover", Ports("actor", "Hero"))
                .Node("setBounce", Nodes + "SetGroundMoverBouncyness", Ports("bouncyness", 0.25))
                .Node("getBounce", Nodes + "GetGroundMoverBouncyness")
                .Node("toggle", Nodes + "GroundMoverToggleActive")
                .Node("getActive", Nodes + "GetGroundMoverActive")
                .Node("setActive", Nodes + "SetGroundMoverActive", Ports("isActive", true))
                .Node("warp", Nodes + "ActorWarpScriptAction", Ports("actor", "Hero", "position", new { x = 1, y = 5, z = 0 }))
                .Node("move", Nodes + "ActorMoveSpline", Ports("actor", "Hero", "spline", "Path", "speed", 2))
                .Node("getFollower", Nodes + "GetActorFollower", Ports("actor", "Hero"))
                .Node("getTime", Nodes + "GetFollowerTime")
                .Node("jump", Nodes + "ActorJumpScriptAction", Ports("actor", "Hero", "destination", new { x = 0, y = 0, z = 3 }, "jumpTime", 0.3))
                .Node("transformJump", Nodes + "TransformJumpScriptAction", Ports("transform", "Hero", "destination", new { x = 2, y = 0, z = 0 }, "jumpTime", 0.3))
                .Node("bouncyness", LabelRecords.Record, Ports("label", "bouncyness")).Node("active", LabelRecords.Record, Ports("label", "active"))
                .Node("time", LabelRecords.Record, Ports("label", "time"))
                .Flow("activated", "getMover").Flow("getMover", "setBounce").Flow("setBounce", "getBounce").Flow("getBounce", "bouncyness").Flow("bouncyness", "toggle")
                .Flow("toggle", "getActive").Flow("getActive", "active").Flow("active", "setActive").Flow("setActive", "warp")
                .RecordPosition("warp", "warped", "Hero").Flow("warped", "move").RecordPosition("move", "moved", "Hero").Flow("moved", "getFollower").Flow("getFollower", "getTime")
                .Flow("getTime", "time").Flow("time", "jump").RecordPosition("jump", "jumped", "Hero").Flow("jumped", "transformJump").RecordPosition("transformJump", "transformJumped", "Hero")
                .Data("getMover", "setBounce", "groundMover", "groundMover").Data("getMover", "getBounce", "groundMover", "groundMover")
                .Data("getMover", "toggle", "groundMover", "groundMover").Data("getMover", "getActive", "groundMover", "groundMover")
                .Data("getMover", "setActive", "groundMover", "groundMover").Data("getBounce", "bouncyness", "value", "bouncyness")
                .Data("getActive", "active", "value", "isActive").Data("getFollower", "getTime", "follower", "follower").Data("getTime", "time", "value", "time")
                .Recorded("reach", "CalmScript.ActorEventScriptEvent", "argument", Ports("actor", "Hero", "eventName", "OnFollowerReach"));
            // The hosted text is the graph's ToString form. Activating screen_A fires the
            // ScreenActivatedEvent node that starts the chain.
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A", 60);

            // reach sits between warped and moved. The OnFollowerReach actor event is therefore
            // recorded before the move node passes control on, which shows that the move waits for
            // the follower to arrive.
            Assert.Equal(new[] { "bouncyness", "active", "warped", "reach", "moved", "time", "jumped", "transformJumped" }, LabelRecordAction.Labels);
            Assert.Equal(0.25f, LabelRecordAction.Value("bouncyness"));
            // This is false because the toggle flipped a mover that was active. The final IsActive
            // check shows that setActive turned it back on.
            Assert.Equal(false, LabelRecordAction.Value("active"));
            Near(new Vector3(1f, 0f, 0f), LabelRecordAction.Value("warped")); // warped onto the ground
            // Path ends at (4,0,0), so the moved position is the spline's end point.
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("moved"));
            // The reach event's argument is the spline the follower arrived on, and it is compared
            // by reference.
            Assert.Same(GameObject.Find("Path").GetComponent<SplineBehaviour>(), LabelRecordAction.Value("reach"));
            // A time of 1 is the follower's position at the end of the spline, read after the
            // move.
            Assert.Equal(1f, LabelRecordAction.Value("time"));
            // Both jumps land exactly on their destinations: the actor jump at (0,0,3) on the
            // ground, and the transform jump at (2,0,0).
            Near(new Vector3(0f, 0f, 3f), LabelRecordAction.Value("jumped"));
            Near(new Vector3(2f, 0f, 0f), LabelRecordAction.Value("transformJumped"));
            Assert.True(hero.GetComponent<GroundMover>().IsActive);
        }

        [Fact]
        public void SplineAndFollowerNodesEvaluateSplinesAndDriveFollowers()
        {
            // Cart has a SplineFollower but no spline until setSpline assigns Path to it.
            var cart = new GameObject("Cart", typeof(SplineFollower));
            // Side starts at Path's end and runs four units along z, so moveSide continues from
            // where the first run stopped.
            MovementTests.Line("Side", new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f));
            // The query nodes run first, on Path with the point (1,3,0) and the time 0.5. The
            // follower nodes then give Cart the Path spline, constant speed 4 and time 0.5, and
            // start it, blocking until it reaches the end.
            var script = new ScriptDefinition()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("closest", Nodes + "SplineClosestPoint", Ports("spline", "Path", "point", new { x = 1, y = 3, z = 0 }))
                .Node("closestTime", Nodes + "SplineClosestTime", Ports("spline", "Path", "point", new { x = 1, y = 3, z = 0 }))
                .Node("point", Nodes + "SplineEvaluatePoint", Ports("spline", "Path", "time", 0.5))
                .Node("velocity", Nodes + "SplineEvaluateVelocity", Ports("spline", "Path", "time", 0.5))
                .Node("setSpline", Nodes + "SetFollowerSpline", Ports("follower", "Cart", "spline", "Path"))
                .Node("setConstant", Nodes + "SetFollowerConstantSpeed", Ports("follower", "Cart", "constantSpeed", true))
                .Node("setSpeed", Nodes + "SetFollowerSpeed", Ports("follower", "Cart", "speed", 4))
                .Node("setTime", Nodes + "SetFollowerTime", Ports("follower", "Cart", "time", 0.5))
                .Node("start", Nodes + "FollowerStartMoving", Ports("follower", "Cart", "blockUntilReach", true))
                .Node("moveSide", Nodes + "FollowerMoveSpline", Ports("follower", "Cart", "spline", "Side", "speed", 8))
                .Node("startFree", Nodes + "FollowerStartMoving", Ports("follower", "Cart"))
                .Node("stop", Nodes + "FollowerStopMoving", Ports("follower", "Cart"))
                .Node("getRunning", Nodes + "GetFollowerRunning", Ports("follower", "Cart"))
                .Node("getSpeed", Nodes + "GetFollowerSpeed", Ports("follower", "Cart"))
                .Node("getSpline", Nodes + "GetFollowerSpline", Ports("follower", "Cart"));
            // Each label gets one record node set to record under its own name. velocityOf is
            // added after the loop so that the fluent chain of links can continue from it.
            foreach (string label in new[] { "closestPoint", "closestT", "evaluated", "speedOf", "running", "spline" })
                script.Node(label, LabelRecords.Record, Ports("label", label));
            // moveSide replaces Cart's spline with Side at speed 8. startFree restarts Cart
            // without blocking and stop halts it, so the getters then read a stopped follower that
            // keeps Side's speed and spline.
            script.Node("velocityOf", LabelRecords.Record, Ports("label", "velocityOf"))
                .Flow("activated", "closest").Flow("closest", "closestPoint").Flow("closestPoint", "closestTime").Flow("closestTime", "closestT")
                .Flow("closestT", "point").Flow("point", "evaluated").Flow("evaluated", "velocity").Flow("velocity", "velocityOf")
                .Flow("velocityOf", "setSpline").Flow("setSpline", "setConstant").Flow("setConstant", "setSpeed").Flow("setSpeed", "setTime").Flow("setTime", "start")
                .RecordPosition("start", "reached", "Cart").Flow("reached", "moveSide").RecordPosition("moveSide", "side", "Cart").Flow("side", "startFree").Flow("startFree", "stop")
                .Flow("stop", "getRunning").Flow("getRunning", "running").Flow("running", "getSpeed").Flow("getSpeed", "speedOf").Flow("speedOf", "getSpline").Flow("getSpline", "spline")
                .Data("closest", "closestPoint", "value", "result").Data("closestTime", "closestT", "value", "time").Data("point", "evaluated", "value", "point")
                .Data("velocity", "velocityOf", "value", "velocity").Data("getRunning", "running", "value", "isRunning").Data("getSpeed", "speedOf", "value", "speed")
                .Data("getSpline", "spline", "value", "spline");
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A", 40);

            // The point (1,3,0) projects straight down onto the x axis at x=1. That is a quarter
            // of the four-unit line, hence a closestT of 0.25 to three decimals.
            Near(new Vector3(1f, 0f, 0f), LabelRecordAction.Value("closestPoint"));
            Assert.Equal(0.25f, (float)LabelRecordAction.Value("closestT"), 3);
            // Time 0.5 on a line from 0 to 4 gives x=2. The velocity is end minus start, (4,0,0),
            // which is the same at every time.
            Near(new Vector3(2f, 0f, 0f), LabelRecordAction.Value("evaluated"));
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("velocityOf"));
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("reached")); // 2 units at 4 a second
            // Side is followed to its end, (4,0,4), before the flow records side.
            Near(new Vector3(4f, 0f, 4f), LabelRecordAction.Value("side"));
            // running is false because stop ran after startFree. The speed read back is 8 rather
            // than 4 because moveSide set it.
            Assert.Equal(false, LabelRecordAction.Value("running"));
            Assert.Equal(8f, LabelRecordAction.Value("speedOf"));
            // The spline is compared by reference with Side, since moveSide replaced Path.
            Assert.Same(GameObject.Find("Side").GetComponent<SplineBehaviour>(), LabelRecordAction.Value("spline"));
        }
    }
}
