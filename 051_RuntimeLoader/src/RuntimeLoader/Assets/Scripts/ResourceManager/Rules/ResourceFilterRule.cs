using System;
using UnityEngine;

namespace ResourceManager.Rules
{
	/// <summary>
	/// A rule that a resource matches when its tags, group, name, file name or path hold the filter text.
	/// A reversed rule matches the resources the rule would not. When the text names a global parameter, a
	/// resource matches if it matches any of the parameter's expanded values.
	/// </summary>
	[Serializable]
	public sealed class ResourceFilterRule
	{
		#region Variables
		/// <summary>
		/// An array of no rules.
		/// </summary>
		public static readonly ResourceFilterRule[] EmptyArray = new ResourceFilterRule[0];

		[SerializeField]
		private ResourceRuleTypes ruleType;

		[SerializeField]
		private bool reversed;

		[SerializeField]
		private string filterText = string.Empty;

		[SerializeField]
		private bool isGlobalParameter;
		#endregion

		#region Construction
		private ResourceFilterRule()
		{
		}

		public ResourceFilterRule(ResourceRuleTypes ruleType, bool reversed, string filterText, bool isGlobalParameter = false)
		{
			this.ruleType = ruleType;
			this.reversed = reversed;
			this.filterText = filterText ?? string.Empty;
			this.isGlobalParameter = isGlobalParameter;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the filter text, or the name of the global parameter holding it.
		/// </summary>
		public string FilterText
		{
			get
			{
				return filterText;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets a value indicating whether the resource matches the rule.
		/// </summary>
		public bool IsMatch(Resource resource)
		{
			if (resource == null)
			{
				throw new ArgumentNullException("resource");
			}

			bool match = false;
			if (isGlobalParameter)
			{
				string[] values = GlobalParameters.GetExpandedValues(filterText);
				for (int i = 0; values != null && i < values.Length && !match; i++)
				{
					match = IsTextMatch(resource, values[i]);
				}
			}
			else
			{
				match = IsTextMatch(resource, filterText);
			}
			return match != reversed;
		}

		private bool IsTextMatch(Resource resource, string text)
		{
			switch (ruleType)
			{
				case ResourceRuleTypes.HasTag:
					return resource.HasTag(text);
				case ResourceRuleTypes.InGroup:
					return resource.IsInGroup(text);
				case ResourceRuleTypes.NameContains:
					return Contains(resource.Name, text);
				case ResourceRuleTypes.FileNameContains:
					return Contains(resource.FileName, text);
				case ResourceRuleTypes.PathContains:
					return Contains(resource.Path, text);
				default:
					return false;
			}
		}

		private static bool Contains(string value, string text)
		{
			return value != null && text != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		#endregion
	}
}
