using System;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;

using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// ViewModel that represents a <see cref="PointToy"/> created from measurement
    /// </summary>
    [Serializable]
    public class TargetToyViewModel : PointToyViewModel
    {
        #region Backing fields

        /// <summary>
        /// Each display property is built lazily on first read and cached in its backing field, so
        /// the same instance is reused for every later read.
        /// </summary>
        private TextValue            _sourceInstrument;
        private TextValue            _sourceInstrumentIconResource;
        private TextValue            _timestamp;
        private LengthValue          _rms;

        #endregion Backing fields

        #region Constructors

        /// <summary>
        /// Adds no state of its own, so deserialization only restores what the base class wrote.
        /// </summary>
        protected TargetToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetToyViewModel"/> class.
        /// </summary>
        /// <param name="toy">The toy.</param>
        /// <param name="facade">The facade.</param>
        /// The object's toy type (<see cref="TargetToy"/>).
        public TargetToyViewModel(TargetToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The icon resource key to use to represent the <see cref="PointToyViewModel"/>.
        /// </summary>
        /// <value>
        /// The icon resource key.
        /// This value may be <c>null</c>.
        /// </value>
        public override string IconResource => "TargetIcon";

        /// <summary>
        /// The enumerable piece of xaml to paint the static adornment of this <see cref="PhysicalToyViewModel{PhysicalToy}"/>
        /// </summary>
        /// <value>
        /// The adornment xaml enumerable.
        /// This value may be <c>null</c>.
        /// </value>
        public override string AdornmentIconResource => "BlankControlTemplate";

        /// <summary>
        /// Gets the instrument which took this observation.
        /// </summary>
        /// <value>
        /// The instrument who measured me.
        /// </value>
        public Instrument InstrumentWhoMeasuredMe => Toy.GetSoleInstrument();

        /// <summary>
        /// Gets the source instrument.
        /// </summary>
        /// <value>
        /// The source instrument.
        /// </value>
        [Property(Group.None, true, 25, null, CompositeGroup.None, false, Composite = CompositeGroup.MeasuredBy)]
        public TextValue SourceInstrument =>
            _sourceInstrument ?? (_sourceInstrument = new TextValue(() => Facade, () => Strings.Measured_By, None)
            { 
                DataSource = () => Toy.GetSoleInstrument()?.Name
            });

        /// <summary>
        /// Gets the source instrument icon resource.
        /// </summary>
        /// <value>
        /// The source instrument.
        /// </value>
        [Property(Group.None, true, 25, null, CompositeGroup.None, false, Composite = CompositeGroup.MeasuredBy)]
        public TextValue SourceInstrumentIconResource =>
            _sourceInstrumentIconResource ?? (_sourceInstrumentIconResource = new TextValue(() => Facade, () => Strings.Measured_By, None)
            {
                DataSource = () => Facade.ViewModelForToy(Toy.GetSoleInstrument())?.IconResource
            });

        /// <summary>
        /// Shows the time of the latest observation in the current culture; it is empty when the
        /// toy has no observation yet.
        /// </summary>
        [Property(Group.Geometry, true, 30, PreferedTemplate = "TextEntryLabelLeft")]
        public TextValue Timestamp =>
            _timestamp ?? (_timestamp = new TextValue(() => Facade, () => Strings.Measurement_Time, None)
            {
                DataSource = GetLatestObservationTime
            });

        /// <summary>
        /// Hidden unless the latest observation exists and carries a sampling RMS, so a target
        /// without one shows no empty RMS row.
        /// </summary>
        [Property(Group.Geometry, true, 31, PreferedTemplate = "TextEntryLabelLeft")]
        public LengthValue Rms =>
            _rms ?? (_rms = new LengthValue(() => Facade, () => Strings.RMS, None)
            {
                VisibilityCheck = LatestObservationHasRms,
                DataSource = () => (Toy as TargetToy)?.GetObservations()?.LastOrDefault()?.SamplingRms
            });

        /// <summary>
        /// Returns null when there is no observation, leaving the timestamp blank instead of
        /// formatting a default date.
        /// </summary>
        private string GetLatestObservationTime()
        {
            var obs = (Toy as TargetToy)?.GetObservations()?.LastOrDefault();
            if (obs == null)
            {
                return null;
            }
            return obs.TimeStamp.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Visibility check for Rms: false when there is no observation or its SamplingRms is null.
        /// </summary>
        private bool LatestObservationHasRms()
        {
            var obs = (Toy as TargetToy)?.GetObservations()?.LastOrDefault();
            if (obs == null)
            {
                return false;
            }            
            return obs.SamplingRms != null;
        }

        #endregion Properties
    }
}
