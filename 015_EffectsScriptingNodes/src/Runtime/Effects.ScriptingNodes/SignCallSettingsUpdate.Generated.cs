/*
 * Declares the script node that calls a Sign's SettingsUpdate. It has an input port for the Sign
 * and one for each layout setting: anchor point, minimum space, padding, piece size, font size and
 * character size.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    [ScriptNode("Actions/Effects/Sign/Call SettingsUpdate", "Sets the layout settings of a Sign.")]
    public sealed partial class SignCallSettingsUpdate {
        [ScriptPort("sign", "The Sign.")]
        private readonly InputPort<Sign> sign;

        /// <summary>
        /// In Sign's layout, anchor (0, -0.5) places the board's bottom edge centre at the sign's
        /// position.
        /// </summary>
        [ScriptPort("anchorPoint", "The point of the board, in board sizes from its centre, placed at the sign's position.")]
        private readonly InputPort<Vector2> anchorPoint;

        [ScriptPort("spaceMin", "The smallest size of the board.")]
        private readonly InputPort<Vector2> spaceMin;

        [ScriptPort("padding", "Space between the text and the board's edges.")]
        private readonly InputPort<float> padding;

        [ScriptPort("pieceSize", "The size of one board piece.")]
        private readonly InputPort<float> pieceSize;

        [ScriptPort("frontSize", "Font size of the text.")]
        private readonly InputPort<int> frontSize;

        [ScriptPort("characterSize", "Character size of the text.")]
        private readonly InputPort<float> characterSize;
    }
}
