/*
 * Shows three checkboxes for a line behavior's settings. Each one is built on the first getter
 * call and then cached in its own field. The DataSource delegates read Behavior.TypedSettings each
 * time they are called, so the stored setting is never copied at build time. On a change,
 * CommandWhenChanged gets the new value directly and wraps it in a SetPropertyOrFieldCommand. That
 * command names the setting through nameof of the LineBehaviorSettings member. Both projection
 * options use the same visibility and enabled checks, while the output direction flip has neither.
 */
#region Remarks

#endregion
#region Using


using System;
using System.Runtime.Serialization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using Strings = UI.Localization.Strings;

#endregion

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    /// <summary>
    /// Settings panel for a line behavior: projection plane offset, its direction flip and the
    /// output direction flip.
    /// </summary>
    [Serializable]
    public class LineBehaviorSettingsViewModel :
        GeometryBehaviorSettingsViewModel<LineBehavior>
    {
        #region Constructor/Cleanup

        /// <summary>
        /// Deserialization constructor; the cached values are not serialized and are rebuilt on
        /// first access, so the base restores all state.
        /// </summary>
        protected LineBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// The demand requires serialization-formatter permission from callers; the override adds
        /// no data of its own.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Runtime constructor; no bindable value is created here, only when a property is first
        /// read.
        /// </summary>
        public LineBehaviorSettingsViewModel(IFacade facade, Construction toy, LineBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both projection options are shown only when the behavior evaluates to
        /// ProjectedLineAlongProbingVector, and are enabled only when the single input plane is a
        /// PlaneToy.
        /// </summary>
        private BoolValue _offsetLineInProjectionPlane;

        /// <summary>
        /// Same group, priority and LineSetting composite as ReverseProjectionOffset, so the two
        /// projection options are placed together.
        /// </summary>
        [Property(Mapping.Group.Geomfit_Settings, true, 35, Composite = CompositeGroup.LineSetting)]
        public BoolValue OffsetLineInProjectionPlane
        {
            get
            {
                // Later reads return this same instance, so its checks and data source are re-run
                // against the current Toy and Behavior rather than values captured at creation.
                if (_offsetLineInProjectionPlane == null)
                {
                    // A null input plane makes the enabled check false through the
                    // null-conditional, so the option is greyed out and no exception is thrown.
                    _offsetLineInProjectionPlane = new BoolValue(() => Strings.Offset_in_Projection_Plane, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Behavior.TypedSettings.OffsetLineInProjectionPlane,
                        EnabledCheck = () => Toy.GetSingleInputPlane()?.toy is PlaneToy,
                        CommandWhenChanged = val => new SetPropertyOrFieldCommand(Toy.GetFacade(), Behavior.Settings, nameof(LineBehaviorSettings.OffsetLineInProjectionPlane), val, Toy),
                        VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.ProjectedLineAlongProbingVector)
                    };
                }

                return _offsetLineInProjectionPlane;
            }
        }

        private BoolValue _reverseProjectionOffset;

        /// <summary>
        /// The attributes match OffsetLineInProjectionPlane, keeping the pair in one composite.
        /// </summary>
        [Property(Mapping.Group.Geomfit_Settings, true, 35, Composite = CompositeGroup.LineSetting)]
        public BoolValue ReverseProjectionOffset
        {
            get
            {
                // Same enabled and visibility rules as the offset option: a flip of the offset
                // direction only matters when that offset applies.
                if (_reverseProjectionOffset == null)
                {
                    // TypedSettings reads the same settings object that the command writes through
                    // Settings.
                    _reverseProjectionOffset = new BoolValue(() => Strings.Reverse_Projection_Offset, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Behavior.TypedSettings.ReverseOffsetDirectionOfLineInProjectionPlane,
                        EnabledCheck = () => Toy.GetSingleInputPlane()?.toy is PlaneToy,
                        VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.ProjectedLineAlongProbingVector),
                        CommandWhenChanged = val => new SetPropertyOrFieldCommand(Toy.GetFacade(), Behavior.Settings, nameof(LineBehaviorSettings.ReverseOffsetDirectionOfLineInProjectionPlane), val, Toy)
                    };
                }

                return _reverseProjectionOffset;
            }
        }

        /// <summary>
        /// Cached like the projection options, but placed in the output group instead of the fit
        /// settings.
        /// </summary>
        private BoolValue _reverseDirection;

        /// <summary>
        /// Order 1 sets its position within the output group.
        /// </summary>
        [Property(Mapping.Group.Output, true, MappingConstants.DefaultPriority, PreferedTemplate = "BoolEntryLabelLeft", Order = 1)]
        public BoolValue ReverseDirection
        {
            get
            {
                // The command targets TypedSettings here, while the projection options pass
                // Behavior.Settings.
                if (_reverseDirection == null)
                {
                    // No visibility or enabled check: the direction flip is always offered for
                    // lines.
                    _reverseDirection = new BoolValue(() => Strings.Reverse_Direction, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Behavior.TypedSettings.ReverseDirection,
                        CommandWhenChanged = val => new SetPropertyOrFieldCommand(Toy.GetFacade(), Behavior.TypedSettings, nameof(LineBehaviorSettings.ReverseDirection), val, Toy)
                    };
                }

                return _reverseDirection;
            }
        }
        #endregion
    }
}
