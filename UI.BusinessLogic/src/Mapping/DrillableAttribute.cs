/*
 * Tags a property or field with a Group, Group.None by default, on top of RefreshableAttribute.
 */
using System;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
	public class DrillableAttribute : RefreshableAttribute
	{
		public DrillableAttribute( Group group = Group.None )
		{
			Group = group;
		}

		public Group Group { get; set; }
	}
}
