namespace FennoVan.Backend.Model.Modelling.Components.Offsets
{
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Calibrations.Parameters;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Dependencies;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Modelling.Components.Offsets;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;
    using BfKey = LanreFen.FennoVan.Core.Data.BfKey;
    using Data = FennoVan.Core.Data;

    /// <summary>
    /// The transformation of a link.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(Data.Modelling.Components.Offsets.TransformOffset))]
    public class TransformOffset : Offset
    {
        #region Private members

        private readonly DependencyProperty _calibrationParameters;

        private Transform _offset;

        /// <summary>
        /// All six axes default to calibrated, unlike the theta default of the modified DH offset.
        /// </summary>
        private bool _calibrateX = true;

        private bool _calibrateY = true;

        private bool _calibrateZ = true;

        private bool _calibrateRx = true;

        private bool _calibrateRy = true;

        private bool _calibrateRz = true;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformOffset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        internal TransformOffset(IModelManager modelManager)
            : base(modelManager)
        {
            this._calibrationParameters = new DependencyProperty(this, nameof(this.CalibrationParameters));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformOffset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep data identifier].</param>
        internal TransformOffset(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            this._calibrationParameters = new DependencyProperty(this, nameof(this.CalibrationParameters));

            if (!(item is Data.Modelling.Components.Offsets.TransformOffset declarative))
            {
                return;
            }

            // Fields are assigned directly, so loading sends no change notifications.
            this._offset = declarative.Offset;
            this._calibrateX = declarative.CalibrateX;
            this._calibrateY = declarative.CalibrateY;
            this._calibrateZ = declarative.CalibrateZ;
            this._calibrateRx = declarative.CalibrateRx;
            this._calibrateRy = declarative.CalibrateRy;
            this._calibrateRz = declarative.CalibrateRz;
            converter.RegisterReference(this._calibrationParameters, declarative.CalibrationParameters);
        }

        #region Attributes

        /// <summary>
        /// Gets the default name prefix for this item.
        /// </summary>
        /// <value>
        /// The default name prefix for this item.
        /// </value>
        public override string DefaultName => "Transform Offset";

        /// <summary>
        /// Gets or sets the calibration parameters.
        /// </summary>
        /// <value>
        /// The calibration parameters.
        /// </value>
        public TransformCalibrationParameters CalibrationParameters
        {
            get => this._calibrationParameters.Get<TransformCalibrationParameters>();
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
        /// Gets or sets a value indicating whether to calibrate the x axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate x]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateX
        {
            get => this._calibrateX;
            set => this.Set(ref this._calibrateX, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calibrate the y axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate y]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateY
        {
            get => this._calibrateY;
            set => this.Set(ref this._calibrateY, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calibrate the z axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate z]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateZ
        {
            get => this._calibrateZ;
            set => this.Set(ref this._calibrateZ, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calibrate the right anticlockwise around the X axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate rx]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateRx
        {
            get => this._calibrateRx;
            set => this.Set(ref this._calibrateRx, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calibrate the right anticlockwise around the Y axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate ry]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateRy
        {
            get => this._calibrateRy;
            set => this.Set(ref this._calibrateRy, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calibrate the right anticlockwise around the Z axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calibrate rz]; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrateRz
        {
            get => this._calibrateRz;
            set => this.Set(ref this._calibrateRz, value);
        }

        /// <summary>
        /// Gets or sets the value of the offset as <see cref="Transform"/>.
        /// </summary>
        /// <value>
        /// The value of the offset as <see cref="Transform"/>.
        /// </value>
        public Transform Offset
        {
            get => this._offset;
            set
            {
                // Set reports whether the value changed. An unchanged transform schedules no
                // update.
                if (this.Set(ref this._offset, value))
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
        public override Transform GetNominalOffset()
        {
            return this._offset;
        }

        public override Transform GetCalibratedOffset()
        {
            // Corrections are added component by component to position and rotation, and a missing
            // parameter set adds zero. For example, X 0.5 with correction -0.001 gives 0.499. The
            // calibrate flags are not consulted here.
            return Transform.Create(this._offset.X + (this.CalibrationParameters?.X ?? 0), this._offset.Y + (this.CalibrationParameters?.Y ?? 0), this._offset.Z + (this.CalibrationParameters?.Z ?? 0), this._offset.Rx + (this.CalibrationParameters?.Rx ?? 0), this._offset.Ry + (this.CalibrationParameters?.Ry ?? 0), this._offset.Rz + (this.CalibrationParameters?.Rz ?? 0));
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
            if (item is Data.Modelling.Components.Offsets.TransformOffset offset)
            {
                offset.Offset = this.Offset;
                offset.CalibrateRx = this.CalibrateRx;
                offset.CalibrateRy = this.CalibrateRy;
                offset.CalibrateRz = this.CalibrateRz;
                offset.CalibrateX = this.CalibrateX;
                offset.CalibrateY = this.CalibrateY;
                offset.CalibrateZ = this.CalibrateZ;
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
                case nameof(this.CalibrateX):
                    // Incoming changes write the fields directly to avoid re-publishing them. The
                    // bool casts throw on any other value type.
                    this._calibrateX = (bool)newValue;
                    break;

                case nameof(this.CalibrateY):
                    this._calibrateY = (bool)newValue;
                    break;

                case nameof(this.CalibrateZ):
                    this._calibrateZ = (bool)newValue;
                    break;

                case nameof(this.CalibrateRx):
                    this._calibrateRx = (bool)newValue;
                    break;

                case nameof(this.CalibrateRy):
                    this._calibrateRy = (bool)newValue;
                    break;

                case nameof(this.CalibrateRz):
                    this._calibrateRz = (bool)newValue;
                    break;

                case nameof(this.CalibrationParameters):
                    // A cleared or unresolved key clears the parameter set, and an update is
                    // scheduled.
                    if (!this.ModelManager.TryResolve(newValue as BfKey, out TransformCalibrationParameters parameters))
                    {
                        parameters = null;
                    }

                    this._calibrationParameters.Set(parameters);

                    this.NotifyOffsetChanged();
                    break;

                case nameof(this.Offset):
                    this._offset = (Transform)newValue;
                    this.NotifyOffsetChanged();
                    break;
            }
            
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
