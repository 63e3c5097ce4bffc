/*
 * Calls ResourceMaterialTexture.SetMaterialTexture with a material and one of its texture property
 * names, then reports the returned component and its first referenced resource. Material, property
 * name, rules and preload flag are forwarded without checks here; on a null result both outputs
 * become null, and the action completes on both paths.
 */
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;
	using ResourceManager.Components;

	/// <summary>
	/// Scripting node for calling the ResourceMaterialTexture.SetMaterialTexture() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourceMaterialTexture/ResourceMaterialTexture Set Material Texture", "Sets the texture property of a material.")]
	sealed class ResourceMaterialTextureCallSetMaterialTexture : ScriptAction
	{
		[ScriptPort("material", "The material to change a texture for.")]
		readonly InputPort<Material> material = new InputPort<Material>();

		/// <summary>
		/// Passed as given; the node does not check that the material has this property.
		/// </summary>
		[ScriptPort("propertyName", "The name of the texture property on the material.")]
		readonly InputPort<string> propertyName = new InputPort<string>();

		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("resourceMaterialTexture", "The spawned resource material texture component.")]
		readonly OutputPort<ResourceMaterialTexture> resourceMaterialTexture = new OutputPort<ResourceMaterialTexture>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resMaterial = ResourceMaterialTexture.SetMaterialTexture(material, propertyName, rules, assumePreloaded);
			if (resMaterial != null)
			{
				Resource res = null;
				// Index 0 is the only resource reported; a component with no referenced resources
				// still fills resourceMaterialTexture while resource stays null.
				if (resMaterial.ReferencedResourceCount > 0) res = resMaterial.GetReferencedResource(0);
				resourceMaterialTexture.Value = resMaterial;
				resource.Value = res;
			}
			else
			{
				resourceMaterialTexture.Value = null;
				resource.Value = null;
			}
			SetAsDone();
		}
	}
}
