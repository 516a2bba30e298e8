/*
 * Picks the container class: Nominal and Actual groups always get the nominal/actual variant,
 * otherwise a check-box detail found by reflection selects the check-box variant, else the base
 * class.
 */
using System.Reflection;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
	public static class ContainerDisplayFactory
	{
		public static ContainerDisplay Factory( object item, PropertyInfo prop, ContainerAttribute attribute )
		{
			Group g = attribute.Self;
			if( g == Group.Nominal || g == Group.Actual )
			{
				return new ActualNominalContainerDisplay( item, prop, attribute );
			}
			if( prop.GetValue( item ) is ContainerDetailWithCheckBox )
				return new ContainerDisplayWithCheckBox( item, prop, attribute );

			return new ContainerDisplay( item, prop, attribute );
		}
	}
}
