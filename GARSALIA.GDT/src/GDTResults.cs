namespace GARSALIA.GDT
{
    using System;
    using GARSALIA.Core;

    /// <summary>
    /// Outcome of one evaluation: a pass/fail status, optional warning and error text, nullable
    /// numeric values and four transforms. Set copies every field, building new NTransform objects
    /// from those of the source, and Convert scales the result of MakeCopy. Scale multiplies the
    /// three numbers by the length factor and calls ScaleTranslation on each transform; the angle
    /// factor is not used. ToString and Dump report numbers and transforms only when the status is
    /// not Unknown, apart from AllowedTolerance, which ToString always shows.
    /// </summary>
    [System.Serializable]
    public class GDTResults
    {
        /// <summary>
        /// Unknown is the default value, so a new result keeps its details out of ToString and Dump
        /// until a status is set.
        /// </summary>
        public enum Status
        {
            Unknown,
            Pass,
            Fail,
        }
                        
        public Status OverallStatus { get; set; }
        
        public string WarningMessages { get; set; }
               
        public string ErrorMessages { get; set; }
                
        /// <summary>
        /// A null here prints as "null" and stays null through Scale.
        /// </summary>
        public double? AllowedTolerance { get; set; }
                
        public double? MeasuredDeviation { get; set; }

        public double? AmountOut { get; set; }

        public NTransform EvalTransform { get; set; }

        public NTransform EvalNominalDatum { get; set; }

        public NTransform EvalFitFromActualDatum { get; set; }

        public NTransform EvalActualDatum { get; set; }

        public GDTResults()
        {            
        }

        public GDTResults(GDTResults source)
        {
            Set(source);
        }

        public void Set(GDTResults source)
        {
            // A null source resets the status to Unknown and every other field to null.
            OverallStatus = source?.OverallStatus ?? Status.Unknown;
            WarningMessages = source?.WarningMessages;
            ErrorMessages = source?.ErrorMessages;
            AllowedTolerance = source?.AllowedTolerance;
            MeasuredDeviation = source?.MeasuredDeviation;
            AmountOut = source?.AmountOut;
            EvalTransform = source?.EvalTransform != null ? new NTransform(source.EvalTransform) : null;
            EvalNominalDatum = source?.EvalNominalDatum != null ? new NTransform(source.EvalNominalDatum) : null;
            EvalFitFromActualDatum = source?.EvalFitFromActualDatum != null ? new NTransform(source.EvalFitFromActualDatum) : null;
            EvalActualDatum = source?.EvalActualDatum != null ? new NTransform(source.EvalActualDatum) : null;            
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            var format = GDTBase.DoubleFormatString;
            // AllowedTolerance is written whatever the status, e.g. "OverallStatus: Unknown,
            // AllowedTolerance: null" for a new object.
            sb.Append($"OverallStatus: {OverallStatus}, AllowedTolerance: " + (AllowedTolerance?.ToString(format) ?? "null"));
            if (OverallStatus != Status.Unknown)
            {
                sb.Append($", MeasuredDeviation: " + (MeasuredDeviation?.ToString(format) ?? "null"));
                sb.Append($", AmountOut: " + (AmountOut?.ToString(format) ?? "null"));
                sb.Append($", EvalTransform: " + (EvalTransform?.ToString() ?? "null"));
                sb.Append($", EvalNominalDatum: " + (EvalNominalDatum?.ToString() ?? "null"));
                sb.Append($", EvalFitFromActualDatum: " + (EvalFitFromActualDatum?.ToString() ?? "null"));
                sb.Append($", EvalActualDatum: " + (EvalActualDatum?.ToString() ?? "null"));
            }

            // The C# literal "\\n" is a backslash followed by n, not a line break, so text holding
            // that two-character sequence is shown with ", " in its place.
            if (WarningMessages.HasElements())
            {
                sb.Append($", WarningMessages: " + WarningMessages.Replace("\\n", ", "));
            }

            if (ErrorMessages.HasElements())
            {
                sb.Append($", ErrorMessages: " + ErrorMessages.Replace("\\n", ", "));
            }

            return sb.ToString();
        }

        public GDTResults Convert(UnitsProfile from, UnitsProfile to)
        {
            var x = this.MakeCopy();

            // Equal profiles return the copy unchanged; otherwise both factors are looked up and
            // applied to the copy.
            if (from == to)
            {
                return x;
            }

            var sLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            var sAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);

            x.Scale(sLength, sAngle);
            return x;
        }

        /// <summary>
        /// With sLength = 2, AllowedTolerance 0.05 and AmountOut 0.01 become 0.1 and 0.02, while a
        /// null MeasuredDeviation stays null.
        /// </summary>
        public void Scale(double sLength, double sAngle)
        {
            if (AllowedTolerance != null)
            {
                AllowedTolerance *= sLength;
            }

            if (MeasuredDeviation != null)
            {
                MeasuredDeviation *= sLength;
            }

            if (AmountOut != null)
            {
                AmountOut *= sLength;
            }

            // Only ScaleTranslation is called on each transform, and nothing here applies sAngle.
            if (EvalTransform != null)
            {
                EvalTransform.ScaleTranslation(sLength);
            }

            if (EvalNominalDatum != null)
            {
                EvalNominalDatum.ScaleTranslation(sLength);
            }

            if (EvalFitFromActualDatum != null)
            {
                EvalFitFromActualDatum.ScaleTranslation(sLength);
            }

            if (EvalActualDatum != null)
            {
                EvalActualDatum.ScaleTranslation(sLength);
            }
        }        

        public void Dump(string indent, LogMethod logger)
        {
            var format = GDTBase.DoubleFormatString;
            logger($"{indent}{GetType().Name}");
            indent += "   ";
            logger($"{indent}" + string.Format("OverallStatus: {0}", OverallStatus));
            // With Unknown status, only the status line and any messages are logged.
            if (OverallStatus != Status.Unknown)
            {
                logger($"{indent}" + "AllowedTolerance: " + (AllowedTolerance?.ToString(format) ?? "null"));
                logger($"{indent}" + "MeasuredDeviation: " + (MeasuredDeviation?.ToString(format) ?? "null"));
                logger($"{indent}" + "AmountOut: " + (AmountOut?.ToString(format) ?? "null"));
                logger($"{indent}" + "EvalTransform: " + (EvalTransform?.ToString() ?? "null"));
                logger($"{indent}" + "EvalNominalDatum: " + (EvalNominalDatum?.ToString() ?? "null"));
                logger($"{indent}" + "EvalFitFromActualDatum: " + (EvalFitFromActualDatum?.ToString() ?? "null"));
                logger($"{indent}" + "EvalActualDatum: " + (EvalActualDatum?.ToString() ?? "null"));
            }

            if (WarningMessages.HasElements())
            {
                logger($"{indent}" + "WarningMessages: " + WarningMessages.Replace("\\n", ", "));
            }

            if (ErrorMessages.HasElements())
            {
                logger($"{indent}" + "ErrorMessages: " + ErrorMessages.Replace("\\n", ", "));
            }
        }        
    }    
}
