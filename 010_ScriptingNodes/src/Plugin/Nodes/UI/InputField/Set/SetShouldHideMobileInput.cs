/*
 * Action node that takes a bool from its shouldHideMobileInput port, writes it to the connected
 * InputField's shouldHideMobileInput property, and then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/InputField/Set/Set InputField ShouldHideMobileInput", "Sets the should hide mobile input on an Input Field.")]
	internal sealed class InputFieldSetShouldHideMobileInput : ScriptAction
	{
		protected override void OnExecuted()
		{
			InputField inputField = this.inputField.GetValue();
			// Unity's overloaded null check also treats a destroyed InputField as null. In that
			// case the bool port is never read.
			if (inputField != null)
			{
				inputField.shouldHideMobileInput = this.shouldHideMobileInput.GetValue();
			}
			// This runs on both paths, so the node completes even when no InputField is connected.
			this.SetAsDone();
		}

		[ScriptPort("inputField", "The Input Field.")] private InputPort<InputField> inputField = new InputPort<InputField>();
		[ScriptPort("shouldHideMobileInput", "The should hide mobile input value to set for the Input Field.")] private InputPort<bool> shouldHideMobileInput = new InputPort<bool>();
	}
}
