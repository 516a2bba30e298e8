namespace FennoVan.Backend.Model.Modelling.Components.Offsets
{
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Calibrations.Parameters;
    using FennoVan.Backend.Model.Collections;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Dependencies;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Modelling.Components.Offsets;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;
    using System;
    using BfKey = LanreFen.FennoVan.Core.Data.BfKey;
    using Data = FennoVan.Core.Data;

    /// <summary>
    /// The transformation of a link.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(Data.Modelling.Components.Offsets.DhModifiedOffset))]
    public class DhModifiedOffset : Offset
    {
        #region Private members

        /// <summary>
        /// Held as a dependency property so the parameters are linked by key and resolved after all
        /// items are loaded, not copied inline.
        /// </summary>
        private readonly DependencyProperty _calibrationParameters;

        /// <summary>
        /// Theta defaults to not calibrated, while A, alpha and d default to calibrated.
        /// </summary>
        private bool _calibrateTheta = false;

        private bool _calibrateA = true;

        private double _a;

        private bool _calibrateAlpha = true;

        private double _alpha;

        private bool _calibrateD = true;

        private double _d;

        private double _theta;

        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DhModifiedOffset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        internal DhModifiedOffset(IModelManager modelManager)
            : base(modelManager)
        {
            this._calibrationParameters = new DependencyProperty(this, nameof(this.CalibrationParameters));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DhModifiedOffset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep data identifier].</param>
        internal DhModifiedOffset(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            this._calibrationParameters = new DependencyProperty(this, nameof(this.CalibrationParameters));

            // Fields are written directly rather than through the properties, so loading sends no
            // change notifications and schedules no updates.
            if (!(item is Data.Modelling.Components.Offsets.DhModifiedOffset declarative))
            {
                return;
            }

            this._a = declarative.A;
            this._d = declarative.D;
            this._alpha = declarative.Alpha;
            this._theta = declarative.Theta;
            this._calibrateA = declarative.CalibrateA;
            this._calibrateAlpha = declarative.CalibrateAlpha;
            this._calibrateD = declarative.CalibrateD;
            this._calibrateTheta = declarative.CalibrateTheta;
            // The reference is resolved later by the converter. Until then, CalibrationParameters
            // can return no value.
            converter.RegisterReference(this._calibrationParameters, declarative.CalibrationParameters);
        }

        #region Attributes

        /// <summary>
        /// Gets the default name prefix for this item.
        /// </summary>
        /// <value>
        /// The default name prefix for this item.
        /// </value>
        public override string DefaultName => "DH Offset";

        /// <summary>
        /// Gets or sets the calibration parameters.
        /// </summary>
        /// <value>
        /// The calibration parameters.
        /// </value>
        public DhCalibrationParameters CalibrationParameters
        {
            get => this._calibrationParameters.Get<DhCalibrationParameters>();
            set
            {
                // Only an actual change of the parameter set schedules an update of the owning
                // link.
                if (this._calibrationParameters.SetAndNotify(value))
                {
                    this.NotifyOffsetChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether parameter A should be calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate a]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateA
        {
            get => this._calibrateA;
            // The calibrate flags only mark parameters for calibration. Changing one does not move
            // the link, so no offset update is scheduled.
            set => this.Set(ref this._calibrateA, value);
        }

        /// <summary>
        /// Gets or sets the value of parameter A in meters.
        /// </summary>
        /// <value>
        /// The value of parameter A in meters.
        /// </value>
        public double A
        {
            get => this._a;
            set
            {
                // Set reports whether the value changed. Writing the same value schedules no
                // update.
                if (this.Set(ref this._a, value))
                {
                    this.NotifyOffsetChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether parameter alpha should be calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate alpha]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateAlpha
        {
            get => this._calibrateAlpha;
            set => this.Set(ref this._calibrateAlpha, value);
        }

        /// <summary>
        /// Gets or sets the value of parameter alpha in radians.
        /// </summary>
        /// <value>
        /// The value of parameter alpha in radians.
        /// </value>
        public double Alpha
        {
            get => this._alpha;
            set
            {
                if (this.Set(ref this._alpha, value))
                {
                    this.NotifyOffsetChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether parameter D should be calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate d]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateD
        {
            get => this._calibrateD;
            set => this.Set(ref this._calibrateD, value);
        }

        /// <summary>
        /// Gets or sets the value of parameter D in meters.
        /// </summary>
        /// <value>
        /// The value of parameter D in meters.
        /// </value>
        public double D
        {
            get => this._d;
            set
            {
                if (this.Set(ref this._d, value))
                {
                    this.NotifyOffsetChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether parameter theta should be calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate theta]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateTheta
        {
            get => this._calibrateTheta;
            set => this.Set(ref this._calibrateTheta, value);
        }

        /// <summary>
        /// Gets or sets the value of parameter theta in radians.
        /// </summary>
        /// <value>
        /// The value of parameter theta in radians.
        /// </value>
        public double Theta
        {
            get => this._theta;
            set
            {
                if (this.Set(ref this._theta, value))
                {
                    this.NotifyOffsetChanged();
                }
            }
        }
        #endregion

        #region Model Methods

        /// <summary>
        /// Gets the transform of the current offset as transformation.
        /// </summary>
        /// <returns>A transform initialized by the DH parameters.</returns>
        public override Transform GetNominalOffset()
        {
            // The local offset is specified as it was derived from the modified DH standard.
            return Transform.CreateFromModifiedDh(this.Alpha, this.A, this.D, this.Theta);
        }

        /// <summary>
        /// Gets the transform of the current offset as transformation.
        /// </summary>
        /// <returns>A transform initialized by the DH parameters.</returns>
        public override Transform GetCalibratedOffset()
        {
            // The local offset is specified as it was derived from the modified DH standard.
            return Transform.CreateFromModifiedDh(this.Alpha + (this.CalibrationParameters?.Alpha ?? 0), this.A + (this.CalibrationParameters?.A ?? 0), this.D + (this.CalibrationParameters?.D ?? 0), this.Theta + (this.CalibrationParameters?.Theta ?? 0));
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Converts to.
        /// </summary>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The converted item.</param>
        internal override void Convert(ModelToDataConverter converter, Data.Item item)
        {
            if (item is Data.Modelling.Components.Offsets.DhModifiedOffset offset)
            {
                offset.A = this.A;
                offset.D = this.D;
                offset.Alpha = this.Alpha;
                offset.Theta = this.Theta;
                offset.CalibrateA = this.CalibrateA;
                offset.CalibrateAlpha = this.CalibrateAlpha;
                offset.CalibrateD = this.CalibrateD;
                offset.CalibrateTheta = this.CalibrateTheta;
                // Only the key of the parameter set is stored, mirroring the reference registered
                // when loading.
                offset.CalibrationParameters = this.CalibrationParameters?.Id;
            }

            base.Convert(converter, item);
        }
        #endregion
        
        #region Property changed handler
        
        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.CalibrateA):
                    // Incoming changes write the fields directly to avoid re-publishing them. The
                    // casts throw if a value of another type arrives.
                    this._calibrateA = (bool)newValue;
                    break;

                case nameof(this.CalibrateAlpha):
                    this._calibrateAlpha = (bool)newValue;
                    break;

                case nameof(this.CalibrateD):
                    this._calibrateD = (bool)newValue;
                    break;

                case nameof(this.CalibrateTheta):
                    this._calibrateTheta = (bool)newValue;
                    break;

                case nameof(this.CalibrationParameters):
                    // A null key clears the parameter set. When the key does not resolve, the
                    // previous parameter set is kept, but an update is still scheduled.
                    this._calibrationParameters.SetFromKey<DhCalibrationParameters>(newValue);

                    this.NotifyOffsetChanged();
                    break;

                case nameof(this.A):
                    this._a = (double)newValue;
                    this.NotifyOffsetChanged();
                    break;

                case nameof(this.D):
                    this._d = (double)newValue;
                    this.NotifyOffsetChanged();
                    break;

                case nameof(this.Alpha):
                    this._alpha = (double)newValue;
                    this.NotifyOffsetChanged();
                    break;

                case nameof(this.Theta):
                    this._theta = (double)newValue;
                    this.NotifyOffsetChanged();
                    break;
            }
            
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
