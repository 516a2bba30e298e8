/*
 * Attribute describing how a property or field appears in a container: its Group, an optional
 * CompositeGroup, sort order, intersectable flag, preferred template and a hide flag.
 */
using System;
using System.ComponentModel;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
	public class PropertyAttribute : RefreshableAttribute
	{
		/// <summary>
		/// The template argument is stored as PreferedTemplate and compositeGroup as Composite;
		/// Localizable(false) marks the template string as not to be localized.
		/// </summary>
		public PropertyAttribute( Group group = Group.None, bool intersectable = true, int order = MappingConstants.DefaultPriority,
			[Localizable( false )] string template = null, CompositeGroup compositeGroup = CompositeGroup.None, bool hide = false)
		{
			Order = order;
			Intersectable = intersectable;
			PreferedTemplate = template;
			Group = group;
			Hide = hide;
			Composite = compositeGroup;
		}

		public Group Group { get; set; }
		public CompositeGroup Composite { get; set; }

		public int Order { get; set; }

		public bool Intersectable { get; set; }

		public string PreferedTemplate { get; set; }

		public bool Hide { get; set; }
	}
}
