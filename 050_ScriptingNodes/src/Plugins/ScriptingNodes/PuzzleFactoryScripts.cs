/*
 * Graph nodes that let scripts drive a PuzzleFactory and a PuzzleLogic. There are getters and
 * setters for AreMeshesCreated, ColliderSize and IsPuzzleFinished, plus call nodes for
 * PuzzleBinariesReference, PuzzleCompleteCheck, both PuzzleImageApply overloads and
 * PuzzleSetupPieces. Every node takes its target from an input port and skips the work when that
 * target is null. It calls SetAsDone on all paths, so a missing target never stalls execution.
 * Getters and the completion check write a default (false or Vector3.zero) on the null path, so
 * the output always belongs to the current run.
 */
using CalmScript;
using UnityEngine;
using Puzzle;

namespace Puzzle.ScriptingNodes
{
    internal sealed partial class PuzzleFactoryGetAreMeshesCreated : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            if (s != null)
            {
                this.result.Value = s.AreMeshesCreated;
            }
            else
            {
                // false here cannot be told apart from a factory whose meshes are not created yet;
                // test the factory input itself if the difference matters.
                this.result.Value = false;
            }
            SetAsDone();
        }
        public PuzzleFactoryGetAreMeshesCreated()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            result = new OutputPort<bool>();
        }
    }
    internal sealed partial class PuzzleFactoryGetColliderSize : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            if (s != null)
            {
                this.result.Value = s.ColliderSize;
            }
            else
            {
                // A null factory gives a zero size, the same value a real zero-size collider would
                // produce.
                this.result.Value = Vector3.zero;
            }
            SetAsDone();
        }
        public PuzzleFactoryGetColliderSize()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            result = new OutputPort<Vector3>();
        }
    }
    internal sealed partial class PuzzleLogicGetIsPuzzleFinished : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleLogic s = this.puzzleLogic.GetValue();
            if (s != null)
            {
                this.result.Value = s.IsPuzzleFinished;
            }
            else
            {
                // A null PuzzleLogic reports the puzzle as not finished.
                this.result.Value = false;
            }
            SetAsDone();
        }
        public PuzzleLogicGetIsPuzzleFinished()
        {
            puzzleLogic = new InputPort<PuzzleLogic>();
            result = new OutputPort<bool>();
        }
    }
    internal sealed partial class PuzzleFactoryCallPuzzleBinariesReference : ScriptAction
    {
        /// <summary>
        /// Both inputs are read before the null check, so the binaries object is pulled even with
        /// no factory connected; a null GameObject is forwarded unchanged.
        /// </summary>
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            GameObject g = this.binariesObject.GetValue();
            if (s != null)
            {
                s.PuzzleBinariesReference(g);
            }
            SetAsDone();
        }
        public PuzzleFactoryCallPuzzleBinariesReference()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            binariesObject = new InputPort<GameObject>();
        }
    }
    internal sealed partial class PuzzleLogicCallPuzzleCompleteCheck : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleLogic s = this.puzzleLogic.GetValue();
            if (s != null)
            {
                // Calls the check method on each execution rather than reading the
                // IsPuzzleFinished property, then publishes its return value.
                bool val = s.PuzzleCompleteCheck();
                this.result.Value = val;
            }
            else
            {
                // With no logic connected, the check is reported as failed.
                this.result.Value = false;
            }
            SetAsDone();
        }
        public PuzzleLogicCallPuzzleCompleteCheck()
        {
            puzzleLogic = new InputPort<PuzzleLogic>();
            result = new OutputPort<bool>();
        }
    }
    internal sealed partial class PuzzleFactoryCallPuzzleImageApply : ScriptAction
    {
        /// <summary>
        /// Targets the three-argument PuzzleImageApply overload; the image object, id and random
        /// flag are all read before the factory is checked and are passed on as they are.
        /// </summary>
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            GameObject g = this.imageObject.GetValue();
            int i = this.imageId.GetValue();
            bool b = this.isRandomImage.GetValue();
            if (s != null)
            {
                s.PuzzleImageApply(g, i, b);
            }
            SetAsDone();
        }
        public PuzzleFactoryCallPuzzleImageApply()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            imageObject = new InputPort<GameObject>();
            imageId = new InputPort<int>();
            isRandomImage = new InputPort<bool>();
        }
    }
    internal sealed partial class PuzzleFactoryCallPuzzleImageApply0 : ScriptAction
    {
        /// <summary>
        /// The 0 suffix marks the Material overload of PuzzleImageApply. It lives in a separate
        /// node because each node class builds one fixed set of ports in its constructor.
        /// </summary>
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            Material m = this.imageMaterial.GetValue();
            if (s != null)
            {
                s.PuzzleImageApply(m);
            }
            SetAsDone();
        }
        public PuzzleFactoryCallPuzzleImageApply0()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            imageMaterial = new InputPort<Material>();
        }
    }
    internal sealed partial class PuzzleFactoryCallPuzzleSetupPieces : ScriptAction
    {
        /// <summary>
        /// Passes the piece array, cluster object and index to PuzzleSetupPieces unchanged; nothing
        /// here checks for a null or empty array or for the index's range.
        /// </summary>
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            GameObject[] g = this.piecesIn.GetValue();
            GameObject c = this.clusterIn.GetValue();
            int i = this.index.GetValue();
            if (s != null)
            {
                s.PuzzleSetupPieces(g, c, i);
            }
            SetAsDone();
        }
        public PuzzleFactoryCallPuzzleSetupPieces()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            piecesIn = new InputPort<GameObject[]>();
            clusterIn = new InputPort<GameObject>();
            index = new InputPort<int>();
        }
    }
    internal sealed partial class PuzzleFactorySetAreMeshesCreated : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            if (s != null)
            {
                // Assigned only when a factory is present; otherwise the flag input is never read.
                s.AreMeshesCreated = areMeshesCreated.GetValue();
            }
            SetAsDone();
        }
        public PuzzleFactorySetAreMeshesCreated()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            areMeshesCreated = new InputPort<bool>();
        }

    }
    internal sealed partial class PuzzleFactorySetColliderSize : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleFactory s = this.puzzleFactory.GetValue();
            if (s != null)
            {
                // Same pattern for ColliderSize: with a null factory the size port stays unread.
                s.ColliderSize = colliderSize.GetValue();
            }
            SetAsDone();
        }
        public PuzzleFactorySetColliderSize()
        {
            puzzleFactory = new InputPort<PuzzleFactory>();
            colliderSize = new InputPort<Vector3>();
        }

    }
    internal sealed partial class PuzzleLogicSetIsPuzzleFinished : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleLogic s = this.puzzleLogic.GetValue();
            if (s != null)
            {
                // Writes the flag directly without running PuzzleCompleteCheck, so the two can
                // disagree if the check would report otherwise.
                s.IsPuzzleFinished = isPuzzleFinished.GetValue();
            }
            SetAsDone();
        }
        public PuzzleLogicSetIsPuzzleFinished()
        {
            puzzleLogic = new InputPort<PuzzleLogic>();
            isPuzzleFinished = new InputPort<bool>();
        }

    }
}
