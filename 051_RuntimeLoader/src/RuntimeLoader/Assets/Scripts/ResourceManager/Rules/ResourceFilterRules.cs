using System;
using UnityEngine;

namespace ResourceManager.Rules
{
	/// <summary>
	/// The rules a resource has to match, all of them, to be chosen.
	/// </summary>
	[Serializable]
	public sealed class ResourceFilterRules
	{
		#region Variables
		[SerializeField]
		private ResourceFilterRule[] rules;
		#endregion

		#region Construction
		private ResourceFilterRules()
		{
			rules = new ResourceFilterRule[0];
		}

		public ResourceFilterRules(ResourceFilterRule[] rules)
		{
			if (rules == null)
			{
				throw new ArgumentNullException("rules");
			}
			this.rules = rules;
		}

		/// <summary>
		/// Creates rules that match the resources having all the tags.
		/// </summary>
		public static ResourceFilterRules CreateFromTags(string[] tags)
		{
			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}

			var tagRules = new ResourceFilterRule[tags.Length];
			for (int i = 0; i < tags.Length; i++)
			{
				tagRules[i] = new ResourceFilterRule(ResourceRuleTypes.HasTag, false, tags[i]);
			}
			return new ResourceFilterRules(tagRules);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the rules.
		/// </summary>
		public ResourceFilterRule[] Rules
		{
			get
			{
				return rules;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets a value indicating whether the resource matches all the rules.
		/// </summary>
		public bool IsMatch(Resource resource)
		{
			if (rules == null)
			{
				return true;
			}

			for (int i = 0; i < rules.Length; i++)
			{
				if (rules[i] != null && !rules[i].IsMatch(resource))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the number of resources of the type in the database that match the rules.
		/// </summary>
		public int EvaluateAllMatches(Type type)
		{
			return ResourceDatabase.GetResources(type, this).Length;
		}
		#endregion
	}
}
