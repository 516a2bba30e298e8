/*
 * Network alignment settings inherit all base settings and hide only the vary-scale toggle, so the
 * inherited reset-scale button stays visible.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
	public class NetworkAlignmentSettingsBindable  : AlignmentSettingsBaseBindable
	{
		public NetworkAlignmentSettingsBindable(IFacade facade, List<Alignment> alignments) : base(facade, alignments)
		{
		}

		[Property(Hide = true)]
		public override BoolValue VaryScale => base.VaryScale;
	}
}
