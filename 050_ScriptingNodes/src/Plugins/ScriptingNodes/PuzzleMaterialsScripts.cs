/*
 * Getter and setter nodes for the BorderTextures and Materials arrays of a PuzzleMaterials input.
 * Each node reads its target port and touches the array only for a non-null target. It calls
 * SetAsDone on both branches, so execution continues either way.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    internal sealed partial class PuzzleMaterialsGetBorderTextures : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleMaterials s = this.puzzleMaterials.GetValue();
            if (s != null)
            {
                this.result.Value = s.BorderTextures;
            }
            else
            {
                // Null, not an empty array, is published when no PuzzleMaterials is connected, so
                // consumers must handle null.
                this.result.Value = null;
            }
            SetAsDone();
        }
        public PuzzleMaterialsGetBorderTextures()
        {
            puzzleMaterials = new InputPort<PuzzleMaterials>();
            result = new OutputPort<Texture2D[]>();
        }
    }
    internal sealed partial class PuzzleMaterialsGetMaterials : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleMaterials s = this.puzzleMaterials.GetValue();
            if (s != null)
            {
                this.result.Value = s.Materials;
            }
            else
            {
                // As with the border textures, a missing target yields null and replaces any array
                // from an earlier run.
                this.result.Value = null;
            }
            SetAsDone();
        }
        public PuzzleMaterialsGetMaterials()
        {
            puzzleMaterials = new InputPort<PuzzleMaterials>();
            result = new OutputPort<Material[]>();
        }
    }
    internal sealed partial class PuzzleMaterialsSetBorderTextures : ScriptAction
    {
        protected override void OnExecuted()
        {
            PuzzleMaterials s = this.puzzleMaterials.GetValue();
            if (s != null)
            {
                // The incoming array is assigned as given, including null.
                s.BorderTextures = borderTextures.GetValue();
            }
            SetAsDone();
        }
        public PuzzleMaterialsSetBorderTextures()
        {
            puzzleMaterials = new InputPort<PuzzleMaterials>();
            borderTextures = new InputPort<Texture2D[]>();
        }
    }
    internal sealed partial class PuzzleMaterialsSetMaterials : ScriptAction
    {
        protected override void OnExecuted()
        {
            // The target comes from the port named binaryContainer, not puzzleMaterials as in the
            // other three nodes, so wiring for this node must use that port name.
            PuzzleMaterials s = binaryContainer.GetValue();
            if (s != null)
            {
                // The materials port is read only after the target is known to be non-null.
                s.Materials = materials.GetValue();
            }
            SetAsDone();
        }
        public PuzzleMaterialsSetMaterials()
        {
            binaryContainer = new InputPort<PuzzleMaterials>();
            materials = new InputPort<Material[]>();
        }
    }
}
