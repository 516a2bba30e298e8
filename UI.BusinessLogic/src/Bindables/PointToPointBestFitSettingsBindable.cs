/*
 * Exposes one length editor for the automatic point-correspondence tolerance of a list of best-fit
 * alignments, reading it from their settings and writing user edits back through a
 * property-setting command.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Bindables
{
	/// <summary>
	/// Best-fit settings add a tolerance for automatic point correspondence on top of the base
	/// settings.
	/// </summary>
	public class PointToPointBestFitSettingsBindable : AlignmentSettingsBaseBindable
	{
		/// <summary>
		/// Created lazily by the getter below and reused after that.
		/// </summary>
		private LengthValue _autoCorrespondMatchTolerance;

		public PointToPointBestFitSettingsBindable(IFacade facade, List<Alignment> alignments) : base(facade, alignments)
		{
		}



		[Property(Group.Advanced, true, MappingConstants.DefaultPriority, Order = 30,
			PreferedTemplate = "TextEntryLabelLeft")]
		public LengthValue AutoCorrespondMatchTolerance
		{
			get
			{
				if (_autoCorrespondMatchTolerance == null)
				{
					// The `as` cast turns settings of any other type into null instead of
					// throwing. On an edit, the value in BuildingValue is passed with the settings
					// of every alignment and the property named by string, so renaming that
					// property means changing this literal too.
					_autoCorrespondMatchTolerance = new LengthValue(() => _facade, () => Strings.AutoMatchTolerance)
					{
						DataSource = () =>
							Alignments.Define(a => (a?.Behavior.Settings as AlignmentBestFitSettings)?.AutoCorrespondMatchTolerance),
						OnUserChanged =
						() =>
							new SetPropertyOrFieldCommand(_facade,
								Alignments.Select(a => a.Behavior).Select(b => b.Settings),
								"AutoCorrespondMatchTolerance",
								_autoCorrespondMatchTolerance.BuildingValue,
								Alignments)
					};
				}
				return _autoCorrespondMatchTolerance;
			}
		}


	}
}
