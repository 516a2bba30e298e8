/*
 * Attribute placing a property or field in a container tree: Self names its own group and Parent
 * the enclosing one, with order, preferred template and an expander flag.
 */
using System;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
	public class ContainerAttribute : Attribute, IEquatable<ContainerAttribute>
	{
		public ContainerAttribute( Group self, Group parent = Group.None,
			int order = MappingConstants.DefaultPriority, string preferedTemplate = null, bool noExpander = false )
		{
			Self = self;
			Parent = parent;
			Order = order;
			PreferedTemplate = preferedTemplate;
			NoExpander = noExpander;
		}

		public Group Self { get; set; }
		public Group Parent { get; set; }
		public int Order { get; set; }
		public string PreferedTemplate { get; set; }
		public bool NoExpander { get; set; }

		/// <summary>
		/// Compares all five values field by field, and null never matches;
		/// ContainerDisplay.SimilarTo uses this for definitions and parents.
		/// </summary>
		public bool Equals( ContainerAttribute second )
		{
			if( second == null )
				return false;
			return
				NoExpander == second.NoExpander &&
				Order == second.Order &&
				Parent == second.Parent &&
				PreferedTemplate == second.PreferedTemplate &&
				Self == second.Self;
		}
	}
}
