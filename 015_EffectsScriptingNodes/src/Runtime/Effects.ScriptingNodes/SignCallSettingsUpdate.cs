/*
 * Script action node that reads a sign and six layout values from its input ports and passes them
 * in one SettingsUpdate call on that sign, then marks itself done.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    /// <summary>
    /// Action Node Declaration
    /// </summary>
    public sealed partial class SignCallSettingsUpdate : ScriptAction {
        /// <summary>
        /// Initializes Input and Output data.
        /// </summary>
        public SignCallSettingsUpdate() {
            this.sign = new InputPort<Sign>();
            this.anchorPoint = new InputPort<Vector2>();
            // Ports get initial values here, such as spaceMin (0.40, 0), padding 0.1 and frontSize
            // 90, while sign and anchorPoint get none.
            this.spaceMin = new InputPort<Vector2>(new Vector2(0.40f, 0f));
            this.padding = new InputPort<float>(0.1f);
            this.pieceSize = new InputPort<float>(0.15f);
            this.frontSize = new InputPort<int>(90);
            this.characterSize = new InputPort<float>(0.015f);
        }

        /// <summary>
        /// Logics to be executed in play mode.
        /// </summary>
        protected override void OnExecuted() {
            Sign targetSign = sign.GetValue();
            Vector2 targetAnchorPoint = anchorPoint.GetValue();
            Vector2 targetSpaceMin = spaceMin.GetValue();
            float targetPadding = padding.GetValue();
            float targetPieceSize = pieceSize.GetValue();
            int targetFrontSize = frontSize.GetValue();
            float targetCharacterSize = characterSize.GetValue();

            // A null sign skips the update without logging an error, unlike the material getter,
            // and the node still completes below.
            if (targetSign != null)
                targetSign.SettingsUpdate(targetAnchorPoint, targetSpaceMin, targetPadding, targetPieceSize, targetFrontSize, targetCharacterSize);

            SetAsDone();
        }
    }
}
