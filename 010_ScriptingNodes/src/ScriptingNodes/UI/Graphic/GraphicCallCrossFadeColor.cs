/*
 * Script action that begins a color cross-fade on a Graphic by forwarding target color, duration,
 * ignoreTimeScale and useAlpha to CrossFadeColor; the node completes right after the call without
 * waiting for the tween.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicCrossFadeColor" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Cross Fade Color", "Tweens the CanvasRenderer color associated with this Graphic.")]
	internal sealed class GraphicCallCrossFadeColor : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("targetColor", "The target color parameter.")]
		private InputPort<Color> targetColor = new InputPort<Color>();
		[ScriptPortAttribute("duration", "The duration parameter.")]
		private InputPort<float> duration = new InputPort<float>();
		[ScriptPortAttribute("ignoreTimeScale", "The ignore time scale parameter.")]
		private InputPort<bool> ignoreTimeScale = new InputPort<bool>();
		[ScriptPortAttribute("useAlpha", "The use alpha parameter.")]
		private InputPort<bool> useAlpha = new InputPort<bool>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			Color _targetColor = this.targetColor.GetValue();
			float _duration = this.duration.GetValue();
			bool _ignoreTimeScale = this.ignoreTimeScale.GetValue();
			// useAlpha decides whether the target color's alpha channel is faded as well or the
			// current alpha is left alone.
			bool _useAlpha = this.useAlpha.GetValue();
			// A null Graphic skips the call; the parameters read above are then discarded and the
			// node still completes.
			if (_graphic != null) _graphic.CrossFadeColor(_targetColor, _duration, _ignoreTimeScale, _useAlpha);
			base.SetAsDone();
		}
	}
}
