/*
 * Declares script nodes for Puzzle Factory and Puzzle Logic: getters and setters of their
 * properties, and nodes that call their methods. Each node is a sealed partial class marked with
 * ScriptNode, whose first string is the menu path and second the description, and its ports are
 * readonly fields marked with ScriptPort under the field's own name. A node with a value to give
 * back has a single OutputPort named result. The PuzzleLogic nodes sit in this file, but their
 * paths group them under Actions/Puzzle/PuzzleLogic.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    [ScriptNode("Actions/Puzzle/PuzzleFactory/Get AreMeshesCreated", "Gets the AreMeshesCreated of a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryGetAreMeshesCreated
    {
        /// <summary>
        /// Every node here that works on a Puzzle Factory takes it through a port of this name.
        /// </summary>
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        [ScriptPort("result", "Whether the piece meshes are created.")]
        private readonly OutputPort<bool> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Get ColliderSize", "Gets the ColliderSize of a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryGetColliderSize
    {
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        [ScriptPort("result", "The collider size.")]
        private readonly OutputPort<Vector3> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleLogic/Get IsPuzzleFinished", "Gets the IsPuzzleFinished of a Puzzle Logic.")]
    internal sealed partial class PuzzleLogicGetIsPuzzleFinished
    {
        /// <summary>
        /// Every PuzzleLogic node here names its target port puzzleLogic.
        /// </summary>
        [ScriptPort("puzzleLogic", "The Puzzle Logic.")]
        private readonly InputPort<PuzzleLogic> puzzleLogic;

        [ScriptPort("result", "Whether the puzzle is finished.")]
        private readonly OutputPort<bool> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Call PuzzleBinariesReference", "Calls PuzzleBinariesReference on a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryCallPuzzleBinariesReference
    {
        /// <summary>
        /// This call node declares only inputs, so it has no result port, unlike the
        /// PuzzleCompleteCheck node.
        /// </summary>
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        [ScriptPort("binariesObject", "The object whose first child holds the Puzzle Materials.")]
        private readonly InputPort<GameObject> binariesObject;
    }

    [ScriptNode("Actions/Puzzle/PuzzleLogic/Call PuzzleCompleteCheck", "Calls PuzzleCompleteCheck on a Puzzle Logic.")]
    internal sealed partial class PuzzleLogicCallPuzzleCompleteCheck
    {
        [ScriptPort("puzzleLogic", "The Puzzle Logic.")]
        private readonly InputPort<PuzzleLogic> puzzleLogic;

        /// <summary>
        /// Named result like the getters' outputs, though the node's label says it calls a method
        /// rather than reading a property.
        /// </summary>
        [ScriptPort("result", "Whether every piece is at its destination.")]
        private readonly OutputPort<bool> result;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Call PuzzleImageApply", "Calls PuzzleImageApply on a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryCallPuzzleImageApply
    {
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        /// <summary>
        /// A GameObject, not the Image Link itself; the node takes the Image Link's holder rather
        /// than the component.
        /// </summary>
        [ScriptPort("imageObject", "The object whose first child holds the Image Link.")]
        private readonly InputPort<GameObject> imageObject;

        [ScriptPort("imageId", "The index of the image in the Image Link.")]
        private readonly InputPort<int> imageId;

        /// <summary>
        /// With imageObject and imageId, this gives the node four inputs and no output.
        /// </summary>
        [ScriptPort("isRandomImage", "Whether to pick a random image instead.")]
        private readonly InputPort<bool> isRandomImage;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Call PuzzleImageApply (Material)", "Calls PuzzleImageApply on a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryCallPuzzleImageApply0
    {
        /// <summary>
        /// The 0 suffix keeps this class's name apart from the other PuzzleImageApply node; the
        /// menu path tells the two apart by (Material), and this one takes a Material in place of
        /// the object, the index and the flag.
        /// </summary>
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        [ScriptPort("imageMaterial", "The material whose main texture is applied.")]
        private readonly InputPort<Material> imageMaterial;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Call PuzzleSetupPieces", "Calls PuzzleSetupPieces on a Puzzle Factory.")]
    internal sealed partial class PuzzleFactoryCallPuzzleSetupPieces
    {
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        /// <summary>
        /// An array input; with clusterIn and index, the node takes four inputs and has no output
        /// port.
        /// </summary>
        [ScriptPort("piecesIn", "The puzzle pieces.")]
        private readonly InputPort<GameObject[]> piecesIn;

        [ScriptPort("clusterIn", "The object whose first child holds the Type Data.")]
        private readonly InputPort<GameObject> clusterIn;

        /// <summary>
        /// An int position into the Type Data; the port declaration sets no range on it.
        /// </summary>
        [ScriptPort("index", "The index of the puzzle in the Type Data.")]
        private readonly InputPort<int> index;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Set AreMeshesCreated", "Sets the AreMeshesCreated of a Puzzle Factory.")]
    internal sealed partial class PuzzleFactorySetAreMeshesCreated
    {
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        /// <summary>
        /// Setter nodes take the new value through an input port named after the property in camel
        /// case, here areMeshesCreated, and have no output.
        /// </summary>
        [ScriptPort("areMeshesCreated", "The are meshes created to set.")]
        private readonly InputPort<bool> areMeshesCreated;
    }

    [ScriptNode("Actions/Puzzle/PuzzleFactory/Set ColliderSize", "Sets the ColliderSize of a Puzzle Factory.")]
    internal sealed partial class PuzzleFactorySetColliderSize
    {
        [ScriptPort("puzzleFactory", "The Puzzle Factory.")]
        private readonly InputPort<PuzzleFactory> puzzleFactory;

        /// <summary>
        /// Vector3, the same type that the ColliderSize getter's result port gives.
        /// </summary>
        [ScriptPort("colliderSize", "The collider size to set.")]
        private readonly InputPort<Vector3> colliderSize;
    }

    [ScriptNode("Actions/Puzzle/PuzzleLogic/Set IsPuzzleFinished", "Sets the IsPuzzleFinished of a Puzzle Logic.")]
    internal sealed partial class PuzzleLogicSetIsPuzzleFinished
    {
        [ScriptPort("puzzleLogic", "The Puzzle Logic.")]
        private readonly InputPort<PuzzleLogic> puzzleLogic;

        /// <summary>
        /// A bool input, the same type that the IsPuzzleFinished getter and the PuzzleCompleteCheck
        /// node give as result.
        /// </summary>
        [ScriptPort("isPuzzleFinished", "The is puzzle finished to set.")]
        private readonly InputPort<bool> isPuzzleFinished;
    }
}
