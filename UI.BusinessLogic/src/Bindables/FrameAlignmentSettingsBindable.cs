/*
 * Frame alignment settings reuse the base alignment settings unchanged, except that the inherited
 * vary-scale toggle and reset-scale button are marked hidden, so the mapping leaves them out.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
	public class FrameAlignmentSettingsBindable : AlignmentSettingsBaseBindable
	{
		public FrameAlignmentSettingsBindable(IFacade facade, List<Alignment> alignments) : base(facade, alignments)
		{
		}

		[Property(Hide = true)]
		public override BoolValue VaryScale => base.VaryScale;
		[Property(Hide = true)]
		public override ButtonValue ResetScale => base.ResetScale ;
	}
}
