/*
 * Wraps raw numbers, vectors, transforms and angle triples in display objects that turn them into
 * fixed-decimal strings. Each wrapper gets an IDisplayFormatter at construction and keeps a Value
 * that may be null. Its Display properties return an empty string for a null Value. Otherwise they
 * pass the number to the shared GetFormattedString, with the formatter's decimal count for that
 * kind of quantity and its rounding mode. Vector and angle wrappers build "(x, y, z)" text from
 * their per-axis properties. The transform wrapper also sends each rotation through a
 * caller-supplied DisplayConverter before formatting it.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.Data.Metrology
{     

    /// <summary>
    /// Shared base that gives every display wrapper the formatter supplying decimal counts and the
    /// rounding mode. The formatter has no setter, so it is fixed for the wrapper's lifetime.
    /// </summary>
    public abstract class DisplayTypeBase
    {
        protected IDisplayFormatter DisplayFormatter { get; }

        /// <summary>
        /// The formatter is stored as given. Display properties read its decimal counts and
        /// rounding mode on every call instead of copying them here, so its settings at format time
        /// are the ones that apply.
        /// </summary>
        protected DisplayTypeBase(IDisplayFormatter displayFormatter)
        {
            DisplayFormatter = displayFormatter;
        }

        /// <summary>
        /// This is used to mitigate the floating point rounding issues (I.E. 0.03999999999999 rounding to 0.3 instead of 0.04)
        /// </summary>
        public static string GetFormattedString(double value, int digits, MidpointRounding roudingMode)
        {
            // Rounds with the requested midpoint mode, then fixes the digit count with the "F"
            // format, so the text always has exactly that many decimals. For example, 0.125 with 2
            // digits gives "0.13" under AwayFromZero and "0.12" under ToEven. Math.Round throws
            // for digits outside 0 to 15. The text uses the current culture's decimal separator
            // because no format provider is passed.
            return Math.Round(value, digits, roudingMode).ToString($"F{digits}");
        }

        /// <summary>
        /// Shared placeholder text; the Display properties in this file return an empty string for
        /// a missing value, not this text.
        /// </summary>
        public static string NullText => "---";


    }

    /// <summary>
    /// Scale factor wrapper, formatted with the formatter's scale decimal count.
    /// </summary>
    public class DisplayScale : DisplayTypeBase
    {
        public double? Value;

        public DisplayScale(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayScale(double displayScale, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayScale;
        }

        public string DisplayValue
        {
            get
            {
                // The pattern match checks for null and unwraps the double in one step, so no
                // nullable .Value access can throw here.
                if (Value is double scale)
                {
                    return GetFormattedString(scale, DisplayFormatter.ScaleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Plain number with no unit, formatted with the unitless decimal count, the same count
    /// DisplayTolerancedCriteriaDouble uses by default.
    /// </summary>
    public class DisplayUnitless : DisplayTypeBase
    {
        public double? Value;
        public DisplayUnitless(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayUnitless(double displayUnitless, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayUnitless;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double unitless)
                {
                    return GetFormattedString(unitless, DisplayFormatter.UnitlessDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    public class DisplayPercentage : DisplayTypeBase
    {
        public double? Value;
        public DisplayPercentage(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayPercentage(double displayPercentage, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayPercentage;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double percentage)
                {
                    // Always rounded to a whole number, whatever the formatter's decimal settings
                    // are; 12.5 becomes "12" under ToEven and "13" under AwayFromZero. The number
                    // is printed as stored: nothing here multiplies it by 100 or adds a percent
                    // sign.
                    return GetFormattedString(percentage, 0, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Time wrapper, formatted with the formatter's time decimal count.
    /// </summary>
    public class DisplayTime : DisplayTypeBase
    {
        public double? Value = null;
        public DisplayTime(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayTime(double displayTime, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayTime;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double time)
                {
                    return GetFormattedString(time, DisplayFormatter.TimeDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Length wrapper, formatted with the formatter's length decimal count, the same count the
    /// vector and transform translation fields use.
    /// </summary>
    public class DisplayLength : DisplayTypeBase
    {
        public double? Value = null;

        public DisplayLength(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayLength(double displayLength, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayLength;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double length)
                {
                    return GetFormattedString(length, DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Temperature wrapper, formatted with the formatter's temperature decimal count.
    /// </summary>
    public class DisplayTemperature : DisplayTypeBase
    {
        public double? Value = null;

        public DisplayTemperature(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayTemperature(double displayTemperature, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayTemperature;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double temperature)
                {
                    return GetFormattedString(temperature, DisplayFormatter.TemperatureDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Pressure wrapper, formatted with the formatter's pressure decimal count.
    /// </summary>
    public class DisplayPressure : DisplayTypeBase
    {
        public double? Value;

        public DisplayPressure(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayPressure(double displayTemperature, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayTemperature;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double pressure)
                {
                    return GetFormattedString(pressure, DisplayFormatter.PressureDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Single angle wrapper. The number is formatted as stored with the angle decimal count; no
    /// unit conversion happens here, unlike the rotations in DisplayTransform.
    /// </summary>
    public class DisplayAngle : DisplayTypeBase
    {
        public double? Value;
        public DisplayAngle(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }
        public DisplayAngle(double displayAngle, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayAngle;
        }

        public string DisplayValue
        {
            get
            {
                if (Value is double angle)
                {
                    return GetFormattedString(angle, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }

                return string.Empty;
            }
        }
    }

    //Designed to the purpose of giving a DisplayVector which is associated with measured value on the back-end
    public abstract class DisplayVectorBase<TVector> : DisplayTypeBase
        where TVector : GARSALIA.Core.NVector
    {
        /// <summary>
        /// The constraint on TVector guarantees x, y, z and Length() on Value. The base constructor
        /// leaves Value null until a subclass constructor assigns it.
        /// </summary>
        public TVector Value;
        protected DisplayVectorBase(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public string DisplayValue
        {
            // When Value is null each axis part is empty, so this gives "(, , )" rather than an
            // empty string.
            get { return "(" + DisplayValueX + ", " + DisplayValueY + ", " + DisplayValueZ + ")"; }
        }

        public string DisplayValueX
        {
            get
            {
                if (Value != null)
                {
                    // All three axes and the magnitude use the length decimal count. This holds
                    // for every subclass, including the unit-vector wrapper.
                    return GetFormattedString(Value.x, DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueY
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.y, DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueZ
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.z, DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueMag
        {
            get
            {
                if (Value != null)
                {
                    // Formats the result of Value.Length() with the same length decimals as the
                    // components.
                    return GetFormattedString(Value.Length(), DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

    }

    /// <summary>
    /// Coordinate wrapper over a plain NVector; it adds only a constructor that sets Value.
    /// </summary>
    public class DisplayCoordinate : DisplayVectorBase<NVector>
    {
        public DisplayCoordinate(IDisplayFormatter displayFormatter) : base(displayFormatter) { }
        public DisplayCoordinate(NVector displayCoordinate, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayCoordinate;
        }
    }



    /// <summary>
    /// Shows the translation part of a transform with length decimals. The fixed-angle rotations
    /// are formatted only after the caller's converter has turned them into display angles.
    /// </summary>
    public class DisplayTransform : DisplayTypeBase
    {
        public NTransform Value;
        public DisplayTransform(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayTransform(NTransform displayTransform, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayTransform;
        }

        public string DisplayValueX
        {
            get
            {
                if (Value != null)
                {
                    // Each translation axis comes from its own GetTranslation call on the
                    // transform.
                    return GetFormattedString(Value.GetTranslationX(), DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueY
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.GetTranslationY(), DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueZ
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.GetTranslationZ(), DisplayFormatter.LengthDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The converter is passed on each call rather than stored. The rX rotation goes through
        /// ToDisplayAngle and is formatted only when the returned value has a number. An empty
        /// string therefore covers both a null transform and a conversion that yields no value.
        /// </summary>
        public string DisplayValueFixedAngleRx(DisplayConverter converter)
        {
            if (Value == null)
            {
                return string.Empty;
            }

            double valueToConvert = Value.GetRotation().rX;
            var convertToAngle = converter.ToDisplayAngle(valueToConvert).Value;
            if (convertToAngle.HasValue)
            {
                return GetFormattedString((double)convertToAngle.Value, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same steps as the Rx method, using the rY rotation component.
        /// </summary>
        public string DisplayValueFixedAngleRy(DisplayConverter converter)
        {
            if (Value == null)
            {
                return string.Empty;
            }
            double valueToConvert = Value.GetRotation().rY;
            var convertToAngle = converter.ToDisplayAngle(valueToConvert).Value;
            if (convertToAngle.HasValue)
            {
                return GetFormattedString((double)convertToAngle.Value, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same steps as the Rx method, using the rZ rotation component.
        /// </summary>
        public string DisplayValueFixedAngleRz(DisplayConverter converter)
        {
            if (Value == null)
            {
                return string.Empty;
            }
            double valueToConvert = Value.GetRotation().rZ;
            var convertToAngle = converter.ToDisplayAngle(valueToConvert).Value;
            if (convertToAngle.HasValue)
            {
                return GetFormattedString((double)convertToAngle.Value, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Angle triple wrapper. Its components are formatted as stored with angle decimals and no
    /// converter, unlike the rotation methods of DisplayTransform.
    /// </summary>
    public class DisplayAngleVector : DisplayTypeBase
    {
        public NAngleVector Value;
        public DisplayAngleVector(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }
        public DisplayAngleVector(NAngleVector displayAngleVector, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayAngleVector;
        }

        public string DisplayValue
        {
            get
            {
                // A null Value gives "(, , )" because each component property returns an empty
                // string.
                return "(" + DisplayValueFixedAngleRx + ", " + DisplayValueFixedAngleRy + ", " + DisplayValueFixedAngleRz + ")";
            }
        }

        public string DisplayValueFixedAngleRx
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rX, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueFixedAngleRy
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rY, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueFixedAngleRz
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rZ, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// A vector representing location in 3D space: it has units of length and may represent a signed vector
    /// </summary>
    public class DisplayFreeVector : DisplayVectorBase<NFreeVector>
    {
        /// <summary>
        /// A free vector is formatted like any other vector through the base, with length decimals
        /// on every axis and on the magnitude.
        /// </summary>
        public DisplayFreeVector(IDisplayFormatter displayFormatter) : base(displayFormatter) { }
        public DisplayFreeVector(NFreeVector displayFreeVector, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayFreeVector;
        }
    }

    /// <summary>
    /// Length vector.
    /// </summary>
    public class DisplayLengthVector : DisplayVectorBase<NVector>
    {
        public DisplayLengthVector(IDisplayFormatter displayFormatter) : base(displayFormatter) { }
        public DisplayLengthVector(NVector displayLengthVector, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayLengthVector;
        }
    }

    /// <summary>
    /// Unitless unit vector
    /// </summary>
    public class DisplayUnitVector : DisplayVectorBase<NUnitVector>
    {
        /// <summary>
        /// Unit vector components are also shown with the length decimal count, because the base
        /// class picks that count for every vector.
        /// </summary>
        public DisplayUnitVector(IDisplayFormatter displayFormatter) : base(displayFormatter) { }
        public DisplayUnitVector(NUnitVector displayUnitVector, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = displayUnitVector;
        }
    }

    public class DisplayProjectedAngles : DisplayTypeBase
    {
        /// <summary>
        /// Value is readonly here, unlike in the other wrappers, so it can only be set through a
        /// constructor.
        /// </summary>
        public readonly NProjectedAngles Value;

        public DisplayProjectedAngles(IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = null;
        }

        public DisplayProjectedAngles(NProjectedAngles dispProjectedAngles, IDisplayFormatter displayFormatter) : base(displayFormatter)
        {
            Value = dispProjectedAngles;
        }

        public string DisplayValue
        {
            get
            {
                // Components are formatted as stored with angle decimals; a null Value gives "(, ,
                // )".
                return "(" + DisplayValueRx + ", " + DisplayValueRy + ", " + DisplayValueRz + ")";
            }
        }

        public string DisplayValueRx
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rX, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueRy
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rY, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }

        public string DisplayValueRz
        {
            get
            {
                if (Value != null)
                {
                    return GetFormattedString(Value.rZ, DisplayFormatter.AngleDecimalsDisplayed, DisplayFormatter.RoundingMode);
                }
                return string.Empty;
            }
        }
    }

}
