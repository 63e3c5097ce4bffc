/*
 * Action node that assigns the Text from its textComponent port as the display component of a
 * connected InputField, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/InputField/Set/Set InputField TextComponent", "Sets the text component on an Input Field.")]
	internal sealed class InputFieldSetTextComponent : ScriptAction
	{
		protected override void OnExecuted()
		{
			InputField inputField = this.inputField.GetValue();
			if (inputField != null)
			{
				// Only the InputField is checked for null. Whatever the Text port's GetValue
				// returns is assigned as it is.
				inputField.textComponent = this.textComponent.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("inputField", "The Input Field.")] private InputPort<InputField> inputField = new InputPort<InputField>();
		[ScriptPort("textComponent", "The text component value to set for the Input Field.")] private InputPort<Text> textComponent = new InputPort<Text>();
	}
}
