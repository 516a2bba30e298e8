/*
 * Builds the fit-setting display values for cloud-to-CAD-or-mesh alignments, each created on first
 * get and then reused. Reads go through Define over every alignment in Alignments, projecting the
 * settings of each alignment's Behavior. User edits become SetPropertyOrFieldCommand instances
 * that set the named settings member across all alignments. The inherited scale controls are
 * hidden, and the coloured-cloud toggle issues a CreateColoredCloudCommand instead of setting a
 * field.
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
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
	public class CloudToCadOrMeshSettingsBindable : AlignmentSettingsBaseBindable
	{
		private IntIterator _repeatAlignmentCount;
		private BoolValue _rejectOutliers;
		private LengthValue _outlierTolerance;
		private BoolValue _makeColoredCloud;
		private IntValue _maxPointCount;

		public CloudToCadOrMeshSettingsBindable(IFacade facade, List<Alignment> alignments) : base(facade, alignments)
		{
		}

		[Property(Group.FitSettings, true, MappingConstants.DefaultPriority, Composite = CompositeGroup.CloudToCadOrMeshSettings)]
		public IntIterator RepeatAlignmentCount
		{
			get
			{
				if (_repeatAlignmentCount == null)
				{
					// The inner IntValue holds the label, the lower bound of 1 and the change
					// command; the IntIterator below wraps it.
					var myVal =
						new IntValue(() => _facade, () => Strings.Max_Iterations)
						{
							DataSource = () => Alignments.Define(a => (a.Behavior as AlignmentCloudToCADOrMesh)?.TypedSettings.RepeatAlignmentCount),
							MinValue = 1,
							CommandWhenChanged = (value) => new SetPropertyOrFieldCommand(_facade,
								Alignments.Select(a => ((AlignmentCloudToCADOrMesh)a.Behavior).TypedSettings),
								nameof(AlignmentCloudtoCADOrMeshSettings.RepeatAlignmentCount), value, Alignments)
						};

					// The iterator's delegate builds the same command as the inner value but runs
					// it immediately with Do, rather than returning it for the caller to execute.
					_repeatAlignmentCount = new IntIterator(_facade, myVal, (value) => new SetPropertyOrFieldCommand(_facade, Alignments.Select(a => ((AlignmentCloudToCADOrMesh)a.Behavior).TypedSettings),
						nameof(AlignmentCloudtoCADOrMeshSettings.RepeatAlignmentCount), value, Alignments).Do());
				}
				return _repeatAlignmentCount;
			}
		}

		/// <summary>
		/// Hidden from the property mapping, so this alignment type shows no vary-scale or
		/// reset-scale controls.
		/// </summary>
		[Property(Hide = true)]
		public override BoolValue VaryScale => base.VaryScale;
		[Property(Hide = true)]
		public override ButtonValue ResetScale => base.ResetScale;

		[Property(Group.FitSettings, true, MappingConstants.DefaultPriority, Composite = CompositeGroup.CloudToCadOrMeshSettings)]
		public BoolValue RejectOutliers
		{
			get
			{
				if (_rejectOutliers == null)
				{
					// The OnUserChanged lambda reads _rejectOutliers.BuildingValue only when it
					// runs, after the field has been assigned, so the edited value is the one that
					// gets written.
					_rejectOutliers = new BoolValue(() => Strings.Reject_Outliers)
					{
						DataSource = () => Alignments.Define(a => ((AlignmentCloudToCADOrMesh)a.Behavior)?.TypedSettings.RejectOutliers),
						OnUserChanged = () => new SetPropertyOrFieldCommand(
											_facade, 
											Alignments.Select(a => a.Behavior.Settings), 
											nameof(AlignmentCloudtoCADOrMeshSettings.RejectOutliers), 
											_rejectOutliers.BuildingValue, 
											Alignments)
					};
				}
				return _rejectOutliers;
			}
		}

		[Property(Group.FitSettings, true, MappingConstants.DefaultPriority, Composite = CompositeGroup.CloudToCadOrMeshSettings)]
		public LengthValue OutlierTolerance
		{
			get
			{
				if (_outlierTolerance == null)
				{
					// EnabledCheck ties this field to RejectOutliers, so the tolerance can only be
					// edited while outlier rejection is reported as on; false is passed as
					// Define's extra argument.
					_outlierTolerance = new LengthValue(() => _facade, () => Strings.OutlierThreshold)
					{
						EnabledCheck = () => Alignments.Define(a => ((AlignmentCloudToCADOrMesh)a.Behavior).TypedSettings.RejectOutliers, false),
						DataSource = () => Alignments.Define(a => ((AlignmentCloudToCADOrMesh)a.Behavior).TypedSettings.RejectOutliersTolerance),
						OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, 
							Alignments.Select(a => a.Behavior.Settings), 
							nameof(AlignmentCloudtoCADOrMeshSettings.RejectOutliersTolerance), _outlierTolerance.BuildingValue, Alignments)
					};
				}
				return _outlierTolerance;
			}
		}

		[Property(Group.FitSettings, true, MappingConstants.DefaultPriority, Composite = CompositeGroup.CloudToCadOrMeshSettings)]
		public IntValue MaxPointCount
		{
			get
			{
				if (_maxPointCount == null)
				{
					// The lower bound here is 0, whereas the iteration count above starts at 1.
					_maxPointCount = new IntValue(() => _facade, () => Strings.Max_Point_Count)
					{
						DataSource = () => Alignments.Define(a => ((AlignmentCloudToCADOrMesh) a.Behavior).TypedSettings.MaxPointCount),
						MinValue = 0,
						OnUserChanged = () => new SetPropertyOrFieldCommand(_facade,
							Alignments.Select(a => a.Behavior.Settings),
							nameof(AlignmentCloudtoCADOrMeshSettings.MaxPointCount), 
							_maxPointCount.BuildingValue, 
							Alignments)
					};
				}
				return _maxPointCount;
			}
		}

		/// <summary>
		/// Hidden from the general mapping but linked to the "CloudToCadMakeCloudTemplate" template
		/// in the colorization group.
		/// </summary>
		[Property(Group.Colorization, true, 1, "CloudToCadMakeCloudTemplate", Hide = true)]
		public BoolValue MakeColoredCloud
		{
			get
			{
				if (_makeColoredCloud == null)
				{
					// A change creates a CreateColoredCloudCommand for all alignments with the new
					// value, instead of a plain field-setting command.
					_makeColoredCloud = new BoolValue(() => Strings.Create_Error_Cloud)
					{
						DataSource = () => Alignments.Define(a => ((AlignmentCloudToCADOrMesh)a.Behavior).TypedSettings.MakeColoredCloud),
						CommandWhenChanged = (val) => new CreateColoredCloudCommand(_facade, Alignments, val),
					};
				}
				return _makeColoredCloud;
			}
		}
	}
}
