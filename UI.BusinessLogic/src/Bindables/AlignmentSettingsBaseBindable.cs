/*
 * Exposes three shared alignment settings for a list of alignments as lazily created display
 * values: a maximum out-of-tolerance length, an allow-scale-to-vary toggle and a reset-scale
 * button. Each value is built on its property's first read and cached in its backing field. Its
 * lambdas read Alignments and the facade only when the UI evaluates them, so they see the list's
 * contents at that moment. User edits become commands that act on every alignment in the list.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.Bindables
{
    public abstract class AlignmentSettingsBaseBindable : RefreshableVmBase
    {
        /// <summary>
        /// Passed to every value and command built here, so all of them work against the same
        /// facade instance.
        /// </summary>
        protected readonly IFacade _facade;

        /// <summary>
        /// Read on every evaluation rather than copied, so changes to this list's contents show up
        /// the next time a value refreshes.
        /// </summary>
        protected List<Alignment> Alignments { get; }

        protected AlignmentSettingsBaseBindable(IFacade facade, List<Alignment> alignments)
        {
            _facade = facade;
            Alignments = alignments;
        }

        private LengthValue _maxErrorOutTolerance;
        [Refreshable]
        public LengthValue MaxErrorOutTolerance
        {
            get
            {
                if (_maxErrorOutTolerance == null)
                {
                    // Only alignment view models that implement IHaveLinearToleranceValue feed the
                    // displayed value; others are filtered out by OfType. The command, by
                    // contrast, builds tolerance helpers from each alignment's
                    // AlignmentToyViewModel and wraps the entered value in a ToleranceDouble.
                    // SetMaxErrorOutOfToleranceCommand.ValidChange decides whether an edit is
                    // accepted.
                    _maxErrorOutTolerance = new LengthValue(() => _facade, () => Strings.Max_Tolerance, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () =>
                            Alignments
                            .Select(alignment => alignment.GetViewModel(_facade))
                            .OfType<IHaveLinearToleranceValue>()
                            .Define(toyVm => toyVm.GetToleranceDouble?.HighTol, false)
                        ,
                        CommandWhenChanged = val => new SetMaxErrorOutOfToleranceCommand(_facade, EditToleranceHelper.GetLinearToleranceHelpers(Alignments.Select(a => a.GetViewModel<AlignmentToyViewModel>(_facade))), new ToleranceDouble(val), true),
                        ValidChange = SetMaxErrorOutOfToleranceCommand.ValidChange,
                    };
                }
                return _maxErrorOutTolerance;
            }
        }
        /// <summary>
        /// Enabled only while every alignment is active; because All returns true on an empty
        /// sequence, an empty list leaves the toggle enabled.
        /// </summary>
        [Property(Group.Advanced, Order = 5, Composite = CompositeGroup.AlignmentCombinedScale)]
        public virtual BoolValue VaryScale
        {
            get
            {
                if (_varyScale == null)
                {
                    // OnUserChanged reads _varyScale.BuildingValue when the user acts, by which
                    // point the field has been assigned here, so the command receives the newly
                    // chosen value.
                    _varyScale = new BoolValue(() => Strings.Allow_to_Vary, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Alignments.Define(a => a?.Behavior.Settings.VaryScale, false),
                        EnabledCheck = () => Alignments.All(a => a.Active) ,
                        OnUserChanged = () => new SetAllowScaleToVaryCommand(_facade, Alignments, _varyScale.BuildingValue)
                    };
                }
                return _varyScale;
            }
        }
        private BoolValue _varyScale;

        /// <summary>
        /// Shares the combined-scale composite with VaryScale, at the next order position.
        /// </summary>
        [Property(Group.Advanced, Order = 6, Composite = CompositeGroup.AlignmentCombinedScale)]
        public virtual ButtonValue ResetScale
        {
            get
            {
                if (_resetScale == null)
                {
                    // Reading VaryScale in EnabledCheck creates that value if it does not exist
                    // yet. The button is enabled only when every alignment is active and scale is
                    // not allowed to vary. A click collects each alignment's instrument and sets
                    // its scale to 1.
                    _resetScale = new ButtonValue(() => Strings.Reset, () => Strings.Reset, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
                    {
                        EnabledCheck = () => Alignments.All(a => a.Active) && !VaryScale.BuildingValue,
                        OnUserClicked = () => new SetInstrumentScaleCommand(_facade, Alignments.Select(a => a.GetInstrument()).ToList(), 1),
                    };
                }
                return _resetScale;
            }
        }

        private ButtonValue _resetScale;
    }
}
