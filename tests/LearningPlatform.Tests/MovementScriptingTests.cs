using Movement.Components;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class MovementScriptingTests
    {
        const string Nodes = "Movement.ScriptingNodes.";

        public MovementScriptingTests()
        {
            CalmScene.Reset();
            LabelRecordAction.Records.Clear();
            CalmScene.AddScreen("screen_A");
            MovementTests.Ground(Vector3.zero, 0f, 20f);
            MovementTests.Line("Path", Vector3.zero, new Vector3(4f, 0f, 0f));
        }

        static void Near(Vector3 expected, object actual)
        {
            InputScene.Near(expected, (Vector3)actual);
        }

        [Fact]
        public void ActorNodesMoveTheActorAndItsFollowerReachOccurs()
        {
            var hero = new GameObject("Hero", typeof(GroundMover));
            hero.transform.position = new Vector3(-3f, 0f, 0f);
            var script = new ScriptBuilder()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("getMover", Nodes + "GetActorGroundMover", @"{ ""actor"": ""Hero"" }")
                .Node("setBounce", Nodes + "SetGroundMoverBouncyness", @"{ ""bouncyness"": 0.25 }")
                .Node("getBounce", Nodes + "GetGroundMoverBouncyness")
                .Node("toggle", Nodes + "GroundMoverToggleActive")
                .Node("getActive", Nodes + "GetGroundMoverActive")
                .Node("setActive", Nodes + "SetGroundMoverActive", @"{ ""isActive"": true }")
                .Node("warp", Nodes + "ActorWarpScriptAction", @"{ ""actor"": ""Hero"", ""position"": { ""x"": 1, ""y"": 5, ""z"": 0 } }")
                .Node("move", Nodes + "ActorMoveSpline", @"{ ""actor"": ""Hero"", ""spline"": ""Path"", ""speed"": 2 }")
                .Node("getFollower", Nodes + "GetActorFollower", @"{ ""actor"": ""Hero"" }")
                .Node("getTime", Nodes + "GetFollowerTime")
                .Node("jump", Nodes + "ActorJumpScriptAction", @"{ ""actor"": ""Hero"", ""destination"": { ""x"": 0, ""y"": 0, ""z"": 3 }, ""jumpTime"": 0.3 }")
                .Node("transformJump", Nodes + "TransformJumpScriptAction", @"{ ""transform"": ""Hero"", ""destination"": { ""x"": 2, ""y"": 0, ""z"": 0 }, ""jumpTime"": 0.3 }")
                .Node("bouncyness", ScriptBuilder.Record, @"{ ""label"": ""bouncyness"" }").Node("active", ScriptBuilder.Record, @"{ ""label"": ""active"" }")
                .Node("time", ScriptBuilder.Record, @"{ ""label"": ""time"" }")
                .Flow("activated", "getMover").Flow("getMover", "setBounce").Flow("setBounce", "getBounce").Flow("getBounce", "bouncyness").Flow("bouncyness", "toggle")
                .Flow("toggle", "getActive").Flow("getActive", "active").Flow("active", "setActive").Flow("setActive", "warp")
                .Then("warp", "warped", "Hero").Flow("warped", "move").Then("move", "moved", "Hero").Flow("moved", "getFollower").Flow("getFollower", "getTime")
                .Flow("getTime", "time").Flow("time", "jump").Then("jump", "jumped", "Hero").Flow("jumped", "transformJump").Then("transformJump", "transformJumped", "Hero")
                .Data("getMover", "groundMover", "setBounce", "groundMover").Data("getMover", "groundMover", "getBounce", "groundMover")
                .Data("getMover", "groundMover", "toggle", "groundMover").Data("getMover", "groundMover", "getActive", "groundMover")
                .Data("getMover", "groundMover", "setActive", "groundMover").Data("getBounce", "bouncyness", "bouncyness", "value")
                .Data("getActive", "isActive", "active", "value").Data("getFollower", "follower", "getTime", "follower").Data("getTime", "time", "time", "value")
                .Recorded("reach", "CalmScript.ActorEventScriptEvent", "argument", @"{ ""actor"": ""Hero"", ""eventName"": ""OnFollowerReach"" }");
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A", 60);

            Assert.Equal(new[] { "bouncyness", "active", "warped", "reach", "moved", "time", "jumped", "transformJumped" }, LabelRecordAction.Labels);
            Assert.Equal(0.25f, LabelRecordAction.Value("bouncyness"));
            Assert.Equal(false, LabelRecordAction.Value("active"));
            Near(new Vector3(1f, 0f, 0f), LabelRecordAction.Value("warped")); // warped onto the ground
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("moved"));
            Assert.Same(GameObject.Find("Path").GetComponent<SplineBehaviour>(), LabelRecordAction.Value("reach"));
            Assert.Equal(1f, LabelRecordAction.Value("time"));
            Near(new Vector3(0f, 0f, 3f), LabelRecordAction.Value("jumped"));
            Near(new Vector3(2f, 0f, 0f), LabelRecordAction.Value("transformJumped"));
            Assert.True(hero.GetComponent<GroundMover>().IsActive);
        }

        [Fact]
        public void SplineAndFollowerNodesEvaluateSplinesAndDriveFollowers()
        {
            var cart = new GameObject("Cart", typeof(SplineFollower));
            MovementTests.Line("Side", new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f));
            var script = new ScriptBuilder()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("closest", Nodes + "SplineClosestPoint", @"{ ""spline"": ""Path"", ""point"": { ""x"": 1, ""y"": 3, ""z"": 0 } }")
                .Node("closestTime", Nodes + "SplineClosestTime", @"{ ""spline"": ""Path"", ""point"": { ""x"": 1, ""y"": 3, ""z"": 0 } }")
                .Node("point", Nodes + "SplineEvaluatePoint", @"{ ""spline"": ""Path"", ""time"": 0.5 }")
                .Node("velocity", Nodes + "SplineEvaluateVelocity", @"{ ""spline"": ""Path"", ""time"": 0.5 }")
                .Node("setSpline", Nodes + "SetFollowerSpline", @"{ ""follower"": ""Cart"", ""spline"": ""Path"" }")
                .Node("setConstant", Nodes + "SetFollowerConstantSpeed", @"{ ""follower"": ""Cart"", ""constantSpeed"": true }")
                .Node("setSpeed", Nodes + "SetFollowerSpeed", @"{ ""follower"": ""Cart"", ""speed"": 4 }")
                .Node("setTime", Nodes + "SetFollowerTime", @"{ ""follower"": ""Cart"", ""time"": 0.5 }")
                .Node("start", Nodes + "FollowerStartMoving", @"{ ""follower"": ""Cart"", ""blockUntilReach"": true }")
                .Node("moveSide", Nodes + "FollowerMoveSpline", @"{ ""follower"": ""Cart"", ""spline"": ""Side"", ""speed"": 8 }")
                .Node("startFree", Nodes + "FollowerStartMoving", @"{ ""follower"": ""Cart"" }")
                .Node("stop", Nodes + "FollowerStopMoving", @"{ ""follower"": ""Cart"" }")
                .Node("getRunning", Nodes + "GetFollowerRunning", @"{ ""follower"": ""Cart"" }")
                .Node("getSpeed", Nodes + "GetFollowerSpeed", @"{ ""follower"": ""Cart"" }")
                .Node("getSpline", Nodes + "GetFollowerSpline", @"{ ""follower"": ""Cart"" }");
            foreach (string label in new[] { "closestPoint", "closestT", "evaluated", "speedOf", "running", "spline" })
                script.Node(label, ScriptBuilder.Record, @"{ ""label"": """ + label + @""" }");
            script.Node("velocityOf", ScriptBuilder.Record, @"{ ""label"": ""velocityOf"" }")
                .Flow("activated", "closest").Flow("closest", "closestPoint").Flow("closestPoint", "closestTime").Flow("closestTime", "closestT")
                .Flow("closestT", "point").Flow("point", "evaluated").Flow("evaluated", "velocity").Flow("velocity", "velocityOf")
                .Flow("velocityOf", "setSpline").Flow("setSpline", "setConstant").Flow("setConstant", "setSpeed").Flow("setSpeed", "setTime").Flow("setTime", "start")
                .Then("start", "reached", "Cart").Flow("reached", "moveSide").Then("moveSide", "side", "Cart").Flow("side", "startFree").Flow("startFree", "stop")
                .Flow("stop", "getRunning").Flow("getRunning", "running").Flow("running", "getSpeed").Flow("getSpeed", "speedOf").Flow("speedOf", "getSpline").Flow("getSpline", "spline")
                .Data("closest", "result", "closestPoint", "value").Data("closestTime", "time", "closestT", "value").Data("point", "point", "evaluated", "value")
                .Data("velocity", "velocity", "velocityOf", "value").Data("getRunning", "isRunning", "running", "value").Data("getSpeed", "speed", "speedOf", "value")
                .Data("getSpline", "spline", "spline", "value");
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A", 40);

            Near(new Vector3(1f, 0f, 0f), LabelRecordAction.Value("closestPoint"));
            Assert.Equal(0.25f, (float)LabelRecordAction.Value("closestT"), 3);
            Near(new Vector3(2f, 0f, 0f), LabelRecordAction.Value("evaluated"));
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("velocityOf"));
            Near(new Vector3(4f, 0f, 0f), LabelRecordAction.Value("reached")); // 2 units at 4 a second
            Near(new Vector3(4f, 0f, 4f), LabelRecordAction.Value("side"));
            Assert.Equal(false, LabelRecordAction.Value("running"));
            Assert.Equal(8f, LabelRecordAction.Value("speedOf"));
            Assert.Same(GameObject.Find("Side").GetComponent<SplineBehaviour>(), LabelRecordAction.Value("spline"));
        }
    }
}
