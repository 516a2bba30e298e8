/*
 * Evaluates GD&T checks with the PrizMetrik library. EvaluateGDT first fills in missing nominal
 * geometry on the caller's checks and aligns feature axes to the primary datum. It then converts
 * the checks into millimetres and degrees and passes them to EvaluateGDTPriz. That method builds
 * one PrizMetrik part, adds a feature and annotation for each check through SetupGDTCheckPriz, and
 * evaluates only the primary annotation under the chosen standard; the resulting status, deviation
 * and library messages are converted back to the caller's units. EvaluateSimpleFormCheck wraps a
 * bare list of measurements into a single check and sends it down the same path.
 */
using GdtAnalysis = PrizMetrik.GdtAnalysis;
using GdtAnalysisSupport = PrizMetrik.GdtAnalysisSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Composition;

using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Geometry;

using GARSALIA.GDT;

namespace GARSALIA.GDT.PrizMetrik
{
    /// <summary>
    /// GD&T analysis based on PrizMetrik.
    /// </summary>
    [Export(typeof(IGDTAnalysis))]
    [Shared]
    internal class PrizMetrikGDTAnalysis : IGDTAnalysis
    {
        //--> Static Constructor - BEGIN
        //--> Static Constructor - End

        //--> Public Enums - BEGIN
        //--> Public Enums - END


        //--> Private Enums - BEGIN
        private enum FeatureAxisType
        {
            /// <summary>
            /// Invalid is what GetFeatureAxisType returns for null and for any geometry type it
            /// does not list, and it makes the perpendicularity and parallelism alignment fail.
            /// </summary>
            Invalid = 0,
            Internal = 1,
            External = 2,
        }
        //--> Private Enums - END


        //--> Public Static Properties - Start
        public static string PrimaryCheckName { get; } = @"PrimaryCheckForEval";
        //--> Public Static Properties - End

        //--> Public Static Methods - BEGIN
        //--> Public Static Methods - End


        //--> Private Static Methods - BEGIN
        //--> Private Static Methods - End


        //--> Private Class Variables - BEGIN

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(@"PrizMetrikGDTAnalysis");

        /// <summary>
        /// Fixed units the PrizMetrik library works in: checks are converted into these before
        /// evaluation and results are converted back out of them afterwards. The value is set once
        /// in the constructor and only read after that.
        /// </summary>
        private UnitsProfile _prizMetrikUnitsProfile;

        //--> Private Class Variables - END

        //--> Public Class Properties - BEGIN
        //--> Public Class Properties - END


        //--> Protected Class Variables - BEGIN
        //--> Protected Class Variables - END


        #region Class Construction/Destruction - BEGIN
        public PrizMetrikGDTAnalysis()
        {
            _prizMetrikUnitsProfile = new UnitsProfile()
            {
                AngleUnits = UnitOfAngle.UnitType.Degree,
                LengthUnits = UnitOfLength.UnitType.Millimeter
            };
        }
        #endregion Class Construction/Destruction - END


        //--> Public Class Methods - BEGIN
        //--> Public Class Methods - END


        //--> Protected Class Methods - BEGIN
        //--> Protected Class Methods - END


        //--> Private Class Methods - BEGIN

        private FeatureAxisType GetFeatureAxisType(GeometryBase feat)
        {
            // Sorts nominal geometry into two groups for the axis alignment in
            // AddMissingNominalsToCheck. Circles, ellipses, planes and spheres are External;
            // cones, cylinders and lines are Internal. Whether a check feature and its datum fall
            // in the same group decides whether an axis is swapped.
            FeatureAxisType axisType = FeatureAxisType.Invalid;

            if (feat == null)
            {
                return axisType;
            }
            if ((feat is Circle) || (feat is Ellipse) || (feat is Plane) || (feat is Sphere))
            {
                axisType = FeatureAxisType.External;
            }
            else if ((feat is Cone) || (feat is Cylinder) || (feat is Line))
            {
                axisType = FeatureAxisType.Internal;
            }

            return axisType;
        }

        /// <summary>
        /// Makes every check feature and datum feature carry real nominal geometry before
        /// conversion, and returns false with errMsg set at the first problem. It changes the check
        /// in place: no-feature form checks get their measurements wrapped into a new feature, and
        /// template nominals are replaced by geometry copied from the actual or fitted from the
        /// measurements. For orientation, concentricity and runout checks, the feature frame is
        /// then realigned to the primary datum.
        /// </summary>
        private bool AddMissingNominalsToCheck(GDTCheck check, out string errMsg)
        {
            errMsg = "";

            // Only these nine check types may have a template nominal replaced by derived
            // geometry; for any other type, a template on a check or datum feature is an error.
            bool noFeatCheckWithNominalTemplateAllowed =
                (check is GDTCheckFlatness) ||
                (check is GDTCheckCircularity) ||
                (check is GDTCheckCylindricity) ||
                (check is GDTCheckStraightness) ||
                (check is GDTCheckPerpendicularity) ||
                (check is GDTCheckParallelism) ||
                (check is GDTCheckConcentricity) ||
                (check is GDTCheckCircularRunout) ||
                (check is GDTCheckTotalRunout);


            // Special handling of no-feature checks.
            if (!check.Features.HasElements() && check.Measurements.HasElements())
            {
                // A check with measurements but no features becomes one feature that holds those
                // measurements and a template of the matching shape (plane, circle or cylinder),
                // so the template handling below can fit its nominal. Other check types leave
                // newFeat null and reach the no-features error further down.
                GDTFeature newFeat = null;
                if (check is GDTCheckFlatness)
                {
                    newFeat = new GDTFeature()
                    {
                        Measurements = check.Measurements,
                        Name = @"Flatness Plane",
                        Nominal = new GDTGeomTemplate() { TemplateGeom = new Plane() }
                    };
                }
                else if (check is GDTCheckCircularity)
                {
                    newFeat = new GDTFeature()
                    {
                        Measurements = check.Measurements,
                        Name = @"Circularity Circle",
                        Nominal = new GDTGeomTemplate() { TemplateGeom = new Circle() }
                    };
                }


                if (check is GDTCheckCylindricity)
                {
                    newFeat = new GDTFeature()
                    {
                        Measurements = check.Measurements,
                        Name = @"Cylindricity Cylinder",
                        Nominal = new GDTGeomTemplate() { TemplateGeom = new Cylinder() }
                    };
                }

                if (newFeat != null)
                {
                    // The measurements move from the check to the new feature, leaving the check
                    // with features only, which is the combination SetupGDTCheckPriz accepts as
                    // callWithoutMeasurements.
                    check.Measurements = null;
                    check.Features = new List<GDTFeature>() { newFeat };
                }
            }


            // Nominals of all datum features are collected with their datum order. primDatumFeat
            // ends up as the nominal of the last feature seen under a primary datum use, and it is
            // the reference for the axis alignment below.
            List<GeometryBase> datumFeatList = new List<GeometryBase>();
            List<GDTDatumOrder> datumFeatOrderList = new List<GDTDatumOrder>();
            GeometryBase primDatumFeat = null;

            if (check.Datums.HasElements())
            {
                foreach (GDTDatumUse datumUse in check.Datums)
                {
                    // A datum use with no datum, or a datum with no features, stops the whole
                    // check with a message prefixed by the translated name of the datum order.
                    if (datumUse.Datum == null)
                    {
                        errMsg =
                            GdtTranslationHelper.TranslateGDT(
                                GdtTranslationHelper.GetLocalizationKey(datumUse.DatumOrder)) + @" " +
                            Strings.datum_use_in_check_without_any_datum;
                        return false;
                    }

                    GDTDatum datum = datumUse.Datum;
                    if (!datum.Features.HasElements())
                    {
                        errMsg =
                            GdtTranslationHelper.TranslateGDT(
                                GdtTranslationHelper.GetLocalizationKey(datumUse.DatumOrder)) + @" " +
                            Strings.datum_has_no_features;
                        return false;
                    }

                    foreach (GDTFeature datumFeat in datum.Features)
                    {
                        // Real geometry (anything other than a template) is taken as the nominal
                        // directly; the continue skips the template handling for it.
                        if ((datumFeat.Nominal != null) && !(datumFeat.Nominal is GDTGeomTemplate))
                        {
                            datumFeatList.Add(datumFeat.Nominal);
                            datumFeatOrderList.Add(datumUse.DatumOrder);
                            if (datumUse.DatumOrder == GDTDatumOrder.Primary)
                            {
                                primDatumFeat = datumFeat.Nominal;
                            }

                            continue;
                        }

                        if (datumFeat.Nominal == null)
                        {
                            errMsg =
                                GdtTranslationHelper.TranslateGDT(
                                    GdtTranslationHelper.GetLocalizationKey(datumUse.DatumOrder)) + @" " +
                                Strings.datum_missing_nominal_geometry_should_use_template;
                            return false;
                        }

                        // From here the nominal is a GDTGeomTemplate, whose TemplateGeom only
                        // names the shape to derive. It must be present, and the check type must
                        // be one that allows derivation.
                        GeometryBase templateGeom = (datumFeat.Nominal as GDTGeomTemplate)?.TemplateGeom;
                        if (templateGeom == null)
                        {
                            errMsg =
                                GdtTranslationHelper.TranslateGDT(
                                    GdtTranslationHelper.GetLocalizationKey(datumUse.DatumOrder)) + @" " +
                                Strings.datum_missing_nominal_geometry_with_invalid_template;
                            return false;
                        }

                        if (!noFeatCheckWithNominalTemplateAllowed)
                        {
                            errMsg =
                                GdtTranslationHelper.TranslateGDT(
                                    GdtTranslationHelper.GetLocalizationKey(datumUse.DatumOrder)) + @" " +
                                Strings.datum_missing_nominal_geometry;
                            return false;
                        }


                        // Get nominal geom.
                        if (datumFeat.Actual != null)
                        {
                            // A known actual geometry wins over fitting, and a copy of it made
                            // with MakeCopy becomes the nominal.
                            datumFeat.Nominal = datumFeat.Actual.MakeCopy();
                        }
                        else
                        {
                            string geomIssue = @"";
                            // Otherwise the nominal is fitted from the feature's measurements in
                            // the template's shape. With no measurements the null-conditional
                            // yields null and the failure below applies; any reason reported in
                            // geomIssue is appended after a comma.
                            datumFeat.Nominal =
                                datumFeat.Measurements?.GetGeomOfTypeFromMeasurements(
                                    templateGeom, out geomIssue)?.MakeCopy();

                            if (datumFeat.Nominal == null)
                            {
                                errMsg = Strings.failed_to_automatically_create_nominal_geom_manual_addition_of_nominal_geom_is_necessary;
                                if (geomIssue.Length > 0)
                                {
                                    errMsg += @", " + geomIssue;
                                }
                                return false;
                            }
                        }

                        // Derived nominals are recorded exactly like given ones, including taking
                        // the primary role when the use order is Primary.
                        datumFeatList.Add(datumFeat.Nominal);
                        datumFeatOrderList.Add(datumUse.DatumOrder);
                        if (datumUse.DatumOrder == GDTDatumOrder.Primary)
                        {
                            primDatumFeat = datumFeat.Nominal;
                        }
                    }
                }


                // Datums were given but none was primary, for example only a secondary and a
                // tertiary datum use, so there is no reference to align to and the check is
                // rejected.
                if (primDatumFeat == null)
                {
                    errMsg = Strings.no_primary_datum_in_datum_set_for_check;
                    return false;
                }
            }

            // Also reached when a no-feature check was not one of the three form types wrapped
            // above, or had neither features nor measurements.
            if (!check.Features.HasElements())
            {
                errMsg = Strings.check_has_no_features;
                return false;
            }

            // Each check feature gets the same nominal resolution as the datum features, then has
            // its frame aligned to the primary datum when one exists.
            foreach (var checkFeature in check.Features)
            {
                bool nominalFound = false;
                if ((checkFeature.Nominal != null) && !(checkFeature.Nominal is GDTGeomTemplate))
                {
                    nominalFound = true;
                }

                if (!nominalFound)
                {
                    if (checkFeature.Nominal == null)
                    {
                        errMsg = Strings.check_missing_nominal_geometry_should_use_template;
                        return false;
                    }

                    GeometryBase templateGeom = (checkFeature.Nominal as GDTGeomTemplate)?.TemplateGeom;
                    if (templateGeom == null)
                    {
                        errMsg = Strings.check_missing_nominal_geometry_with_invalid_template;
                        return false;
                    }

                    if (!noFeatCheckWithNominalTemplateAllowed)
                    {
                        errMsg = Strings.check_missing_nominal_geometry;
                        return false;
                    }


                    // Get nominal geom.
                    if (checkFeature.Actual != null)
                    {
                        checkFeature.Nominal = checkFeature.Actual.MakeCopy();
                    }
                    else
                    {
                        string geomIssue = @"";
                        checkFeature.Nominal =
                            checkFeature.Measurements?.GetGeomOfTypeFromMeasurements(
                                templateGeom, out geomIssue)?.MakeCopy();

                        if (checkFeature.Nominal == null)
                        {
                            errMsg = Strings.failed_to_automatically_create_nominal_geom_manual_addition_of_nominal_geom_is_necessary;
                            if (geomIssue.Length > 0)
                            {
                                errMsg += @", " + geomIssue;
                            }
                            return false;
                        }
                    }
                }


                // primDatumFeat is non-null only when datums were given, so checks without datums
                // keep their nominal frames unchanged.
                if (primDatumFeat != null)
                {
                    GeometryBase checkNominal = primDatumFeat;
                    GDTDatumOrder checkNominalDatOrd = GDTDatumOrder.Primary;

                    // For perpendicularity and parallelism the feature keeps its origin and only
                    // its Z axis changes. Perpendicularity swaps when both geometries are in the
                    // same axis group, and parallelism swaps when they differ. Example:
                    // parallelism of a Cylinder (Internal) to a Plane (External) swaps, while
                    // perpendicularity of a Cylinder to a Plane does not, so the cylinder's Z axis
                    // takes the plane's Z axis.
                    if ((check is GDTCheckPerpendicularity) || (check is GDTCheckParallelism))
                    {
                        // Align axes as needed.
                        FeatureAxisType checkFeatType = GetFeatureAxisType(checkFeature.Nominal);
                        FeatureAxisType checkNominalType = GetFeatureAxisType(checkNominal);
                        if (checkFeatType == FeatureAxisType.Invalid)
                        {
                            errMsg = Strings.check_nominal_is_of_unexpected_type;
                            return false;
                        }
                        if (checkNominalType == FeatureAxisType.Invalid)
                        {
                            errMsg = GdtTranslationHelper.TranslateGDT(
                                GdtTranslationHelper.GetLocalizationKey(checkNominalDatOrd)) + @" " +
                                     Strings.datum_nominal_is_of_unexpected_type;
                            return false;
                        }
                        bool swapDir = false;
                        if (checkFeatType == checkNominalType)
                        {
                            if (check is GDTCheckPerpendicularity)
                            {
                                swapDir = true;
                            }
                        }
                        else
                        {
                            if (check is GDTCheckParallelism)
                            {
                                swapDir = true;
                            }
                        }

                        if (swapDir)
                        {
                            // The swapped direction is the X axis of a transform built from the
                            // datum's Z axis and the feature's current Z axis, and it becomes the
                            // feature's new Z axis.
                            NTransform t = new NTransform();
                            t.SetRotationZAxisXAxis(checkNominal.Frame.GetZAxis(), checkFeature.Nominal.Frame.GetZAxis());
                            checkFeature.Nominal.Frame.SetOriginAndZAxis(checkFeature.Nominal.Frame.GetTranslation(), t.GetXAxis());
                        }
                        else
                        {
                            checkFeature.Nominal.Frame.SetOriginAndZAxis(checkFeature.Nominal.Frame.GetTranslation(), checkNominal.Frame.GetZAxis());
                        }
                    }
                    else if ((check is GDTCheckConcentricity) || (check is GDTCheckCircularRunout) || (check is GDTCheckTotalRunout))
                    {
                        // Concentricity and runout checks take both origin and Z axis from the
                        // primary datum, so the feature nominal sits on the datum axis.
                        checkFeature.Nominal.Frame.SetOriginAndZAxis(checkNominal.Frame.GetTranslation(), checkNominal.Frame.GetZAxis());
                    }
                }
            }

            // True means every check feature and every datum feature now has non-template nominal
            // geometry.
            return true;
        }


        /// <summary>
        /// Entry point for a full evaluation. The primary check is the one whose status and
        /// deviation are reported; related checks are prepared and added to the same PrizMetrik
        /// part. A null related list is treated as empty.
        /// </summary>
        public GDTResults EvaluateGDT(
            GDTCheck primaryGDTCheck, List<GDTCheck> relatedGDTChecks,
            UnitsProfile units, GDTEvaluationMethods evalMethod)
        {
            if (relatedGDTChecks == null)
            {
                relatedGDTChecks = new List<GDTCheck>();
            }


            // Nominals are completed on the caller's check objects, primary first. The first
            // failure returns a result holding only its message, before any unit conversion.
            foreach (GDTCheck gdtCheck in primaryGDTCheck.Yield().Concat(relatedGDTChecks))
            {
                if (!AddMissingNominalsToCheck(gdtCheck, out var errMsg))
                {
                    return new GDTResults()
                    {
                        ErrorMessages = errMsg
                    };
                }
            }

            // The same GDTReuseMgr is passed to every Convert call in this evaluation.
            GDTReuseMgr gdtReuseMgr = new GDTReuseMgr();


            // Converts from the caller's units into the fixed PrizMetrik units; the as-cast yields
            // null if Convert returns something that is not a GDTCheck.
            GDTCheck primaryGDTCheckPriz =
                primaryGDTCheck.Convert(units, _prizMetrikUnitsProfile, gdtReuseMgr) as GDTCheck;

            List<GDTCheck> relatedGDTChecksPriz = new List<GDTCheck>();
            foreach (GDTCheck relCheck in relatedGDTChecks)
            {
                relatedGDTChecksPriz.Add(
                    relCheck.Convert(units, _prizMetrikUnitsProfile, gdtReuseMgr) as GDTCheck);
            }
            // Evaluation runs entirely in PrizMetrik units; the result is converted from them back
            // to the caller's units on return.
            GDTResults priResult = EvaluateGDTPriz(primaryGDTCheckPriz, relatedGDTChecksPriz, evalMethod);



            // Convert output to caller's units.
            return priResult.Convert(_prizMetrikUnitsProfile, units);
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method unless
        /// DUMP_TRANSFORMED_MEASUREMENTS is defined where the call is compiled. When active, it
        /// logs at debug level the check name and each measurement point multiplied by
        /// evalTransform, then each feature and datum with their points, three more spaces of
        /// indent per level.
        /// </summary>
        [System.Diagnostics.Conditional(@"DUMP_TRANSFORMED_MEASUREMENTS")]
        private void DumpTransformedMeasurements(NTransform evalTransform, string indent, GDTCheck check)
        {
            logger.Debug(indent + @"Name: " + check.Name);

            string indentMore = indent + @"   ";
            if (check.Measurements.HasElements())
            {
                foreach (var meas in check.Measurements)
                {
                    NVector tPt = evalTransform * meas.Point;

                    logger.Debug(indentMore + (tPt?.ToString()));
                }
            }


            if (check.Features.HasElements())
            {
                foreach (var feat in check.Features)
                {
                    logger.Debug(indentMore + @"Feature: " + feat.Name);

                    string indentEvenMore = indentMore + @"   ";
                    if (feat.Measurements.HasElements())
                    {
                        foreach (var meas in feat.Measurements)
                        {
                            NVector tPt = evalTransform * meas.Point;

                            logger.Debug(indentEvenMore + (tPt?.ToString()));
                        }
                    }
                }
            }


            if (check.Datums.HasElements())
            {
                foreach (var datumUse in check.Datums)
                {
                    logger.Debug(indentMore + $@"Datum: {datumUse.Datum.Name} ({datumUse.DatumOrder})");

                    string indentEvenMore = indentMore + @"   ";
                    if (datumUse.Datum.Features.HasElements())
                    {
                        foreach (var feat in datumUse.Datum.Features)
                        {
                            logger.Debug(indentEvenMore + @"Feature: " + feat.Name);

                            string _indentEvenMore = indentEvenMore + @"   ";
                            if (feat.Measurements.HasElements())
                            {
                                foreach (var meas in feat.Measurements)
                                {
                                    NVector tPt = evalTransform * meas.Point;

                                    logger.Debug(_indentEvenMore + (tPt?.ToString()));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single PrizMetrik part holding one feature and one annotation per check,
        /// evaluates the primary annotation, and fills result. Setup failures return early with the
        /// message SetupGDTCheckPriz wrote into result. The finally block still runs in that case,
        /// adding a generic error when no status and no message were set, and closing the part.
        /// </summary>
        private GDTResults EvaluateGDTPriz
            (GDTCheck primaryGDTCheckPriz, List<GDTCheck> relatedGDTChecksPriz,
            GDTEvaluationMethods evalMethod)
        {
            GDTResults result = new GDTResults();
            // The same PrizMetrikGDTReuseMgr is passed to every SetupGDTCheckPriz call, so all
            // checks in this evaluation share it.
            PrizMetrikGDTReuseMgr gdtReuseMgr = new PrizMetrikGDTReuseMgr(); // Use to resuse duplicated info.

            GdtAnalysisSupport.GdtPart part = new GdtAnalysisSupport.GdtPart();
            PrizMetrikLog log = new PrizMetrikLog(@"", part);
            GdtAnalysis.GdtAnnotation primaryAnno = null;

            try
            {
                Action<GDTResults> primaryEvalUpdater;
                primaryAnno =
                    SetupGDTCheckPriz(primaryGDTCheckPriz, gdtReuseMgr,
                        out primaryEvalUpdater, part, log, result);
                // At this point the annotation for the primary gdt has been defined.
                if (primaryAnno == null)
                {
                    // A failed primary setup leaves its message in result and skips all related
                    // checks.
                    return result;
                }
                // The primary annotation is renamed to PrimaryCheckName after setup, replacing the
                // name SetupGDTCheckPriz gave it.
                primaryAnno.Name = PrimaryCheckName;


                // Related checks are only added to the part; their annotations are not evaluated
                // here, and a setup failure on any of them aborts the whole evaluation.
                foreach (var gdtCheck in relatedGDTChecksPriz)
                {
                    Action<GDTResults> evalPostResultsUpdater;

                    GdtAnalysis.GdtAnnotation addnlAnno =
                        SetupGDTCheckPriz(gdtCheck, gdtReuseMgr,
                            out evalPostResultsUpdater, part, log, result);
                    // At this point the annotation for this gdt has been defined.
                    if (addnlAnno == null)
                    {
                        return result;
                    }
                }


                GdtAnalysis.GdtAnnotation.GdtStandard evalPerStandard;
                // Maps the requested evaluation method to a PrizMetrik standard; any value not
                // listed falls back to the direct metric.
                switch (evalMethod)
                {
                    case GDTEvaluationMethods.Direct:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.DIRECT_METRIC;
                        break;
                    case GDTEvaluationMethods.LSQ:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.LSQ_METRIC;
                        break;
                    case GDTEvaluationMethods.MinimumZone:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.MINZONE_METRIC;
                        break;
                    case GDTEvaluationMethods.GoodBadInfo:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.GOODBAD_METRIC;
                        break;
                    case GDTEvaluationMethods.ISO14405_1_specified:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.ISO_METRIC_1_SPECIFIED_POST_2016;
                        break;
                    default:
                        evalPerStandard = GdtAnalysis.GdtAnnotation.GdtStandard.DIRECT_METRIC;
                        break;
                }


                GdtAnalysis.CommandErrorMessageCollection preEvalPrizMsgs =
                    new GdtAnalysis.CommandErrorMessageCollection();
                // From what I can gather this call collects messages that occurred
                // during CheckPerStandard().  See PrizMetrik's method: CollectPostCommandMessages().
                {
                    // A false return or any collected message counts as a warning, not a failure.
                    // The messages, if present, are appended to the warning text; otherwise a
                    // generic evaluated-with-warnings note is added on a new line. Evaluation
                    // continues either way.
                    if (!primaryAnno.CheckPerStandardWithMsgs(evalPerStandard, true, preEvalPrizMsgs) ||
                        (preEvalPrizMsgs.Count > 0))
                    {
                        if (preEvalPrizMsgs.Count > 0)
                        {
                            string wrnMsgs = result.WarningMessages;
                            AppendPrizMessagesToString(preEvalPrizMsgs, ref wrnMsgs);
                            result.WarningMessages = wrnMsgs;
                        }
                        else
                        {
                            if (result?.WarningMessages?.Length > 0)
                            {
                                result.WarningMessages += System.Environment.NewLine;
                            }
                            result.WarningMessages += Strings.Check_evaluated_with_warnings;
                        }
                    }
                }


                // Messages from the evaluation itself are reported as errors, unlike the pre-check
                // messages above, which go to the warnings.
                GdtAnalysis.CommandErrorMessageCollection postEvalPrizMsgs =
                    new GdtAnalysis.CommandErrorMessageCollection();
                // This call collects messages from EvaluatePerStandard_SingleThreaded.
                // See: CollectPostCommandMessages(). Tried using DIRECT_METRIC instead but it does little,
                //      the messages seem the same except FEATURE_TYPE_DOESN_T_SUPPORT_DATUMS
                //      doesn't happen when using DIRECT_METRIC.
                primaryAnno.EvaluatePerStandardWithMsgs(evalPerStandard, postEvalPrizMsgs);


                // The status is read from the annotation after evaluation, and MeasuredDeviation
                // is copied as PrizMetrik reports it.
                result.OverallStatus = PrizMetrikGDTMarshaller.GetStatus(primaryAnno.Status);

                string errMsgs = result.ErrorMessages;
                AppendPrizMessagesToString(postEvalPrizMsgs, ref errMsgs);
                result.ErrorMessages = errMsgs;

                result.MeasuredDeviation = primaryAnno.MeasuredDeviation;

                // The updater returned by the marshaller for the primary check is applied only
                // when a status is known. AllowedTolerance, tested below, is read from result
                // after this call.
                if ((result.OverallStatus != GDTResults.Status.Unknown) && (primaryEvalUpdater != null))
                {
                    primaryEvalUpdater(result);
                }

                if (result.OverallStatus == GDTResults.Status.Fail)
                {
                    if (result.AllowedTolerance != null)
                    {
                        // For a failed check, AmountOut is how far the deviation exceeds the
                        // tolerance: a deviation of 0.08 mm with a tolerance of 0.05 mm gives 0.03
                        // mm.
                        result.AmountOut = result.MeasuredDeviation - result.AllowedTolerance;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns above: an Unknown status with no
                // message gets a generic error text, so the caller always receives a reason.
                if (result.OverallStatus == GDTResults.Status.Unknown)
                {
                    if ((result.ErrorMessages?.Length ?? 0) == 0)
                    {
                        result.ErrorMessages = Strings.Unknown_evaluation_error;
                    }
                }

                // Closing in the finally block means the part is closed on success, on early
                // return and on exception alike.
                part.Close();
            }

            return result;
        }

        /// <summary>
        /// Adds one check's feature, annotation and datums to prizPart and returns the annotation,
        /// or returns null after writing a message to res.ErrorMessages. The check must have
        /// features or measurements but not both. Features-only is the normal path;
        /// measurements-only is accepted only for flatness, circularity and cylindricity and uses a
        /// placeholder feature. postEvalResultsUpdater is whatever the marshaller supplies for the
        /// annotation, or null when setup stops before that point.
        /// </summary>
        private GdtAnalysis.GdtAnnotation SetupGDTCheckPriz(
            GDTCheck gdtCheck, PrizMetrikGDTReuseMgr reuseMgr,
            out Action<GDTResults> postEvalResultsUpdater, GdtAnalysisSupport.GdtPart prizPart, PrizMetrikLog prizLog, GDTResults res)
        {
            postEvalResultsUpdater = null;


            bool callWithoutMeasurements = false;
            // Example: two features and no measurements set callWithoutMeasurements; measurements
            // alone clear it; both present, or neither, is rejected with the no-measurements
            // message.
            if ((gdtCheck.Features?.Any() ?? false) && !(gdtCheck.Measurements?.Any() ?? false))
            {
                callWithoutMeasurements = true;
            }
            else if ((gdtCheck.Measurements?.Any() ?? false) && !(gdtCheck.Features?.Any() ?? false))
            {
                callWithoutMeasurements = false;
            }
            else
            {
                res.ErrorMessages = Strings.no_measurements;
                return null;
            }

            // Measurements-only input is rejected here for every check type other than the three
            // form checks.
            if (!callWithoutMeasurements &&
                !(gdtCheck is GDTCheckFlatness) &&
                !(gdtCheck is GDTCheckCircularity) &&
                !(gdtCheck is GDTCheckCylindricity))
            {
                // In this case there are other checks that require features to be specified.
                res.ErrorMessages = Strings.no_features;
                return null;
            }


            // Make lines from points if necessary for certain checks.
            bool makeLinesFromPoints = false;
            // For straightness and orientation checks, every measurement on a feature or datum
            // feature whose nominal is a Line gets its Radius set to 0.
            if ((gdtCheck is GDTCheckStraightness) || (gdtCheck is GDTCheckOrientation))
            {
                makeLinesFromPoints = true;
            }
            if (makeLinesFromPoints)
            {
                if (gdtCheck.Features.HasElements())
                {
                    foreach (var feat in gdtCheck.Features)
                    {
                        if ((feat.Nominal is Line) && feat.Measurements.HasElements())
                        {
                            foreach (var meas in feat.Measurements)
                            {
                                // This is only a partial fix, PrizMetrik needs to accept these as Line
                                // measurements with no radii. The Calypso TC code wasn't ready
                                // for that.  Just this is breaking the single offset restriction
                                // when checks are received from non-Calypso source.
                                // Those other sources would have to set the Radius to 0 in the
                                // measurements as needed.
                                meas.Radius = 0;
                            }
                        }
                    }
                }


                if (gdtCheck.Datums.HasElements())
                {
                    foreach (var datumUse in gdtCheck.Datums)
                    {
                        if (datumUse.Datum.Features.HasElements())
                        {
                            foreach (var datum in datumUse.Datum.Features)
                            {
                                if ((datum.Nominal is Line) && datum.Measurements.HasElements())
                                {
                                    foreach (var meas in datum.Measurements)
                                    {
                                        meas.Radius = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            GdtAnalysis.GdtFeature pzFeat = null;
            if (!callWithoutMeasurements)
            {
                // Measurements-only checks get a placeholder feature built from the check itself;
                // otherwise the check's feature list is marshalled into one PrizMetrik feature.
                pzFeat = PrizMetrikGDTMarshaller.GetDummyFeature(gdtCheck, prizLog, res);
            }
            else
            {
                pzFeat = PrizMetrikGDTMarshaller.GetFeature(gdtCheck.Features, reuseMgr, prizLog, res);
            }
            if (pzFeat == null)
            {
                return null;
            }
            // The feature is added to the part before the annotation is built, so a later failure
            // leaves it in the part.
            prizPart.Features.Add(pzFeat);


            // The code below is ordered with Annotations first because
            // it takes a lot of code to create the Datums, so why
            // do it if the Annotation can't be made.

            GdtAnalysis.GdtAnnotation pzAnno = PrizMetrikGDTMarshaller.GetAnnotation(gdtCheck, out postEvalResultsUpdater, res);
            if (pzAnno == null)
            {
                return null;
            }
            // A null or empty check name is replaced by the translated unnamed-check text.
            pzAnno.Name = gdtCheck?.Name?.HasElements() == true ? gdtCheck.Name : Strings.UNNAMED_CHECK;
            prizPart.Annotations.Add(pzAnno);
            pzAnno.Feature = pzFeat; // Set feature for Annotation.


            // Datum lists are built separately for primary, secondary and tertiary order from the
            // same datum uses, and a null list at any order aborts setup. Only annotations that
            // are GdtWithDatums take datums; datums on any other annotation are an error. With no
            // datums, the annotation gets no datum assignments.
            if ((pzAnno is GdtAnalysis.GdtWithDatums pzAnnoDU) && (gdtCheck.Datums?.Any() == true))
            {
                var pzPriDatsAssigned = PrizMetrikGDTMarshaller.GetDatums(gdtCheck.Datums, GDTDatumOrder.Primary, reuseMgr, prizPart, prizLog, res);
                if (pzPriDatsAssigned == null)
                {
                    return null;
                }

                var pzSecDatsAssigned = PrizMetrikGDTMarshaller.GetDatums(gdtCheck.Datums, GDTDatumOrder.Secondary, reuseMgr, prizPart, prizLog, res);
                if (pzSecDatsAssigned == null)
                {
                    return null;
                }

                var pzTerDatsAssigned = PrizMetrikGDTMarshaller.GetDatums(gdtCheck.Datums, GDTDatumOrder.Tertiary, reuseMgr, prizPart, prizLog, res);
                if (pzTerDatsAssigned == null)
                {
                    return null;
                }

                // Check for No Datums case won't be hit because in this case the GetDatums call
                // is actually creating a default datums, so might as well just use it with
                // incompatible checks.

                pzAnnoDU.SetPrimaryDatums(pzPriDatsAssigned);
                pzAnnoDU.SetSecondaryDatums(pzSecDatsAssigned);
                pzAnnoDU.SetTertiaryDatums(pzTerDatsAssigned);
            }
            else if (gdtCheck.Datums?.Any() == true)
            {
                res.ErrorMessages = Strings.datums_specified_but_not_supported_for_check_type;
                return null;
            }

            return pzAnno;
        }
        //--> Private Class Methods - END
        //
        //
        //
        //--> Protected Class Methods - BEGIN
        //--> Protected Class Methods - END

        #region IGDTGTAnalysisProvider Interface Members - Start

        public bool EvaluateSimpleFormCheck(GDTSimpleFormCheckType checkType,
            IEnumerable<GDTMeasurement> measurements,
            GeometryBase nominalGeom, UnitsProfile units, GDTEvaluationMethods evalMethod,
            ref double evalResult, ref string errMsg)
        {
            // Evaluates one simple form check on loose measurements and returns the deviation in
            // evalResult. Returns false for an unhandled check type, straightness without a
            // nominal, mixed offsets without a nominal, or an evaluation that ends with Unknown
            // status. errMsg may be set even when true is returned.
            evalResult = 0;
            errMsg = @"";

            GDTCheck chk = null;
            switch (checkType)
            {
                case GDTSimpleFormCheckType.Flatness:
                    chk = new GDTCheckFlatness();
                    break;
                case GDTSimpleFormCheckType.Circularity:
                    chk = new GDTCheckCircularity();
                    break;
                case GDTSimpleFormCheckType.Cylindricity:
                    chk = new GDTCheckCylindricity();
                    break;
                case GDTSimpleFormCheckType.Straightness:
                    // Straightness is always evaluated with a cylindrical tolerance zone here.
                    chk = new GDTCheckStraightness()
                    {
                        ZoneType = GDTStraightnessZoneType.Cylindrical
                    };
                    break;
            }

            if (chk == null)
            {
                errMsg = $@"{Strings.unexpected_simple_form_check_type}, {checkType}";
                return false;
            }

            chk.Name = $@"{Strings.Simple_Form_Check} {checkType}";

            // The measurements are enumerated once into a list that is used by the feature or the
            // check below and by the radius test.
            List<GDTMeasurement> allMeasurements = measurements.ToList();


            // For straightness, the radius offset distances are important for evaluation.
            if ((checkType == GDTSimpleFormCheckType.Straightness) && (nominalGeom == null))
            {
                errMsg = Strings.nominal_geom_needed_for_straightness_check;
                return false;
            }


            // With a nominal, the measurements go into a feature holding it. Without one they go
            // on the check, and AddMissingNominalsToCheck later wraps them into a feature with a
            // fitted plane, circle or cylinder.
            if (nominalGeom != null)
            {
                GDTFeature measFeat = new GDTFeature()
                {
                    Nominal = nominalGeom,
                    Measurements = allMeasurements
                };
                chk.Features = new List<GDTFeature>() { measFeat };
            }
            else
            {
                chk.Measurements = allMeasurements;
            }


            // When nominals are provided make sure the measurements have one "offset".
            // GDT for this would be TC or TA, and cylinder radii are offsets not
            // gauge offsets (which is a circle only thing), the nominal does
            // have an offset, but its offset is a direct radius change and doesn't
            // fit anywhere in these cases.
            if (nominalGeom == null)
            {
                // Collects the distinct Radius values, and more than one is rejected. Example:
                // radii 2.0, 2.0 and 2.5 give two keys and fail, while an empty list or equal
                // radii pass.
                Dictionary<double, bool> radiusDict = new Dictionary<double, bool>();
                allMeasurements.ForEach(meas => { radiusDict[meas.Radius] = true; });
                if (radiusDict.Count > 1)
                {
                    errMsg = Strings.mixed_measurement_offsets_not_supported_for_simple_form_checks;
                    return false;
                }
            }


            // Runs the full path with no related checks; the deviation comes back in the caller's
            // units.
            GDTResults results = EvaluateGDT(chk, null, units, evalMethod);
            if (results == null)
            {
                return false;
            }
            if (results.ErrorMessages?.Length > 0)
            {
                errMsg = results.ErrorMessages;
            }
            // Any known status, pass or fail, counts as success; evalResult is the measured
            // deviation, or 0 when none was reported.
            if (results.OverallStatus == GDTResults.Status.Unknown)
            {
                return false;
            }

            evalResult = results?.MeasuredDeviation ?? 0;
            return true;
        }

        #endregion IGDTGTAnalysisProvider Members - Start

        #region IGDTTranslation Interface Members - Start

        public void SetTranslationProvider(ITranslate translate)
        {
            // Both translators are static, so this sets the translation for every instance and
            // every other reader of those holders in the process.
            TranslationInstanceHolder.Translator = translate;
            GDTStrings.Translator = translate;
        }
        #endregion IGDTTranslation Interface Members - Start


        //-----------------------
        //-----------------------
        //-----------------------
        //-----------------------
        //-----------------------
        //
        // Internal Development Support Methods

        /// <summary>
        /// Development Support - Dump PrizMetrik error string to build them into a resx file.
        /// </summary>
        public void DumpProviderErrorStringsAsResx()
        {
            // Loads the library's raw message list and prints each message to the console as a
            // resx data entry named PrizMetrikError_ followed by its number, between begin and end
            // marker comments.
            var errCollection = new GdtAnalysis.ErrorMessageCollection();
            errCollection.GetRawErrorMessages();

            Console.WriteLine(@"  <!-- PrizMetrik Error Messages - BEGIN -->");

            foreach (GdtAnalysis.ErrorMessage err in errCollection)
            {
                Console.WriteLine($@"  <data name=""PrizMetrikError_{err.ErrorNumber}"" xml:space=""preserve"">");
                Console.WriteLine($@"    <value>{err.ErrorString}</value>");
                Console.WriteLine($@"  </data>");
            }

            Console.WriteLine(@"  <!-- PrizMetrik Error Messages - END -->");
        }


        /// <summary>
        /// Turns each PrizMetrik message into one line of localized text and appends the lines,
        /// separated by line breaks, to the end of str; a null str is treated as empty. Each line
        /// is the translated template for the error number filled with the two replaceable texts,
        /// trimmed, with one trailing period removed, then followed by the severity name and error
        /// number in parentheses, for example "text (warning, 42)".
        /// </summary>
        private void AppendPrizMessagesToString(GdtAnalysis.CommandErrorMessageCollection pzMsgs, ref string str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pzMsgs.Count; i++)
            {
                var pzMesg = pzMsgs[i];
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }

                string msgErrString = string.Format(
                        Strings.GetPrizMetrikErrorString(pzMesg.ErrorNumber),
                        pzMesg.ReplaceableText1, pzMesg.ReplaceableText2)
                    .Trim();
                if (msgErrString.EndsWith(@"."))
                {
                    msgErrString = msgErrString.Remove(msgErrString.Length - 1);
                }

                string msgSeverityStr = "";
                // NO_ERROR and any severity not listed use the no-error text.
                switch (pzMesg.ErrorSeverity)
                {
                    case GdtAnalysis.ErrorMessage.Severity.INFO:
                        msgSeverityStr = Strings.prizmetrik_error_severity_info;
                        break;
                    case GdtAnalysis.ErrorMessage.Severity.WARNING:
                        msgSeverityStr = Strings.prizmetrik_error_severity_warning;
                        break;
                    case GdtAnalysis.ErrorMessage.Severity.SEVERE:
                        msgSeverityStr = Strings.prizmetrik_error_severity_severe;
                        break;
                    case GdtAnalysis.ErrorMessage.Severity.FATAL:
                        msgSeverityStr = Strings.prizmetrik_error_severity_fatal;
                        break;
                    case GdtAnalysis.ErrorMessage.Severity.NO_ERROR:
                    default:
                        msgSeverityStr = Strings.prizmetrik_error_severity_no_error;
                        break;
                }

                sb.Append(msgErrString)
                    .Append(@" (")
                    .Append(msgSeverityStr)
                    .Append(@", ")
                    .Append(pzMesg.ErrorNumber)
                    .Append(@")");
            }

            if (str == null)
            {
                str = @"";
            }
            str += sb.ToString();
        }
    }
}
