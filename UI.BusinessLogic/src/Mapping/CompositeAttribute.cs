/*
 * Declares a repeatable attribute for classes, properties and fields that tags a member with a
 * CompositeGroup, an order, an intersectable flag and a template key taken from the group's
 * TemplateAttribute unless one is given.
 */
using System;
using GARSALIA.Core;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true )]
	public class CompositeAttribute : RefreshableAttribute
	{
		#region Properties

		private string _template;

		#endregion

		public CompositeAttribute( CompositeGroup group = CompositeGroup.None, string overriddenTemplate = null,
			int order = MappingConstants.DefaultPriority, bool intersectable = true)
		{
			Group = group;
			// The group's template key is copied into the field here, so reassigning Group later
			// changes Template only if this lookup gave null.
			Template = overriddenTemplate ?? EnumHelper.GetAttribute<TemplateAttribute, CompositeGroup>( group )?.Key;
			Order = order;
			Intersectable = intersectable;
		}

		public CompositeGroup Group { get; set; }

		public string Template
		{
			get => _template ?? EnumHelper.GetAttribute<TemplateAttribute, CompositeGroup>( Group )?.Key;
			set => _template = value;
		}

		public int Order { get; set; }

		public bool Intersectable { get; set; }
	}
}
