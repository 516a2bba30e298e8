/*
 * Rps alignment settings add nothing to the base class, so every inherited setting, including both
 * scale controls, keeps its base mapping.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
	public class RpsAlignmentSettingsBindable : AlignmentSettingsBaseBindable
	{
		public RpsAlignmentSettingsBindable(IFacade facade, List<Alignment> alignments) : base(facade, alignments)
		{
		}
	}
}
