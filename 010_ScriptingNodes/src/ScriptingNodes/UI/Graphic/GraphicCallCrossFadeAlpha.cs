/*
 * Script action that starts an alpha cross-fade on a Graphic: it reads the target alpha, duration
 * and time-scale flag from input ports, calls CrossFadeAlpha only when the Graphic is non-null,
 * and marks the node done right after the call rather than when the fade finishes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicCrossFadeAlpha" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Cross Fade Alpha", "Tweens the alpha of the CanvasRenderer color associated with this Graphic.")]
	internal sealed class GraphicCallCrossFadeAlpha : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("alpha", "The alpha parameter.")]
		private InputPort<float> alpha = new InputPort<float>();
		[ScriptPortAttribute("duration", "The duration parameter.")]
		private InputPort<float> duration = new InputPort<float>();
		[ScriptPortAttribute("ignoreTimeScale", "The ignore time scale parameter.")]
		private InputPort<bool> ignoreTimeScale = new InputPort<bool>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// All parameter ports are read before the null check, so they are fetched even when no
			// Graphic is connected.
			float _alpha = this.alpha.GetValue();
			float _duration = this.duration.GetValue();
			bool _ignoreTimeScale = this.ignoreTimeScale.GetValue();
			if (_graphic != null) _graphic.CrossFadeAlpha(_alpha, _duration, _ignoreTimeScale);
			base.SetAsDone();
		}
	}
}
