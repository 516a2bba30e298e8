using System;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    /// <summary>
    /// Base of the alignment view models: the alignment is a measurement target, its error
    /// tolerance is the behaviour settings' tolerance, and it shows the scale the alignment applied
    /// to the instrument.
    /// </summary>
    [Serializable]
    public abstract class AlignmentToyViewModel : MeasurementTargetViewModel<Alignment>, IHaveLinearToleranceValue
    {
        private ScaleValue _instrumentScaleFactor;

        protected AlignmentToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected AlignmentToyViewModel(Alignment toy, IFacade facade) : base(toy, facade)
        {
        }

        [Container(Group.Advanced, Group.None, MappingConstants.DefaultPriority, null, false, Order = 900)]
        public virtual ContainerDetail AdvancedContainer { get; } = new ContainerDetail { IsExpanded = false };

        /// <summary>The scale the last solution applied to the instrument (1 when none).</summary>
        [Property(Group.Advanced, true, 10)]
        public virtual ScaleValue InstrumentScaleFactor => _instrumentScaleFactor ?? (_instrumentScaleFactor =
            new ScaleValue(() => Facade, () => Strings.Scale_Factor, DisplayPropertyTooltip.None, true)
            {
                DataSource = () => Toy?.LastAlignmentScaleFactor
            });

        public ToleranceDouble GetToleranceDouble => Toy.Behavior.Settings.Tolerance;

        /// <summary>Copies the new limits into the settings' tolerance, which others hold too.</summary>
        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            Toy.Behavior.Settings.Tolerance.Set(newTolerance);
        }
    }
}
