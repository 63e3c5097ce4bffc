/*
 * Action node that writes the string from its text port into a connected InputField's text, then
 * marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/InputField/Set/Set InputField Text", "Sets the text on an Input Field.")]
	internal sealed class InputFieldSetText : ScriptAction
	{
		protected override void OnExecuted()
		{
			InputField inputField = this.inputField.GetValue();
			if (inputField != null)
			{
				inputField.text = this.text.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("inputField", "The Input Field.")] private InputPort<InputField> inputField = new InputPort<InputField>();
		/// <summary>
		/// AllowNull lets this port deliver null, and the assignment above passes that null to the
		/// text property unchanged.
		/// </summary>
		[AllowNull, ScriptPort("text", "The text value to set for the Input Field.")] private InputPort<string> text = new InputPort<string>();
	}
}
