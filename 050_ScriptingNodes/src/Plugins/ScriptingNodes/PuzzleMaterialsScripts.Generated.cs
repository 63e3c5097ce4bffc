/*
 * Declares getter and setter script nodes for two array properties of Puzzle Materials,
 * BorderTextures as Texture2D[] and Materials as Material[]; each getter gives a result output,
 * and each setter takes the Puzzle Materials plus the new array.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    [ScriptNode("Actions/Puzzle/PuzzleMaterials/Get BorderTextures", "Gets the BorderTextures of a Puzzle Materials.")]
    internal sealed partial class PuzzleMaterialsGetBorderTextures
    {
        [ScriptPort("puzzleMaterials", "The Puzzle Materials.")]
        private readonly InputPort<PuzzleMaterials> puzzleMaterials;

        [ScriptPort("result", "The border textures.")]
        private readonly OutputPort<Texture2D[]> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleMaterials/Get Materials", "Gets the Materials of a Puzzle Materials.")]
    internal sealed partial class PuzzleMaterialsGetMaterials
    {
        [ScriptPort("puzzleMaterials", "The Puzzle Materials.")]
        private readonly InputPort<PuzzleMaterials> puzzleMaterials;

        /// <summary>
        /// A Material array, the type that the Set Materials node takes back in.
        /// </summary>
        [ScriptPort("result", "The materials.")]
        private readonly OutputPort<Material[]> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleMaterials/Set BorderTextures", "Sets the BorderTextures of a Puzzle Materials.")]
    internal sealed partial class PuzzleMaterialsSetBorderTextures
    {
        [ScriptPort("puzzleMaterials", "The Puzzle Materials.")]
        private readonly InputPort<PuzzleMaterials> puzzleMaterials;

        /// <summary>
        /// The same Texture2D array type that the Get BorderTextures result gives.
        /// </summary>
        [ScriptPort("borderTextures", "The border textures to set.")]
        private readonly InputPort<Texture2D[]> borderTextures;
    }

    [ScriptNode("Actions/Puzzle/PuzzleMaterials/Set Materials", "Sets the Materials of a Puzzle Materials.")]
    internal sealed partial class PuzzleMaterialsSetMaterials
    {
        /// <summary>
        /// This setter names its target port and field binaryContainer, where the other Puzzle
        /// Materials nodes use puzzleMaterials; the port type is still PuzzleMaterials.
        /// </summary>
        [ScriptPort("binaryContainer", "The Puzzle Materials.")]
        private readonly InputPort<PuzzleMaterials> binaryContainer;

        [ScriptPort("materials", "The materials to set.")]
        private readonly InputPort<Material[]> materials;
    }
}
