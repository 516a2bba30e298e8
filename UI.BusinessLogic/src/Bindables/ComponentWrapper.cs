/*
 * Exposes one direction of a weight vector, either the overall weight or the X, Y or Z component
 * as chosen by Direction, as two bindable values: an on/off toggle and an editable number. Both
 * values read the weight lazily through Direction-switched data sources, so a refresh shows
 * current data without rebuilding them. A user edit to either value goes through
 * GetCommandForNewValue, which builds a property-set command on the weight object. The toggle maps
 * on to 1.0 and off to 0.0. Both values are disabled while the overall weight is zero within
 * 1E-14.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Wraps one direction of a fit weight: the overall weight or one axis component, selected by
    /// Direction.
    /// </summary>
    public class ComponentWrapper : WeightWrapperBase
    {
        /// <summary>
        /// Created on first access by ComponentValue and then reused; its lambdas re-read the
        /// weight each time they run.
        /// </summary>
        private UnitlessValue _componentValue;
        private BoolValue _usingComponent;

        /// <summary>
        /// Fixed at construction; every switch in the class selects on it.
        /// </summary>
        private ComponentDirection Direction { get; }

        public ComponentWrapper(
          IFacade facade,
          WeightToyVector weight,
          Func<bool> componentValueVisible,
          ComponentDirection direction)
          : base(facade, weight, componentValueVisible, () => true)
        {
            this.Direction = direction;
        }

        private bool UsingComponentDataSource
        {
            get
            {
                switch (this.Direction)
                {
                    case ComponentDirection.Overall:
                        // A component counts as in use only when its weight is strictly positive;
                        // zero turns it off.
                        return this.Weight.OverallWeight > 0.0;
                    case ComponentDirection.X:
                        return this.Weight.ComponentWeights.X > 0.0;
                    case ComponentDirection.Y:
                        return this.Weight.ComponentWeights.Y > 0.0;
                    case ComponentDirection.Z:
                        return this.Weight.ComponentWeights.Z > 0.0;
                    default:
                        // Thrown for a direction value outside the enum.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as UsingComponentDataSource but returns the raw weight, e.g.
        /// ComponentWeights.Y when Direction is Y.
        /// </summary>
        private double ComponentValueDataSource
        {
            get
            {
                switch (this.Direction)
                {
                    case ComponentDirection.Overall:
                        return this.Weight.OverallWeight;
                    case ComponentDirection.X:
                        return this.Weight.ComponentWeights.X;
                    case ComponentDirection.Y:
                        return this.Weight.ComponentWeights.Y;
                    case ComponentDirection.Z:
                        return this.Weight.ComponentWeights.Z;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        [Refreshable]
        public override BoolValue UsingComponent
        {
            get
            {
                // Turning the toggle on writes 1.0 and turning it off writes 0.0. For example,
                // switching on X with components (0, 2, 3) produces (1, 2, 3).
                return this._usingComponent ?? (this._usingComponent = new BoolValue(() => Strings.Component_Weight, DisplayPropertyTooltip.None)
                {
                    DataSource = () => new bool?(this.UsingComponentDataSource),
                    OnUserChanged = () => this.GetCommandForNewValue(this._usingComponent.BuildingValue ? 1.0 : 0.0),
                    EnabledCheck = () => !this.Weight.OverallWeight.IsEqualWithinTolerance(0.0, 1E-14)
                });
            }
        }

        [Refreshable]
        public override UnitlessValue ComponentValue
        {
            get
            {
                // MinValue is 0.0. The value is enabled only when both the overall weight and this
                // direction's own weight are nonzero within 1E-14. A component that has been
                // switched off therefore has to be switched back on through UsingComponent before
                // its number can be edited.
                return this._componentValue ?? (this._componentValue = new UnitlessValue(() => this._facade, () => Strings.Component_Weight, DisplayPropertyTooltip.None, false, -1)
                {
                    MinValue = 0.0,
                    DataSource = () => new double?(this.ComponentValueDataSource),
                    OnUserChanged = () => this.GetCommandForNewValue(this._componentValue.BuildingValue),
                    EnabledCheck = () => !this.Weight.OverallWeight.IsEqualWithinTolerance(0.0, 1E-14) && !this.ComponentValueDataSource.IsEqualWithinTolerance(0.0, 1E-14)
                });
            }
        }

        /// <summary>
        /// Builds the command without running it. Both OnUserChanged handlers return the command
        /// built here.
        /// </summary>
        public override ICommandBase GetCommandForNewValue(
          double newValue)
        {
            switch (this.Direction)
            {
                // The Overall case sets only OverallWeight and leaves ComponentWeights unchanged.
                case ComponentDirection.Overall:
                    return new Commands.SetPropertyOrFieldCommand(this.Weight.GetFacade(), this.Weight, "OverallWeight", newValue, this.Weight);
                case ComponentDirection.X:
                    // Replaces the whole vector, copying the other two components, so only the
                    // edited axis changes.
                    return new Commands.SetPropertyOrFieldCommand(this.Weight.GetFacade(), this.Weight, "ComponentWeights", new NVector()
                    {
                        x = newValue,
                        y = this.Weight.ComponentWeights.y,
                        z = this.Weight.ComponentWeights.z
                    }, this.Weight);
                case ComponentDirection.Y:
                    return new Commands.SetPropertyOrFieldCommand(this.Weight.GetFacade(), this.Weight, "ComponentWeights", new NVector()
                    {
                        x = this.Weight.ComponentWeights.x,
                        y = newValue,
                        z = this.Weight.ComponentWeights.z
                    }, this.Weight);
                case ComponentDirection.Z:
                    return new Commands.SetPropertyOrFieldCommand(this.Weight.GetFacade(), this.Weight, "ComponentWeights", new NVector()
                    {
                        x = this.Weight.ComponentWeights.x,
                        y = this.Weight.ComponentWeights.y,
                        z = newValue
                    }, this.Weight);
                // Reached only with a direction outside the enum. Unlike the data sources, which
                // throw in that case, this returns null.
                default:
                    return null;
            }
        }
    }
}
