/*
 * Converts raw values held in building units and the building frame into Display* wrappers that
 * use the display units and the working frame, and converts them back again. It also holds two
 * wrappers that turn a ToleranceDouble into text. Every DisplayConverter method reads its target
 * units from DisplayFormatter.UnitsProfile at call time and its source units from BuildingUnits,
 * which the constructor sets once. Scalars go through the UnitOf*.Convert helpers. Positions, free
 * vectors and transforms are first mapped through a frame, by default WorkingFrameRef, and then
 * scaled by a length factor, and the ToBuilding overloads undo those steps in the reverse order.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    #region Tolerance Double Length
    /// <summary>
    /// Allows a DisplayDouble value to also track tolerances.
    /// </summary>
    public class DisplayToleranceDoubleLength : DisplayTypeBase
    {
        /// <summary>
        /// Holds the tolerance already in display length units, because
        /// DisplayConverter.ToDisplayToleranceDoubleLength converts the bounds before it builds
        /// this object. The getters below therefore only format and never convert. Each string is
        /// rebuilt on every read, and nothing is cached.
        /// </summary>
        public readonly ToleranceDouble Value;

        public DisplayToleranceDoubleLength(ToleranceDouble displayTolerance, IDisplayFormatter displayFormatter) : base(displayFormatter)
        { Value = displayTolerance; }

        #region Getters
        public string DisplayHigh
        {
            get
            {
                // Formats the upper bound with the formatter's length decimals and rounding mode.
                // Any minus sign comes from the number itself, and DisplayValue decides whether to
                // add a "+".
                return DisplayTypeBase.GetFormattedString(Value.HighTol, this.DisplayFormatter.LengthDecimalsDisplayed,
                    this.DisplayFormatter.RoundingMode);
            }
        }

        public string DisplayLow
        {
            get
            {
                return DisplayTypeBase.GetFormattedString(Value.LowTol, this.DisplayFormatter.LengthDecimalsDisplayed,
                    this.DisplayFormatter.RoundingMode);
            }
        }

        public string DisplayValue
        {
            get
            {
                // When neither bound is in use there is nothing to show, so the shared NullText
                // placeholder stands in for the whole text.
                if (!this.Value.UseHigh && !this.Value.UseLow) return DisplayTypeBase.NullText;
                // Only a strictly positive upper bound gets a "+" prefix, so 0 and negative bounds
                // show their formatted text unchanged. In that branch a null formatting result
                // becomes empty text.
                var high = !(this.Value.HighTol > 0) ? (this.DisplayHigh ?? "") : "+" + this.DisplayHigh;
                if (this.Value.UseHigh && !this.Value.UseLow)
                {
                    // High bound only: a ToleranceDoubleHighOnly value shows just the bare bound
                    // with no sign and no infinity, e.g. "0.010". Any other value shows an open
                    // lower side, e.g. "-∞ / +0.010" (examples assume three decimals).
                    return this.Value is ToleranceDoubleHighOnly ? this.DisplayHigh ?? "" : "-∞ / " + high;
                }
                // Reached only when the low bound is in use. It follows the same sign rule as the
                // high text: a "+" is added only when LowTol is above 0.
                var low = !(this.Value.LowTol > 0) ? (this.DisplayLow ?? "") : "+" + this.DisplayLow;
                if (this.Value.UseHigh)
                {
                    // Symmetric case: HighTol 0.005 and LowTol -0.005 match within tolerance, so
                    // the result is "± 0.005". IsEqualWithinTolerance lets a nearly symmetric pair
                    // still take this shorter form.
                    if (this.Value.HighTol.IsEqualWithinTolerance(-1.0 * this.Value.LowTol))
                        return "± " + this.DisplayHigh;
                    // If the bounds are equal, e.g. both 0.003, the low text is printed twice:
                    // "+0.003 / +0.003". Otherwise the text is low, then high, e.g. LowTol -0.002
                    // and HighTol 0.010 give "-0.002 / +0.010".
                    return this.Value.HighTol.IsEqualWithinTolerance(this.Value.LowTol)
                        ? low + " / " + low
                        : low + " / " + high;
                }
                // Low bound only: the upper side is open, e.g. "-0.002 / +∞".
                return low + " / +∞";
            }
        }
        #endregion Getters
    }
    #endregion

    #region Tolerance Double Angle
    /// <summary>
    /// Allows a DisplayDouble value to also track tolerances.
    /// </summary>
    public class DisplayToleranceDoubleAngle : DisplayTypeBase
    {
        /// <summary>
        /// Angle counterpart of DisplayToleranceDoubleLength. Its bounds are filled in display
        /// angle units by ToDisplayToleranceDoubleAngle and formatted with AngleDecimalsDisplayed.
        /// </summary>
        public readonly ToleranceDouble Value;

        public DisplayToleranceDoubleAngle(ToleranceDouble displayTolerance, IDisplayFormatter displayFormatter) : base(displayFormatter)
        { Value = displayTolerance; }

        #region Getters
        public string DisplayHigh
        {
            get
            {
                return DisplayTypeBase.GetFormattedString(Value.HighTol, this.DisplayFormatter.AngleDecimalsDisplayed,
                    this.DisplayFormatter.RoundingMode);
            }
        }

        public string DisplayLow
        {
            get
            {
                return DisplayTypeBase.GetFormattedString(Value.LowTol, this.DisplayFormatter.AngleDecimalsDisplayed,
                    this.DisplayFormatter.RoundingMode);
            }
        }

        public string DisplayValue
        {
            get
            {
                // Uses the same case order as the length version: none in use, high only,
                // symmetric, equal, both, low only. The two getters must be changed together or
                // length and angle tolerances will read differently.
                if (!this.Value.UseHigh && !this.Value.UseLow) return DisplayTypeBase.NullText;
                var high = !(this.Value.HighTol > 0) ? (this.DisplayHigh ?? "") : "+" + this.DisplayHigh;
                if (this.Value.UseHigh && !this.Value.UseLow)
                {
                    return this.Value is ToleranceDoubleHighOnly ? this.DisplayHigh ?? "" : "-∞ / " + high;
                }
                var low = !(this.Value.LowTol > 0) ? (this.DisplayLow ?? "") : "+" + this.DisplayLow;
                if (this.Value.UseHigh)
                {
                    if (this.Value.HighTol.IsEqualWithinTolerance(-1.0 * this.Value.LowTol))
                        return "± " + this.DisplayHigh;
                    return this.Value.HighTol.IsEqualWithinTolerance(this.Value.LowTol)
                        ? low + " / " + low
                        : low + " / " + high;
                }
                return low + " / +∞";
            }
        }
        #endregion Getters
    }
    #endregion

    #region DisplayConverter class
    /// <summary>
    /// Converts values between the building units and frame and the display units and working frame.
    /// </summary>
    [Serializable]
    public class DisplayConverter
    {
        /// <summary>
        /// Supplies the target units through its UnitsProfile, and it is handed to every Display*
        /// value this class builds. Conversions read it at call time, so replacing it changes the
        /// results of later calls.
        /// </summary>
        private IDisplayFormatter displayFormatter;

        /// <summary>
        /// Gets or sets the display formatter.
        /// </summary>
        /// <value>The display formatter.</value>
        public IDisplayFormatter DisplayFormatter
        {
            get { return this.displayFormatter; }
            set { this.displayFormatter = value; }
        }

        /// <summary>
        /// The frame that frame-based conversions use when the caller gives no frame. The
        /// constructor starts it as a new FrameToy named Strings.World. Setting it to null makes
        /// WorkingFrame and WorkingFrameRef throw a NullReferenceException.
        /// </summary>
        private FrameToy workingFrameToy;

        /// <summary>
        /// Gets or sets the working frame toy, which is the currently selected frame to reference Positions against.
        /// </summary>
        /// <value>The Toy for the Working Frame</value>
        public FrameToy WorkingFrameToy
        {
            get { return this.workingFrameToy; }
            set { this.workingFrameToy = value; }
        }

        /// <summary>
        /// Gets the working frame.
        /// </summary>
        /// <value>The working frame.</value>
        public NTransform WorkingFrame
        {
            get { return this.WorkingFrameToy.Frame; }
        }

        /// <summary>
        /// A reference to the working frame.
        /// </summary>
        /// <value>The working frame reference.</value>
        public NTransform WorkingFrameRef
        {
            // Every overload without a frame argument reads this on each call, so it always
            // reflects the FrameToy currently assigned.
            get { return this.WorkingFrameToy.GetFrameRef(); }
        }

        /// <summary>
        /// Source units for every building value. Only the constructor assigns it, through the
        /// private setter, so it stays fixed for the converter's lifetime.
        /// </summary>
        private UnitsProfile buildingUnits;
        public UnitsProfile BuildingUnits
        {
            get { return this.buildingUnits; }
            private set { this.buildingUnits = value; }
        }

        #region Simple double conversions

        public DisplayUnitless ToDisplayUnitless(double? buildingUnitless)
        {
            // Unitless, percentage and scale values carry no unit, so the number passes through
            // unchanged. A null input gives an empty display value.
            if (buildingUnitless != null) return new DisplayUnitless((double) buildingUnitless, this.DisplayFormatter);
            return new DisplayUnitless(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayUnitless buildingUnitless)
        {
            // An empty display value comes back as 0, so a null that goes through
            // ToDisplayUnitless and then ToBuilding returns 0, not null. The percentage and scale
            // pairs below behave the same way.
            return buildingUnitless.Value.GetValueOrDefault();
        }



        public DisplayPercentage ToDisplayPercentage(double? buildingPercentage)
        {
            if (buildingPercentage != null) return new DisplayPercentage((double) buildingPercentage, this.DisplayFormatter);
            return new DisplayPercentage(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayPercentage buildingPercentage)
        {
            return buildingPercentage.Value.GetValueOrDefault();
        }



        public DisplayScale ToDisplayScale(double? buildingScale)
        {
            if (buildingScale != null) return new DisplayScale((double) buildingScale, this.DisplayFormatter);
            return new DisplayScale(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayScale displayScale)
        {
            return displayScale.Value.GetValueOrDefault();
        }


        /// <summary>
        /// Converts a building time value to a display time value.
        /// </summary>
        /// <param name="buildingTime">The building time.</param>
        /// <returns></returns>
        public DisplayTime ToDisplayTime(double? buildingTime)
        {
            // Converts from the time units in BuildingUnits to the formatter's time units. A null
            // input gives an empty DisplayTime.
            if (buildingTime != null)
                return new DisplayTime(
                    UnitOfTime.Convert((double)buildingTime, this.BuildingUnits, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayTime(this.DisplayFormatter);
        }

        /// <summary>
        /// Converts a building time value to a display time value.
        /// </summary>
        /// <param name="buildingTime">The building time.</param>
        /// <param name="fromProfile">The UnitsProfile that the building time value was stored in.</param>
        public DisplayTime ToDisplayTimeFromProfile(double? buildingTime, UnitsProfile fromProfile)
        {
            // Same as ToDisplayTime, except the caller names the source profile. Use it for values
            // not stored in BuildingUnits; the target is still the formatter's profile.
            if (buildingTime != null)
                return new DisplayTime(
                    UnitOfTime.Convert((double)buildingTime, fromProfile, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayTime(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayTime displayTime)
        {
            // Reverses ToDisplayTime by converting from the formatter's units into BuildingUnits.
            // An empty value gives 0.
            return displayTime.Value != null ? UnitOfTime.Convert((double)displayTime.Value, this.DisplayFormatter.UnitsProfile, this.BuildingUnits) : 0;
        }

        /// <summary>
        /// Converts a display value to a (raw double) value in the units of the given profile.
        /// </summary>
        /// <param name="displayTime">The display time.</param>
        /// <param name="toProfile">To profile.</param>
        /// <returns></returns>
        public double ToProfileFromDisplay(DisplayTime displayTime, UnitsProfile toProfile)
        {
            // Pairs with ToDisplayTimeFromProfile: it converts into the caller's toProfile instead
            // of BuildingUnits. An empty value gives 0.
            return displayTime.Value != null ? UnitOfTime.Convert((double)displayTime.Value, this.DisplayFormatter.UnitsProfile, toProfile) : 0;
        }


        /// <summary>
        /// Plain length scalar: only the units change, with no frame step. ToDisplay(NVector) also
        /// applies the working frame.
        /// </summary>
        public DisplayLength ToDisplay(double? buildingLength)
        {
            if (buildingLength != null)
                return new DisplayLength(
                    UnitOfLength.Convert((double)buildingLength, this.BuildingUnits, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayLength(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayLength displayLength)
        {
            // Converts from display length units back to BuildingUnits. An empty value yields 0
            // rather than null.
            return displayLength.Value != null ? UnitOfLength.Convert((double)displayLength.Value, this.DisplayFormatter.UnitsProfile, this.BuildingUnits) : 0;
        }



        public DisplayAngle ToDisplayAngle(double? buildingAngle)
        {
            // Angles are converted between the angle units of the two profiles. A null input gives
            // an empty DisplayAngle.
            if (buildingAngle != null)
                return new DisplayAngle(
                    UnitOfAngle.Convert((double)buildingAngle, this.BuildingUnits, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayAngle(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayAngle displayAngle)
        {
            return displayAngle.Value != null ? UnitOfAngle.Convert((double)displayAngle.Value, this.DisplayFormatter.UnitsProfile, this.BuildingUnits) : 0;
        }



        /// <summary>
        /// Converts a building temperature value to a display temperature value.
        /// </summary>
        /// <param name="buildingTemperature">The building temperature.</param>
        /// <returns></returns>
        public DisplayTemperature ToDisplayTemperature(double? buildingTemperature)
        {
            // Temperature goes through UnitOfTemperature.Convert on the value itself, like the
            // other scalars, from BuildingUnits to the formatter's profile.
            if (buildingTemperature != null)
                return new DisplayTemperature(
                    UnitOfTemperature.Convert((double)buildingTemperature, this.BuildingUnits, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayTemperature(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayTemperature displayTemperature)
        {
            return displayTemperature.Value != null ? UnitOfTemperature.Convert((double)displayTemperature.Value, this.DisplayFormatter.UnitsProfile, this.BuildingUnits) : 0;
        }


        /// <summary>
        /// Converts a building pressure value to a display pressure value.
        /// </summary>
        /// <param name="buildingPressure">The building pressure.</param>
        /// <returns></returns>
        public DisplayPressure ToDisplayPressure(double? buildingPressure)
        {
            // Pressure follows the same pattern as temperature. A null input gives an empty
            // DisplayPressure.
            if (buildingPressure != null)
                return new DisplayPressure(
                    UnitOfPressure.Convert((double)buildingPressure, this.BuildingUnits, this.DisplayFormatter.UnitsProfile),
                    this.DisplayFormatter);
            return new DisplayPressure(this.DisplayFormatter);
        }

        public double ToBuilding(DisplayPressure displayPressure)
        {
            // Converts from display pressure units back to BuildingUnits. An empty value returns
            // 0.
            return displayPressure.Value != null ? UnitOfPressure.Convert((double)displayPressure.Value, this.DisplayFormatter.UnitsProfile, this.BuildingUnits) : 0;
        }

        #endregion Simple Double conversions

        #region Coordinate (Position) Conversion
        /// <summary>
        /// Converts to display. NOTE - if buildingCoordinate is null, the function returns a DisplayValue with a null value
        /// </summary>
        /// <param name="buildingCoordinate">The building coordinate.</param>
        /// <returns></returns>
        public DisplayCoordinate ToDisplay(NVector buildingCoordinate)
        {
            // Uses the current working frame. The two-argument overload handles a null coordinate.
            return this.ToDisplay(this.WorkingFrameRef, buildingCoordinate);
        }
        /// <summary>
        /// Converts to display. NOTE - if buildingCoordinate is null, the function returns a DisplayValue with a null value
        /// </summary>
        /// <param name="buildingframeOfRef">The buildingframe of ref.</param>
        /// <param name="buildingCoordinate">The building coordinate.</param>
        /// <returns></returns>
        public DisplayCoordinate ToDisplay(NTransform buildingframeOfRef, NVector buildingCoordinate)
        {
            // A null coordinate gives an empty DisplayCoordinate before any frame or unit work is
            // done.
            if (buildingCoordinate == null) return new DisplayCoordinate(this.DisplayFormatter);
            // This factor goes from building to display length units. ToBuilding asks for the
            // reverse direction.
            var linearFactor = UnitOfLength.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            // The frame multiply is applied to the building-unit value first, and the length
            // factor is applied afterwards. With a factor of 2, a point that lands at (1,2,3) in
            // the frame becomes (2,4,6).
            var displayPos = ((!buildingframeOfRef)*buildingCoordinate)*linearFactor;
            return new DisplayCoordinate(displayPos, this.DisplayFormatter); ;
        }

        /// <summary>
        /// Converts to building.
        /// </summary>
        /// <param name="displayCoordinate">The display coordinate.</param>
        /// <returns></returns>
        public NVector ToBuilding(DisplayCoordinate displayCoordinate)
        {
            // Reverse direction: the factor goes from display to building units.
            var linearFactor = UnitOfLength.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            // Scales first and then multiplies by the plain WorkingFrameRef, the opposite order to
            // ToDisplay, which uses the ! form of the frame. A value displayed against some other
            // frame is still brought back through the working frame.
            return this.WorkingFrameRef*(displayCoordinate.Value * linearFactor);
        }
        #endregion

        #region Vector Conversion
        public DisplayFreeVector ToDisplay(NFreeVector buildingFreeVector)
        {
            return this.ToDisplay(this.WorkingFrameRef, buildingFreeVector);
        }

        public DisplayFreeVector ToDisplay(NTransform buildingframeOfRef, NFreeVector buildingFreeVector)
        {
            // Same steps as the coordinate overload: a null check, then the frame, then the length
            // factor. The product is rewrapped as an NFreeVector.
            if (buildingFreeVector == null) return new DisplayFreeVector(this.DisplayFormatter);
            var linearFactor = UnitOfLength.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            var displayPos = ((!buildingframeOfRef) * buildingFreeVector) * linearFactor;
            return new DisplayFreeVector(new NFreeVector(displayPos), this.DisplayFormatter);
        }

        public NFreeVector ToBuilding(DisplayFreeVector displayFreeVector)
        {
            var linearFactor = UnitOfLength.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);

            // Scales in display space, turns the result into a free vector, and only then applies
            // the working frame.
            var freeVector = (displayFreeVector.Value*linearFactor).ToFreeVector();
            return this.WorkingFrameRef * freeVector;
        }


        public DisplayLengthVector ToDisplayLengthVector(NVector buildingLengthVector)
        {
            // Unlike ToDisplay(NVector), this applies no frame step: the vector is only resized
            // into display units on the building axes.
            if (buildingLengthVector == null) return new DisplayLengthVector(this.DisplayFormatter);
            var linearFactor = UnitOfLength.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            return new DisplayLengthVector(buildingLengthVector * linearFactor, this.DisplayFormatter);
        }

        public NVector ToBuilding(DisplayLengthVector displayLengthVector)
        {
            var linearFactor = UnitOfLength.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            // Inverse of ToDisplayLengthVector: it scales only and applies no frame.
            return displayLengthVector.Value * linearFactor;
        }


        public DisplayUnitVector ToDisplay(NUnitVector buildingUnitVector)
        {
            return this.ToDisplay(this.WorkingFrameRef, buildingUnitVector);
        }

        public DisplayUnitVector ToDisplay(NTransform buildingframeOfRef, NUnitVector buildingUnitVector)
        {
            // Unit vectors get no length factor, only the frame step. The cast to NFreeVector
            // makes the frame multiply apply, and the result is rewrapped as an NUnitVector. A
            // null input gives an empty display value.
            return buildingUnitVector == null ? new DisplayUnitVector(this.DisplayFormatter) : new DisplayUnitVector(new NUnitVector((!buildingframeOfRef) * (NFreeVector)buildingUnitVector), this.DisplayFormatter);
        }

        public NUnitVector ToBuilding(DisplayUnitVector displayUnitVector)
        {
            // Maps back through the working frame and rewraps the product as an NUnitVector. As
            // with the display direction, no unit scaling is applied.
            return new NUnitVector(this.WorkingFrameRef * (NFreeVector)displayUnitVector.Value);
        }
        #endregion

        #region Angle Conversion

        #region NProjectedAngles
        public DisplayProjectedAngles ToDisplayProjectedAngles(NFreeVector buildingDirection)
        {
            return this.ToDisplayProjectedAngles(this.WorkingFrameRef, buildingDirection);
        }

        public DisplayProjectedAngles ToDisplayProjectedAngles(NTransform buildingframeOfRef, NFreeVector buildingDirection)
        {
            if (buildingDirection == null) return new DisplayProjectedAngles(this.DisplayFormatter);
            // Unary ! binds tighter than *, so this is (!frame) * direction, matching the other
            // ToDisplay overloads. The false argument is passed to NProjectedAngles as is.
            var buildingAngles = new NProjectedAngles(!buildingframeOfRef * buildingDirection, false);
            // Convert changes the angles in place from building to display angle units, and its
            // return value is not used.
            buildingAngles.Convert(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            return new DisplayProjectedAngles(buildingAngles, this.DisplayFormatter);
        }
        #endregion NProjectedAngles

        #region NTransform angles
        /// <summary>
        /// Converts to display. NOTE - if buildingTransform is null, the function returns a DisplayValue with a null value
        /// </summary>
        /// <param name="buildingTransform">The building transform.</param>
        /// <returns></returns>
        public DisplayTransform ToDisplay(NTransform buildingTransform)
        {
            // Uses the current working frame. The two-argument overload returns an empty value for
            // a null transform.
            return this.ToDisplay(this.WorkingFrameRef, buildingTransform);
        }

        /// <summary>
        /// Converts to display. NOTE - if buildingTransform is null, the function returns a DisplayValue with a null value
        /// </summary>
        /// <param name="buildingframeOfRef">The buildingframe of ref.</param>
        /// <param name="buildingTransform">The building transform.</param>
        /// <returns></returns>
        public DisplayTransform ToDisplay(NTransform buildingframeOfRef, NTransform buildingTransform)
        {
            if (buildingTransform == null) return new DisplayTransform(this.DisplayFormatter);
            var linearFactor = UnitOfLength.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            // The frame step runs in building units, the same order as the coordinate conversion.
            var buildingPos = !buildingframeOfRef * buildingTransform;
            // Works on a new NTransform built from the product, so the in-place ScaleTranslation
            // call that follows alters only that object.
            var displayPos = new NTransform(buildingPos);
            // Only the length factor is applied, through ScaleTranslation. This method does no
            // angle-unit conversion.
            displayPos.ScaleTranslation(linearFactor);
            return new DisplayTransform(displayPos, this.DisplayFormatter);
        }

        /// <summary>
        /// Converts to building.
        /// </summary>
        /// <param name="displayTransform">The display transform.</param>
        /// <returns></returns>
        public NTransform ToBuilding(DisplayTransform displayTransform)
        {
            var linearFactor = UnitOfLength.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            // The copy keeps the in-place ScaleTranslation from changing the transform that
            // displayTransform holds.
            var displayPos = displayTransform.Value.MakeCopy();
            displayPos.ScaleTranslation(linearFactor);
            // Applies the working frame after scaling, mirroring ToDisplay in reverse, and wraps
            // the result in a new NTransform.
            return new NTransform(this.WorkingFrameRef * displayPos);
        }


        #endregion NTransform angles

        #region NAngleVectors
        /// <summary>
        /// Converts to display. NOTE - if buildingAngleVector is null, the function returns a DisplayValue with a null value
        /// </summary>
        /// <param name="buildingAngleVector">The building angle vector.</param>
        /// <returns></returns>
        public DisplayAngleVector ToDisplay(NAngleVector buildingAngleVector)
        {
            if (buildingAngleVector == null) return new DisplayAngleVector(this.DisplayFormatter);
            // Angle vectors get no frame step. The copy keeps the in-place Convert from altering
            // the caller's vector.
            var displayAngles = buildingAngleVector.MakeCopy();
            displayAngles.Convert(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            return new DisplayAngleVector(displayAngles, this.DisplayFormatter);
        }

        /// <summary>
        /// Converts to building.
        /// </summary>
        /// <param name="displayAngleVector">The display angle vector.</param>
        /// <returns></returns>
        public NAngleVector ToBuilding(DisplayAngleVector displayAngleVector)
        {
            // Copies first for the same reason, then converts from display to building angle
            // units.
            var buildingAngles = displayAngleVector.Value.MakeCopy();
            buildingAngles.Convert(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            return buildingAngles;
        }
        #endregion NAngleVectors
        #endregion Angle Conversion

        #region Inspection Conversion

        #region TolerancedInspectionCriteria conversions

        public DisplayTolerancedCriteriaDouble ToDisplay(TolerancedCriteriaDouble buildingCriteria)
        {
            // Dispatches on the runtime type. Because the as cast gives the argument a more
            // specific static type, the call binds to the specific overload rather than recursing.
            // A null input or any other subtype returns null, because is is false for null.
            if (buildingCriteria is TolerancedCriteriaLength) return this.ToDisplay(buildingCriteria as TolerancedCriteriaLength);
            if (buildingCriteria is TolerancedCriteriaAngle) return this.ToDisplay(buildingCriteria as TolerancedCriteriaAngle);
            return null;
        }

        public TolerancedCriteriaDouble ToBuilding(DisplayTolerancedCriteriaDouble displayCriteria)
        {
            // Same dispatch in the building direction. A null input or an unmatched subtype
            // returns null.
            if (displayCriteria is DisplayTolerancedCriteriaLength) return this.ToBuilding(displayCriteria as DisplayTolerancedCriteriaLength);
            if (displayCriteria is DisplayTolerancedCriteriaAngle) return this.ToBuilding(displayCriteria as DisplayTolerancedCriteriaAngle);
            return null;
        }

        public DisplayTolerancedCriteriaLength ToDisplay(TolerancedCriteriaLength buildingCriteria)
        {
            // The empty display is created first so that a null input can return it at once.
            var display = new DisplayTolerancedCriteriaLength(this.DisplayFormatter);
            if (buildingCriteria == null) return display;
            var linearFactor = UnitOfLength.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            // The criteria are copied before scaling, so Scale never touches the caller's
            // criteria.
            display.Value = buildingCriteria.MakeCopy();
            display.Value.Scale(linearFactor);
            return display;
        }

        public TolerancedCriteriaLength ToBuilding(DisplayTolerancedCriteriaLength displayCriteria)
        {
            var buildingCriteria = new TolerancedCriteriaLength();
            // A null display input yields a default-constructed criteria object, not null.
            if (displayCriteria == null) return buildingCriteria;
            var linearFactor = UnitOfLength.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            // The cast throws InvalidCastException if MakeCopy does not return a
            // TolerancedCriteriaLength.
            buildingCriteria = (TolerancedCriteriaLength)displayCriteria.Value.MakeCopy();
            buildingCriteria.Scale(linearFactor);
            return buildingCriteria;
        }

        public DisplayTolerancedCriteriaAngle ToDisplay(TolerancedCriteriaAngle buildingCriteria)
        {
            var display = new DisplayTolerancedCriteriaAngle(this.DisplayFormatter);
            if (buildingCriteria == null) return display;
            // Angle criteria are scaled by the angle-unit factor instead of the length factor,
            // with the same copy-then-scale steps.
            var angleFactor = UnitOfAngle.GetConversionFactor(this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            display.Value = buildingCriteria.MakeCopy();
            display.Value.Scale(angleFactor);
            return display;
        }

        public TolerancedCriteriaAngle ToBuilding(DisplayTolerancedCriteriaAngle displayCriteria)
        {
            var buildingCriteria = new TolerancedCriteriaAngle();
            if (displayCriteria == null) return buildingCriteria;
            // Same steps in reverse, using the display-to-building angle factor.
            var angleFactor = UnitOfAngle.GetConversionFactor(this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            buildingCriteria = (TolerancedCriteriaAngle)displayCriteria.Value.MakeCopy();
            buildingCriteria.Scale(angleFactor);
            return buildingCriteria;
        }
        #endregion TolerancedInspectionCriteria conversions

        #region Tolerance conversions
        public DisplayToleranceDoubleLength ToDisplayToleranceDoubleLength(ToleranceDouble buildingToleranceLength)
        {
            // Converts both bounds from building to display length units before any copy is made.
            var lowTol = UnitOfLength.Convert(buildingToleranceLength.LowTol, this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            var highTol = UnitOfLength.Convert(buildingToleranceLength.HighTol, this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            // Writing the converted bounds into a copy leaves the caller's ToleranceDouble
            // unchanged and keeps whatever else MakeCopy carries over.
            var copy = buildingToleranceLength.MakeCopy();
            copy.HighTol = highTol;
            copy.LowTol = lowTol;
            return new DisplayToleranceDoubleLength(copy, this.DisplayFormatter);
        }

        public ToleranceDouble ToBuilding(DisplayToleranceDoubleLength displayToleranceLength)
        {
            // Copies first, then reads the copy's bounds, converts them into BuildingUnits and
            // writes them back.
            var copy = displayToleranceLength.Value.MakeCopy();
            var lowTol = UnitOfLength.Convert(copy.LowTol, this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            var highTol = UnitOfLength.Convert(copy.HighTol, this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            copy.LowTol = lowTol;
            copy.HighTol = highTol;
            return copy;
        }

        public DisplayToleranceDoubleAngle ToDisplayToleranceDoubleAngle(ToleranceDouble buildingToleranceAngle)
        {
            // Angle version of the same steps, using UnitOfAngle.Convert.
            var lowTol = UnitOfAngle.Convert(buildingToleranceAngle.LowTol, this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            var highTol = UnitOfAngle.Convert(buildingToleranceAngle.HighTol, this.BuildingUnits, this.DisplayFormatter.UnitsProfile);
            var copy = buildingToleranceAngle.MakeCopy();
            copy.HighTol = highTol;
            copy.LowTol = lowTol;
            return new DisplayToleranceDoubleAngle(copy, this.DisplayFormatter);
        }

        public ToleranceDouble ToBuilding(DisplayToleranceDoubleAngle displayToleranceAngle)
        {
            // Converts the copied bounds from display angle units back to BuildingUnits.
            var copy = displayToleranceAngle.Value.MakeCopy();
            var lowTol = UnitOfAngle.Convert(copy.LowTol, this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            var highTol = UnitOfAngle.Convert(copy.HighTol, this.DisplayFormatter.UnitsProfile, this.BuildingUnits);
            copy.LowTol = lowTol;
            copy.HighTol = highTol;
            return copy;
        }
        #endregion

        #endregion Inspection Conversion

        /// <summary>
        /// If baseUnits is omitted or null, building values are taken to be in degrees, inches,
        /// Fahrenheit, PSI and seconds. The formatter is stored as given, not copied, so later
        /// changes to it show up in every conversion.
        /// </summary>
        public DisplayConverter(IDisplayFormatter displayFormatter, UnitsProfile baseUnits = null)
        {
            this.DisplayFormatter = displayFormatter;
            // Creates the working frame here, so the overloads that default to WorkingFrameRef
            // work straight after construction.
            this.WorkingFrameToy = new FrameToy { Name = Strings.World};
            if (baseUnits == null)
            {
                this.BuildingUnits = new UnitsProfile
                {
                    AngleUnits = UnitOfAngle.UnitType.Degree,
                    LengthUnits = UnitOfLength.UnitType.Inch,
                    TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit,
                    PressureUnits = UnitOfPressure.UnitType.PSI,
                    TimeUnits = UnitOfTime.UnitType.Seconds
                };
            }
            else
                this.BuildingUnits = baseUnits;
        }
    }
    #endregion DisplayConverter
}
