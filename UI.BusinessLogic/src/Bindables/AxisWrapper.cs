/*
 * Presents one axis of a frame-wizard construction, primary or secondary, as a choice among six
 * signed axes, +X through -Z. The current choice is read from the toy's live FrameWizardBehavior
 * settings. A user change is written into a settings copy from the callback and wrapped in a
 * SetFrameSettingsCommand. The six choice wrappers are created lazily by AxisChoices, and
 * SelectedAxis returns one of those same instances, so it yields null until AxisChoices has been
 * read. A refresh re-raises SelectedAxis and refreshes each choice wrapper.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Bindables
{
    public class AxisWrapper : RefreshableVmBase
    {
        private readonly FrameAxis _axis;
        /// <summary>
        /// Supplies the settings object that OnUserChanged edits and hands to the command; the
        /// current selection is read through FrameSettings instead.
        /// </summary>
        private readonly Func<FrameWizardBehaviorSettings> _settingsCopy;
        private readonly Construction _toy;
        private readonly Func<bool> _enabled;
        /// <summary>
        /// Passed unchanged to every choice wrapper created in SetupAxisChoices.
        /// </summary>
        private readonly Func<AxisComponentAndDirectionWrapper> _opposingSelectedAxis;
        private List<AxisComponentAndDirectionWrapper> _axisChoices;
        private SelectableValue<AxisComponentAndDirectionWrapper> _axisSelection;
        /// <summary>
        /// These six fields stay null until SetupAxisChoices runs, and
        /// GetCurrentAxisComponentAndDirectionWrapper returns them directly.
        /// </summary>
        private AxisComponentAndDirectionWrapper _xPlus;
        private AxisComponentAndDirectionWrapper _yPlus;
        private AxisComponentAndDirectionWrapper _zPlus;
        private AxisComponentAndDirectionWrapper _xMinus;
        private AxisComponentAndDirectionWrapper _yMinus;
        private AxisComponentAndDirectionWrapper _zMinus;

        /// <summary>
        /// Null when the toy is null or its behavior is not a FrameWizardBehavior; SelectedAxis
        /// uses the result without a null check.
        /// </summary>
        private FrameWizardBehaviorSettings FrameSettings => (_toy?.Behavior as FrameWizardBehavior)?.TypedSettings;

        // This function should return a copy of the settings, so that we can preview their effect
        public AxisWrapper(FrameAxis axis, 
                           Func<FrameWizardBehaviorSettings> settingsCopy, 
                           Construction toy, 
                           Func<bool> enabled, 
                           Func<AxisComponentAndDirectionWrapper> opposingSelectedAxis)
        {
            _axis = axis;
            _settingsCopy = settingsCopy;
            _toy = toy;
            _enabled = enabled;
            _opposingSelectedAxis = opposingSelectedAxis;
        }

        /// <summary>
        /// Returns one of the instances held in AxisChoices rather than a new wrapper.
        /// </summary>
        public AxisComponentAndDirectionWrapper SelectedAxis => GetCurrentAxisComponentAndDirectionWrapper(FrameSettings, _axis);

        /// <summary>
        /// Built once; the choices, the current value and the label (the FrameAxis name) are passed
        /// as callbacks rather than values.
        /// </summary>
        [Refreshable]
        public SelectableValue<AxisComponentAndDirectionWrapper> AxisSelection => _axisSelection ??=
            new SelectableValue<AxisComponentAndDirectionWrapper>(false, () => AxisChoices,
                () => SelectedAxis, () => _axis.ToString(),
                DisplayPropertyTooltip.None)
            {
                OnUserChanged = () =>
                {
                    // Changing but not committing the settings to the actual settings object
                    var newSettings = GetSettingsForWrapper(_settingsCopy(),
                        AxisSelection.BuildingValue);

                    // The edited copy, not FrameSettings, is what goes to the command.
                    return new SetFrameSettingsCommand(_toy.GetFacade(), _toy, newSettings);
                },
                EnabledCheck = _enabled
            };

        private List<AxisComponentAndDirectionWrapper> AxisChoices => _axisChoices ??= SetupAxisChoices();

        /// <summary>
        /// The list order +X, -X, +Y, -Y, +Z, -Z is the order in which the choices are offered.
        /// </summary>
        private List<AxisComponentAndDirectionWrapper> SetupAxisChoices()
        {
            _xPlus = new AxisComponentAndDirectionWrapper("+X", NVector.Component.X, false, _opposingSelectedAxis);
            _xMinus = new AxisComponentAndDirectionWrapper("-X", NVector.Component.X, true, _opposingSelectedAxis);
            _yPlus = new AxisComponentAndDirectionWrapper("+Y", NVector.Component.Y, false, _opposingSelectedAxis);
            _yMinus = new AxisComponentAndDirectionWrapper("-Y", NVector.Component.Y, true, _opposingSelectedAxis);
            _zPlus = new AxisComponentAndDirectionWrapper("+Z", NVector.Component.Z, false, _opposingSelectedAxis);
            _zMinus = new AxisComponentAndDirectionWrapper("-Z", NVector.Component.Z, true, _opposingSelectedAxis);

            return new List<AxisComponentAndDirectionWrapper> { _xPlus, _xMinus, _yPlus, _yMinus, _zPlus, _zMinus };
        }

        /// <summary>
        /// The reversed flag selects the minus wrapper. For example, primary component Y with
        /// PrimaryAxisReversed true skips the first switch and returns _yMinus. An unreversed
        /// component other than X, Y or Z falls through both switches to the throw.
        /// </summary>
        private AxisComponentAndDirectionWrapper GetCurrentAxisComponentAndDirectionWrapper(FrameWizardBehaviorSettings settings, FrameAxis axis)
        {
            if (axis == FrameAxis.Primary)
            {
                if (!settings.PrimaryAxisReversed)
                {
                    switch (settings.PrimaryAxisComponent)
                    {
                        case NVector.Component.X:
                            return _xPlus;
                        case NVector.Component.Y:
                            return _yPlus;
                        case NVector.Component.Z:
                            return _zPlus;
                    }
                }
                switch (settings.PrimaryAxisComponent)
                {
                    case NVector.Component.X:
                        return _xMinus;
                    case NVector.Component.Y:
                        return _yMinus;
                    case NVector.Component.Z:
                        return _zMinus;
                }

                // Reached only when the component is not X, Y or Z.
                throw new InvalidOperationException("Should not get here..");
            }
            // Any FrameAxis value other than Primary is treated as the secondary axis.
            if (!settings.SecondaryAxisReversed)
            {
                switch (settings.SecondaryAxisComponent)
                {
                    case NVector.Component.X:
                        return _xPlus;
                    case NVector.Component.Y:
                        return _yPlus;
                    case NVector.Component.Z:
                        return _zPlus;
                }
            }

            switch (settings.SecondaryAxisComponent)
            {
                case NVector.Component.X:
                    return _xMinus;
                case NVector.Component.Y:
                    return _yMinus;
                case NVector.Component.Z:
                    return _zMinus;
            }

            throw new InvalidOperationException("Should not get here..");
        }

        /// <summary>
        /// Mutates and returns the object passed in, setting the reversed flag and the component
        /// only for the axis this wrapper stands for and leaving the other axis unchanged. For
        /// example, choosing -Z on the secondary axis sets SecondaryAxisReversed true and
        /// SecondaryAxisComponent Z.
        /// </summary>
        private FrameWizardBehaviorSettings GetSettingsForWrapper(FrameWizardBehaviorSettings settingsCopy, AxisComponentAndDirectionWrapper newSelectedAxis)
        {
            if (_axis == FrameAxis.Primary)
            {
                settingsCopy.PrimaryAxisReversed = newSelectedAxis.Reversed;
                settingsCopy.PrimaryAxisComponent = newSelectedAxis.Component;
            }
            else
            {
                settingsCopy.SecondaryAxisReversed = newSelectedAxis.Reversed;
                settingsCopy.SecondaryAxisComponent = newSelectedAxis.Component;
            }

            return settingsCopy;
        }

        public override void ProcessorRefresh()
        {
            RaisePropertyChanged(nameof(this.SelectedAxis));
            // Reading AxisChoices here builds the choice wrappers if nothing has yet, so a later
            // SelectedAxis read can find them.
            this.AxisChoices.ForEach(a =>
            {
                a.ProcessorRefresh();
            });
            base.ProcessorRefresh();
        }
    }
}
