using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.CAD;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Helper methods for marshalling between Metrology and GARSALIA.GDT
    /// </summary>
    public static class GDTMetroMarshaller
    {

        /// <summary>
        /// Trace logger
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GDTMetroMarshaller");


        /// <summary>
        /// Retrieve the direction for a GDTCheckToy, if it is defined.
        /// </summary>
        /// <param name="checkToy"></param>
        /// <returns></returns>
        public static NUnitVector GetDirection(this GDTCheckToy checkToy)
        {
            // Returns null when the check, its direction bucket or an extracted axis is missing;
            // the Z axis of the actual axis is used as the direction.
            DataExtractionHelpers.AxisExtractionResults axRes = checkToy?.GetDirectionFeaturesBucket()?.ExtractAxisFromBucket();
            return axRes?.actual?.axis?.GetZAxis();
        }

        /// <summary>
        /// Get the Criteria.Type for a given GARSALIA.GDT check toy.
        /// </summary>
        /// <param name="checkToy"></param>
        /// <returns></returns>
        public static Criteria.Type GetCriteriaTag(this GDTCheckToy checkToy)
        {
            // Each tag pairs with one check toy type; a type not listed gets None.
            if (checkToy is GDTCheckFlatnessToy) return Criteria.Type.GDTFlatness;
            if (checkToy is GDTCheckCircularityToy) return Criteria.Type.GDTCircularity;
            if (checkToy is GDTCheckCylindricityToy) return Criteria.Type.GDTCylindricity;
            if (checkToy is GDTCheckStraightnessToy) return Criteria.Type.GDTStraightness;
            if (checkToy is GDTCheckLineProfileToy) return Criteria.Type.GDTLineProfile;
            if (checkToy is GDTCheckSurfaceProfileToy) return Criteria.Type.GDTSurfaceProfile;
            if (checkToy is GDTCheckPerpendicularityToy) return Criteria.Type.GDTPerpendicularity;
            if (checkToy is GDTCheckParallelismToy) return Criteria.Type.GDTParallelism;
            if (checkToy is GDTCheckAngularityToy) return Criteria.Type.GDTAngularity;
            if (checkToy is GDTCheckTruePositionToy) return Criteria.Type.GDTTruePosition;
            if (checkToy is GDTCheckCircularRunoutToy) return Criteria.Type.GDTCircularRunout;
            if (checkToy is GDTCheckTotalRunoutToy) return Criteria.Type.GDTTotalRunout;
            if (checkToy is GDTCheckConcentricityToy) return Criteria.Type.GDTConcentricity;
            if (checkToy is GDTCheckDiameterToy) return Criteria.Type.GDTDiameter;
            if (checkToy is GDTCheckRadiusToy) return Criteria.Type.GDTRadius;
            if (checkToy is GDTCheckWidthToy) return Criteria.Type.GDTWidth;
            if (checkToy is GDTCheckCompositeTruePositionToy) return Criteria.Type.GDTCompositeTruePosition;
            if (checkToy is GDTCheckCompositeSurfaceProfileToy) return Criteria.Type.GDTCompositeSurfaceProfile;
            if (checkToy is GDTCheckCompositeLineProfileToy) return Criteria.Type.GDTCompositeLineProfile;
            return Criteria.Type.None;
        }

        /// <summary>
        /// Convert a Pari Check Toy into GDTCheck.
        /// </summary>
        /// <returns>Return null if the checkToy is not supported in the current version of GARSALIA.GDT yet.</returns>
        public static GDTCheck CreateCheckObject(this GDTCheckToy checkToy)
        {
            // Each branch copies the toy's settings into a new engine check; a type not listed
            // gives null, which callers treat as unsupported.
            if (checkToy is GDTCheckFlatnessToy ft)
            {
                GDTCheckFlatness res = new GDTCheckFlatness();
                res.Tolerance = ft.Tolerance;
                res.PerUnitAreaType = ft.PerUnitAreaType;
                res.PerUnitAreaLength = ft.PerUnitAreaLength;
                res.PerUnitAreaWidth = ft.PerUnitAreaWidth;
                res.PerUnitAreaDiameter = ft.PerUnitAreaDiameter;
                res.PerUnitAreaLengthStepOverPercent = ft.PerUnitAreaLengthStepOverPercent;
                res.PerUnitAreaWidthStepOverPercent = ft.PerUnitAreaWidthStepOverPercent;
                res.Direction = ft.GetDirection();
                return res;
            }

            if (checkToy is GDTCheckCircularityToy ct)
            {
                GDTCheckCircularity res = new GDTCheckCircularity();
                res.Tolerance = ct.Tolerance;
                res.CrossSectionCriteria = ct.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckCylindricityToy cy)
            {
                GDTCheckCylindricity res = new GDTCheckCylindricity();
                res.Tolerance = cy.Tolerance;
                return res;
            }

            if (checkToy is GDTCheckStraightnessToy sa)
            {
                GDTCheckStraightness res = new GDTCheckStraightness();
                res.Tolerance = sa.Tolerance;
                res.Direction = sa.GetDirection();
                res.Mod = sa.Mod;
                res.ZoneType = sa.ZoneType;
                res.PerUnitLength = sa.PerUnitLength;
                res.PerUnitLengthStepOverPercent = sa.PerUnitLengthStepOverPercent;
                res.CrossSectionCriteria = sa.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckLineProfileToy lp)
            {
                GDTCheckLineProfile res = new GDTCheckLineProfile();
                res.Tolerance = lp.Tolerance;
                res.OuterTolerance = lp.OuterTolerance;
                res.Direction = lp.GetDirection();
                res.CrossSectionCriteria = lp.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckSurfaceProfileToy sp)
            {
                GDTCheckSurfaceProfile res = new GDTCheckSurfaceProfile();
                res.Tolerance = sp.Tolerance;
                res.OuterTolerance = sp.OuterTolerance;
                return res;
            }

            if (checkToy is GDTCheckPerpendicularityToy ppd)
            {
                GDTCheckPerpendicularity res = new GDTCheckPerpendicularity();
                res.Tolerance = ppd.Tolerance;
                res.Mod = ppd.Mod;
                res.ZoneType = ppd.ZoneType;
                res.Direction = ppd.GetDirection();
                res.CrossSectionCriteria = ppd.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckParallelismToy pl)
            {
                GDTCheckParallelism res = new GDTCheckParallelism();
                res.Tolerance = pl.Tolerance;
                res.Mod = pl.Mod;
                res.ZoneType = pl.ZoneType;
                res.Direction = pl.GetDirection();
                res.CrossSectionCriteria = pl.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckAngularityToy ag)
            {
                GDTCheckAngularity res = new GDTCheckAngularity();
                res.Tolerance = ag.Tolerance;
                res.Mod = ag.Mod;
                res.ZoneType = ag.ZoneType;
                res.Direction = ag.GetDirection();
                res.CrossSectionCriteria = ag.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckTruePositionToy tp)
            {
                GDTCheckTruePosition res = new GDTCheckTruePosition();
                res.Tolerance = tp.Tolerance;
                res.Mod = tp.Mod;
                res.ZoneType = tp.ZoneType;
                res.ProjectedZone = tp.ProjectedZone;
                res.CrossSectionCriteria = tp.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckCircularRunoutToy rco)
            {
                GDTCheckCircularRunout res = new GDTCheckCircularRunout();
                res.Tolerance = rco.Tolerance;
                res.CrossSectionCriteria = rco.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckTotalRunoutToy rta)
            {
                GDTCheckTotalRunout res = new GDTCheckTotalRunout();
                res.Tolerance = rta.Tolerance;
                return res;
            }

            if (checkToy is GDTCheckConcentricityToy cn)
            {
                GDTCheckConcentricity res = new GDTCheckConcentricity();
                res.Tolerance = cn.Tolerance;
                res.Mod = cn.Mod;
                res.CrossSectionCriteria = cn.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckDiameterToy db)
            {
                // The size tolerance is copied, so later edits on the check do not change the toy;
                // a null tolerance stays null.
                return new GDTCheckDiameter() { Tolerance = db.Tolerance?.MakeCopy() };
            }

            if (checkToy is GDTCheckRadiusToy rc)
            {
                return new GDTCheckRadius() { Tolerance = rc.Tolerance?.MakeCopy() };
            }

            if (checkToy is GDTCheckWidthToy wd)
            {
                return new GDTCheckWidth() { Tolerance = wd.Tolerance?.MakeCopy() };
            }

            if (checkToy is GDTCheckCompositeTruePositionToy ctp)
            {
                GDTCheckCompositeTruePosition res = new GDTCheckCompositeTruePosition();
                res.Tolerance = ctp.Tolerance;
                res.ZoneType = ctp.ZoneType;
                res.Mod = ctp.Mod;
                res.ToleranceLowerTier = ctp.ToleranceLowerTier;
                res.ModLowerTier = ctp.ModLowerTier;
                // Datum lists are assigned directly, so the check and the toy share the same
                // lists.
                res.PrimaryDatums = ctp.PrimaryDatums;
                res.SecondaryDatums = ctp.SecondaryDatums;
                res.TertiaryDatums = ctp.TertiaryDatums;
                res.ProjectedZone = ctp.ProjectedZone;
                res.ProjectedZoneLowerTier = ctp.ProjectedZoneLowerTier;
                res.CrossSectionCriteria = ctp.CrossSectionCriteria;
                return res;
            }

            if (checkToy is GDTCheckCompositeSurfaceProfileToy csp)
            {
                GDTCheckCompositeSurfaceProfile res = new GDTCheckCompositeSurfaceProfile();
                res.Tolerance = csp.Tolerance;
                res.OuterTolerance = csp.OuterTolerance;
                res.ToleranceLowerTier = csp.ToleranceLowerTier;
                res.OuterToleranceLowerTier = csp.OuterToleranceLowerTier;
                res.PrimaryDatums = csp.PrimaryDatums;
                res.SecondaryDatums = csp.SecondaryDatums;
                res.TertiaryDatums = csp.TertiaryDatums;
                return res;
            }

            if (checkToy is GDTCheckCompositeLineProfileToy clp)
            {
                GDTCheckCompositeLineProfile res = new GDTCheckCompositeLineProfile();
                res.Tolerance = clp.Tolerance;
                res.OuterTolerance = clp.OuterTolerance;
                res.Direction = clp.GetDirection();
                res.ToleranceLowerTier = clp.ToleranceLowerTier;
                res.OuterToleranceLowerTier = clp.OuterToleranceLowerTier;
                res.PrimaryDatums = clp.PrimaryDatums;
                res.SecondaryDatums = clp.SecondaryDatums;
                res.TertiaryDatums = clp.TertiaryDatums;
                res.CrossSectionCriteria = clp.CrossSectionCriteria;
                return res;
            }

            return null;
        }

        #region track geometric features for gdt construction

        /// <summary>
        /// Collects checks of the given types found next to toy and appends features that have no
        /// size check to featsMissingSizeChecks. For a check toy the search covers its sibling
        /// checks in the bucket and, under a pattern, the checks of every pattern feature; for a
        /// plain feature it covers the feature's own bucket.
        /// </summary>
        public static void FindRelatedCheckToysInner(
            this Toy toy, 
            List<GDTCheckToy> relatedCheckToys, 
            List<Type> relatedCheckTypes,
            List<GeometryConstruction> featsMissingSizeChecks)
        {
            List<GDTCheckToy> foundChecks = new List<GDTCheckToy>();
            List<GeometryConstruction> feats = new List<GeometryConstruction>();
            

            if (toy is GDTCheckToy)
            {
                GeometryConstructionGDTBucket gcgBucket = (toy?.GetParent()) as GeometryConstructionGDTBucket;
                if (gcgBucket != null)
                {
                    var checks = gcgBucket.GetChecks().OfType<GDTCheckToy>();
                    foundChecks.AddRange(checks);

                    PatternToy pat = gcgBucket.GetParent() as PatternToy;
                    if (pat != null)
                    {
                        feats.AddRange(pat.GetPatternFeatures());

                        var patChecks = pat.GetPatternFeatures().Select(f => f.GetGDTBucket()).Where(b => b != null)
                            .SelectMany(b => b.GetChecks()).OfType<GDTCheckToy>();
                        foundChecks.AddRange(patChecks);
                    }
                    else
                    {
                        GeometryConstruction g = gcgBucket.GetParent() as GeometryConstruction;
                        if (g != null)
                        {
                            feats.Add(g);

                            // Checks are taken from every pattern lying on any path from this
                            // feature to the root, so a feature inside a pattern also sees the
                            // pattern's checks.
                            var gChecks = g.GetAllPathsToRoot().SelectMany(p => p).OfType<PatternToy>().Select(p => p.GetGDTBucket()).Where(b => b != null).SelectMany(b => b.GetChecks()).OfType<GDTCheckToy>();
                            foundChecks.AddRange(gChecks);
                        }
                    }
                }
            }
            else
            {
                GeometryConstruction g = toy as GeometryConstruction;
                if (g != null)
                {
                    feats.Add(g);

                    GeometryConstructionGDTBucket gBucket = g.GetGDTBucket();
                    if (gBucket != null)
                    {
                        var gChecks = gBucket.GetChecks().OfType<GDTCheckToy>();
                        foundChecks.AddRange(gChecks);
                    }
                }
            }

            // A check can be reached both directly and through a pattern, so duplicates are
            // dropped before counting.
            foundChecks = foundChecks.Distinct().ToList();

            // No checks at all means every collected feature lacks a size check.
            if (!foundChecks.HasElements())
            {
                featsMissingSizeChecks.AddRange(feats);
                return;
            }

            bool foundSizeCheck = false;
            foreach (GDTCheckToy check in foundChecks)
            {
                if (relatedCheckTypes.Contains(check.GetType()))
                {
                    // Only diameter, radius and width count as size checks; other listed types are
                    // returned as related but leave the feature flagged as missing a size check.
                    if (check is GDTCheckDiameterToy || check is GDTCheckRadiusToy || check is GDTCheckWidthToy)
                    {
                        foundSizeCheck = true;
                    }
                    relatedCheckToys.Add(check);
                }
            }

            // When no size check is found, every feature gathered here is flagged, including all
            // features of a pattern.
            if (!foundSizeCheck)
            {
                featsMissingSizeChecks.AddRange(feats);
            }
        }

        /// <summary>
        /// Looks only at datum features whose modifier is something other than None or
        /// RFS; a datum with no modifier child is ignored.
        /// </summary>
        public static void FindRelatedCheckToysByDatumOrder(this GDTCheckToy checkToy, GDTDatumOrder datumOrder, List<GDTCheckToy> relatedCheckToys, List<GeometryConstruction> featsMissingSizeChecks)
        {
            Node datumBucket = null;
            switch (datumOrder)
            {
                case GDTDatumOrder.Primary: datumBucket = checkToy.GetDatumBucketPrimary(); break;
                case GDTDatumOrder.Secondary: datumBucket = checkToy.GetDatumBucketSecondary(); break;
                case GDTDatumOrder.Tertiary: datumBucket = checkToy.GetDatumBucketTertiary(); break;
            }

            // A datum order other than the three listed leaves the bucket null and ends here.
            if (datumBucket == null) return;

            GarsaliaThreadSafeList<Thing> bucketNodes = datumBucket?.Children;
            if (!bucketNodes.HasElements()) return;

            foreach (Thing bucketNode in bucketNodes)
            {
                Cubby bucketCubby = bucketNode as Cubby;
                if (bucketCubby != null)
                {
                    GDTMatModToy datumMod = bucketCubby.GetSpecificSingleChild<GDTMatModToy>();
                    if (datumMod != null && 
                        datumMod.Mod != GDTMatMod.None && 
                        datumMod.Mod != GDTMatMod.RFS)
                    {
                        GeometryConstruction geom = bucketCubby.GetToy() as GeometryConstruction;
                        if (geom != null)
                        { 
                            // Datum features collect more types than the primary check does: size
                            // checks plus straightness, orientation, position and surface profile
                            // checks.
                            FindRelatedCheckToysInner(geom, relatedCheckToys, new List<Type>() {
                                typeof(GDTCheckDiameterToy), typeof(GDTCheckRadiusToy), typeof(GDTCheckWidthToy), typeof(GDTCheckStraightnessToy),
                                typeof(GDTCheckPerpendicularityToy), typeof(GDTCheckParallelismToy), typeof(GDTCheckAngularityToy), typeof(GDTCheckTruePositionToy), typeof(GDTCheckSurfaceProfileToy)
                            }, featsMissingSizeChecks);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Related checks are those that are needed to support material mod behavior.
        /// Supporting size checks are necessary for applying MMC/LMC/RFS on the tolerance zone itself, composite tolerance lower tiers, or datum features.
        /// </summary>
        public static void FindRelatedCheckToys(this GDTCheckToy checkToy, List<GDTCheckToy> relatedCheckToys, List<GeometryConstruction> featsMissingSizeChecks)
        {
            //A size check can be considered related to (in support of) the primary check if either:
            //    1) the primary check includes both low and high tolerances and the check tolerance zone is applied with modifier MMC or LMC - OR -
            //    2) the primary check is a composite check (must include both upper and lower tiers) with one or more of the tiers sporting an MMC or LMC modifier.
            bool needsSizeCheck = false;
            // A modifier other than None or RFS on the check's own zone makes
            // a size check necessary.
            GDTCheckBasicTolWithMatModToy checkToyWithMatMod = checkToy as GDTCheckBasicTolWithMatModToy;
            if (checkToyWithMatMod != null &&
                checkToyWithMatMod.Mod != GDTMatMod.None &&
                checkToyWithMatMod.Mod != GDTMatMod.RFS)
            {
                needsSizeCheck = true;
            }
            GDTCheckCompositeTruePositionToy compositeCheck = checkToy as GDTCheckCompositeTruePositionToy;
            if (compositeCheck != null)
            {
                if (compositeCheck.Mod != GDTMatMod.None &&
                    compositeCheck.Mod != GDTMatMod.RFS)
                {
                    needsSizeCheck = true;
                }
                // For a composite position check a modifier on either tier alone is enough to
                // require a size check.
                if (compositeCheck.ModLowerTier != GDTMatMod.None &&
                    compositeCheck.ModLowerTier != GDTMatMod.RFS)
                {
                    needsSizeCheck = true;
                }
            }

            if (needsSizeCheck)
            {
                FindRelatedCheckToysInner(checkToy, relatedCheckToys, new List<Type>() { typeof(GDTCheckDiameterToy), typeof(GDTCheckRadiusToy), typeof(GDTCheckWidthToy) }, featsMissingSizeChecks);
            }

            //Datum gadgets can also be related to the primary check via material mod.
            //We need to traverse the datums on this check, looking for any relevant size checks that are related to those datums.
            FindRelatedCheckToysByDatumOrder(checkToy, GDTDatumOrder.Primary, relatedCheckToys, featsMissingSizeChecks);
            // Datums are searched whether or not the check itself needs a size check, since a
            // datum modifier alone can require one.
            FindRelatedCheckToysByDatumOrder(checkToy, GDTDatumOrder.Secondary, relatedCheckToys, featsMissingSizeChecks);
            FindRelatedCheckToysByDatumOrder(checkToy, GDTDatumOrder.Tertiary, relatedCheckToys, featsMissingSizeChecks);

            //We may have found the primary check toy itself along the way.
            relatedCheckToys.Remove(checkToy);

            //Remove any redundant check toys from our findings.
            List<GDTCheckToy> uniqueCheckToys = new List<GDTCheckToy>(new HashSet<GDTCheckToy>(relatedCheckToys));
            // The list is refilled in place because callers hold a reference to it.
            relatedCheckToys.Clear();
            relatedCheckToys.AddRange(uniqueCheckToys);
        }
        #endregion

        #region CheckToy => GARSALIA.GDT
        /// <summary>
        /// Retrieve the primary GDTCheck object for the GDTCheckToy
        /// </summary>
        /// <param name="checkToy"></param>
        /// <returns></returns>
        public static GDTCheck GetGDTCheckSingle(this GDTCheckToy checkToy, GDTMetroReuseMgr reuseMgr, GDTResults res)
        {
            //1. construct the check object
            GDTCheck check = checkToy.CreateCheckObject();
            if (check == null)
            {
                // ErrorMessages is overwritten here, so any earlier message in res is lost.
                res.ErrorMessages = "unsupported check type - failed to create check object";
                return null;
            }
            check.Name = checkToy.Name;

            //Tolerance zone construction geometries can serve as datums.
            //In such cases, we must treat the check's constructed tolerance feature's nominal geometry as a datum,
            //with an exception for a few check cases like parallelism and straightness.
            //Such constructed geoms must not be treated as feature under tolerance.
            bool usingConstructedToleranceZoneAsDatums =
                checkToy is GDTCheckFlatnessToy ||
                checkToy is GDTCheckCircularityToy ||
                checkToy is GDTCheckCylindricityToy ||
                checkToy is GDTCheckStraightnessToy ||
                checkToy is GDTCheckPerpendicularityToy ||
                checkToy is GDTCheckParallelismToy ||
                checkToy is GDTCheckConcentricityToy ||
                checkToy is GDTCheckCircularRunoutToy ||
                checkToy is GDTCheckTotalRunoutToy;

            //2. GDT constructor needs geometry (nominal and actual) and points (actual only)
            check.Features = checkToy.GetGDTFeatures(reuseMgr, !usingConstructedToleranceZoneAsDatums, GDTDatumOrder.Invalid, res);
            // A null feature list signals an error already written to res; an empty list is not an
            // error and passes through.
            if (check.Features == null) return null;

            //3. GDT needs to know all the Datums that are affecting the check (in order)
            check.Datums = checkToy.GetGDTDatums(reuseMgr, !usingConstructedToleranceZoneAsDatums, res);
            // Datums are built after the check's features, so a datum on the same geometry reuses
            // the feature built for the check.
            if (check.Datums == null) return null;

            return check;
        }

        /// <summary>
        /// Retrieve the primary and related GDTChecks.
        /// </summary>
        /// <param name="primaryCheckToy">The primary check to retrieve a GDTCheck for.</param>
        /// <param name="primaryGDTCheck">Outputs the primary GDTCheck corresponding to the primary check toy.</param>
        /// <param name="relatedGDTChecks">Outputs a list of related GDTChecks that are associated with the primary check, but not the primary check itself.</param>
        public static bool GetGDTCheck(this GDTCheckToy primaryCheckToy, out GDTCheck primaryGDTCheck, out List<GDTCheck> relatedGDTChecks, GDTResults res)
        {
            primaryGDTCheck = null;
            relatedGDTChecks = new List<GDTCheck>();

            //At times, we need to incorporate other check definitions into our check framework. 
            //For example, we may need related size checks that legacy Metrology users did not specifically include.
            List<GDTCheckToy> relatedCheckToys = new List<GDTCheckToy>();
            List<GeometryConstruction> featsMissingSizeChecks = new List<GeometryConstruction>();
            // Related size checks and features lacking one are gathered before any GDT object is
            // built, so the reuse manager below can share features across all of them.
            primaryCheckToy.FindRelatedCheckToys(relatedCheckToys, featsMissingSizeChecks);

            //Remove duplicates.
            List<GeometryConstruction> uniqueFeatsMissingSizeChecks = new List<GeometryConstruction>(new HashSet<GeometryConstruction>(featsMissingSizeChecks));
            featsMissingSizeChecks.Clear();
            featsMissingSizeChecks.AddRange(uniqueFeatsMissingSizeChecks);

            //Now that we know what we're actually going to try and construct, we must procure GARSALIA.GDT features.
            //We want to keep the track of GARSALIA.GDT features between the primary and related checks.
            GDTMetroReuseMgr reuseMgr = new GDTMetroReuseMgr();

            //Feed the primary check into GARSALIA.GDT.
            primaryGDTCheck = primaryCheckToy.GetGDTCheckSingle(reuseMgr, res);
            if (primaryGDTCheck == null) return false;

            //Feed the related checks into GARSALIA.GDT.  These checks only exist to support the primary check during FromAsPlanned operations.
            foreach (GDTCheckToy relatedCheckToy in relatedCheckToys)
            {
                var relatedCheck = relatedCheckToy.GetGDTCheckSingle(reuseMgr, res);
                // Any related check that fails makes the whole call fail; the primary check
                // remains in the out parameter even then.
                if (relatedCheck == null) return false;
                relatedGDTChecks.Add(relatedCheck);
            }

            //Feed synthesized diameter checks into GARSALIA.GDT, for features that are affected by some other check's material modifier
            //(especially on datum features), but don't have their own check entities against which our framework can procure 
            //measurements and tolerances.
            foreach (GeometryConstruction featMissingSizeCheck in featsMissingSizeChecks)
            {
                StringBuilder sb = new StringBuilder();
                try
                {
                    // Every outcome of this loop, including each early continue, is traced by the
                    // finally block below, so each skipped feature leaves a log line saying why it
                    // was skipped.
                    sb.Append("synthesize GDT diameter for " + featMissingSizeCheck.Name);

                    GeometryBase nomGeom = featMissingSizeCheck.GetNominalOrComputedNominal()?.GetGeometry();
                    if (nomGeom == null)
                    {
                        sb.Append(", ERROR: no nominal geom available");
                        continue;
                    }

                    IRadius circleOrCone = nomGeom as IRadius;
                    if (circleOrCone == null)
                    {
                        sb.Append(", ERROR: nominal geom (" + nomGeom.GetType().Name + ") does not provide a radius");
                        continue;
                    }

                    // Diameter nominal is twice the nominal radius; a radius of 5.0 gives a
                    // nominal diameter of 10.0.
                    double diameterNomValue = circleOrCone.Radius * 2;

                    ToleranceItem toleranceItem = null;
                    ToleranceItem toleranceDiameterItem = featMissingSizeCheck.CriteriaTolerances.Find(Criteria.Type.Diameter);
                    if (toleranceDiameterItem != null)
                    {
                        sb.Append(string.Format(", using diameter criteria {0}", toleranceDiameterItem.Tolerance));
                        toleranceItem = new ToleranceItem(toleranceDiameterItem);
                    }
                    else
                    {//Or maybe it has a radius criteria that we can transform into a diameter.
                        ToleranceItem toleranceRadiusItem = featMissingSizeCheck.CriteriaTolerances.Find(Criteria.Type.Radius);
                        if (toleranceRadiusItem != null)
                        {
                            sb.Append(string.Format(", using radius criteria {0}", toleranceRadiusItem.Tolerance));
                            toleranceItem = new ToleranceItem(toleranceRadiusItem);
                            // The radius tolerance band is doubled to match the diameter nominal;
                            // a radius band of +0.05/-0.02 becomes +0.10/-0.04 on diameter. The
                            // item is a new ToleranceItem built from the radius item before
                            // scaling.
                            toleranceItem.Tolerance.Scale(2);//Diameter tolerance = 2 x radius
                        }
                    }

                    if (toleranceItem == null)
                    {
                        sb.Append(", ERROR: no diameter or radius criteria available");
                        continue;
                    }

                    // The synthesized check is built as plus/minus, so a criteria with only one
                    // side set is skipped rather than given a one-sided band.
                    if (!(toleranceItem.Tolerance.UseLow && toleranceItem.Tolerance.UseHigh))
                    {
                        sb.Append(", ERROR: criteria tolerance does not have both low and high");
                        continue;
                    }

                    // The synthesized check reuses the feature already built for the primary or
                    // related checks through the shared reuse manager. A feature that no earlier
                    // check registered is skipped here, because no new feature is built at this
                    // point.
                    GDTFeature sharedFeature = reuseMgr.GetFeature(featMissingSizeCheck);
                    if (sharedFeature == null)
                    {
                        sb.Append(", ERROR: unable to retrieve shared feature");
                        continue;
                    }
                    //NOTE: We're not procuring the check's measurements; those will be taken as-is from the feature.
                    //At this juncture, the measurements on the feature are usually ones that the user just manually entered.
                    //However, if the check's value is negative, Evaluate would throw an exception (because the upper tol is less than the lower).
                    //Doing that dynamically would be complicated and resource intensive, so instead just use the most extreme
                    //value for the metrology to correctly deem the check an out-of-spec fail.
                    GDTCheckDiameter synthesizedDiameterCheck = new GDTCheckDiameter()
                    {
                        Name = "Synthesized Check for " + featMissingSizeCheck.Name,
                        Features = new List<GDTFeature>() { sharedFeature },
                        Tolerance = new GDTDimensionTolPlusMinus()
                        {
                            Nominal = diameterNomValue,
                            Plus = toleranceItem.Tolerance.HighTol,
                            Minus = toleranceItem.Tolerance.LowTol
                        }
                    };
                    relatedGDTChecks.Add(synthesizedDiameterCheck);
                    sb.Append(", success!");
                }
                finally
                {
                    // The builder always holds at least the opening text, so one trace line is
                    // written for every feature attempted.
                    if (sb.Length > 0)
                        logger.Trace(sb.ToString());
                }
            }

            // True even when some synthesized checks were skipped; those skips show only in the
            // trace.
            return true;
        }

        /// <summary>
        /// Get GDT feature list from the parent GDTCheckToy
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="nominalGeomRequired"></param>
        /// <returns>null means error</returns>
        public static List<GDTFeature> GetGDTFeatures(this Toy parent, GDTMetroReuseMgr reuseMgr, bool nominalGeomRequired, GDTDatumOrder datumOrder, GDTResults res)
        {
            // Returns null on error with res set, an empty list when the parent has no geometry
            // constructions, and otherwise one feature per construction in order.
            List<GDTFeature> result = new List<GDTFeature>();

            List<GeometryConstruction> geomList = null;
            bool getFeaturesForParentCheck = false;
            var check = parent as GDTCheckToy;
            if (check != null)
            {
                geomList = check.GetGeometryConstructionsForCheck();
                getFeaturesForParentCheck = true;
            }
            else
            {
                GeometryConstruction geom = parent as GeometryConstruction;
                if (geom != null)
                {
                    geomList = new List<GeometryConstruction>() { geom };
                }
            }

            if (!geomList.HasElements()) return result;

            foreach (GeometryConstruction geom in geomList)
            {
                // A feature already built for this construction is reused as is, so its nominal,
                // actual and measurements come from its first build.
                GDTFeature feature = reuseMgr.GetFeature(geom);
                if (feature != null)
                {
                    result.Add(feature);
                }
                else
                {
                    GeometryBase mGeom = null;
                    GeometryBase mGeomDefault = null;
                    List<GDTMeasurement> mMeaps = null;

                    //Procure geometry for nominal.
                    //(At least one feature must be defined if nominalGeomRequired is true)
                    PhysicalToy nomToy = geom.GetNominalOrComputedNominal();
                    // Without a nominal toy, construction goes on only when nominal geometry is
                    // optional; a default template geometry stands in later.
                    if (nomToy == null && nominalGeomRequired)
                    {
                        if (getFeaturesForParentCheck)
                            res.ErrorMessages = Strings.check_has_no_nominal;
                        else
                            res.ErrorMessages = GARSALIA.GDT.GdtTranslationHelper.TranslateGDT(GARSALIA.GDT.GdtTranslationHelper.GetLocalizationKey(datumOrder)) + " " + Strings.datum_has_no_nominal;
                        return null;
                    }

                    //Procure geometry for actual.
                    //(This is only required for the representation.)
                    GeometryBase mGeomActual = null;
                    bool procuredFromCadFeature = false;
                    CADFeatureBehavior cfb = geom.Behavior as CADFeatureBehavior;
                    if (cfb != null)
                    {
                        CADFeatureToy nomCadToy = nomToy as CADFeatureToy;
                        if (nomCadToy != null)
                        {
                            mGeom = new CADFeature()
                            {
                                Model = nomCadToy.GetCADToy()?.Model,
                                FeatureIDs = nomCadToy.ElementPaths?.Select(ep => ep.Path)?.ToList()
                            };

                            // Edge projections are skipped; only surface probe projections become
                            // measurements.
                            mMeaps = cfb.ProjectionData.Where(r => !r.edgeProjection).Select(r => new GDTMeasurement()
                            {
                                Point = r?.probeCenter != null ? new NVector(r.probeCenter) : null,
                                ProbingDirection = null,
                                Radius = r != null ? r.probeOffset : 0,
                                ProjectedPoint = r?.projectedPoint != null ? new NVector(r.projectedPoint) : null,
                                ProjectedNormal = r?.projectedNormal != null ? new NUnitVector(r.projectedNormal) : null
                            }).ToList();
                            procuredFromCadFeature = true;
                        }
                    }

                    if (!procuredFromCadFeature)
                    {
                        if (nomToy != null)
                        {
                            mGeom = nomToy.GetGeometry();
                            if (mGeom == null && nominalGeomRequired)
                            {
                                if (getFeaturesForParentCheck)
                                    res.ErrorMessages = Strings.check_nominal_has_no_geom;
                                else
                                    res.ErrorMessages = GARSALIA.GDT.GdtTranslationHelper.TranslateGDT(GARSALIA.GDT.GdtTranslationHelper.GetLocalizationKey(datumOrder)) + " " + Strings.datum_nominal_has_no_geom;
                                return null;
                            }
                        }

                        //Procure default geometry, used only for representation.
                        if (mGeom == null)
                        {
                            // The default geometry comes from a fresh toy made by the
                            // construction's behavior and is used only as a template for the
                            // nominal.
                            mGeomDefault = geom?.TypedBehavior?.MakeToy() is PhysicalToy def ? def.GetGeometry() : null;
                            if (mGeomDefault == null)
                            {
                                if (getFeaturesForParentCheck)
                                    res.ErrorMessages =
                                        Strings.check_has_no_nominal_and_unable_to_create_default_geom;
                                else
                                    res.ErrorMessages =
                                        GdtTranslationHelper.TranslateGDT(GdtTranslationHelper.GetLocalizationKey(
                                            datumOrder)) + " " + Strings.datum_has_no_nominal_and_unable_to_create_default_geom;
                                return null;
                            }
                        }

                        //Procure measurements.
                        List<PointToy> points = geom.GetMeasurementsForGDT();
                        // With no measured points, a valid actual geometry stands in; without
                        // either the feature fails.
                        if (!points.HasElements())
                        {
                            PhysicalToy actualPhysicalToy = geom.GetActualPhysicalToy();
                            if (actualPhysicalToy?.Valid == true)
                                mGeomActual = actualPhysicalToy.GetGeometry();
                            else
                            {
                                res.ErrorMessages = Strings.Feature_has_no_measurements;
                                return null;
                            }
                        }

                        // Points are checked again because the branch above may have used the
                        // actual geometry instead of points.
                        if (points.HasElements())
                            mMeaps = points.Select(pt => new GDTMeasurement(pt.Point, pt.GetProbingDirection(), pt.GetTargetOffset(), null, null)).ToList();
                    }

                    if (mGeom != null)
                    {
                        // The nominal geometry is copied before its normal flag is changed, so the
                        // model's nominal stays untouched.
                        mGeom = mGeom.MakeCopy();
                        PhysicalToy actualToy = geom?.GetActual() as PhysicalToy;
                        GeometryBase actualGeom = actualToy?.GetGeometry();
                        if (actualGeom != null)
                        {
                            // The nominal takes its inward-positive-normals flag from the actual
                            // geometry, so both use one side convention; types without the flag
                            // keep it unchanged.
                            SetGeomInwardPositiveNormalsFlag(mGeom, GetGeomInwardPositiveNormalsFlag(actualGeom));
                        }
                    }

                    //Construct the feature (with geometry defined by either 1. mGeom (nominal geom, if it was defined) or 2. mGeomDefault (default geom, if nominal geom wasn't defined))
                    feature = new GDTFeature()
                    {
                        Name = geom.Name,
                        //Assign nominal geometry, or default geometry if nominal geometry wasn't defined.
                        Nominal = mGeom != null ? mGeom : new GDTGeomTemplate() { TemplateGeom = mGeomDefault },
                        Actual = mGeomActual,
                        Measurements = mMeaps
                    };
                    result.Add(feature);

                    //Just for circle features - when doing Form checks and the result is OutOfProcessBounds, Frame will crash inside its graphics middleware.
                    //We need to give it actual geom to prevent it from invoking OutOfProcessBounds.
                    //Frame seems to be okay in all other cases if we don't assign actual geom (even if this check appears in a Datum context).
                    if ((mGeom ?? mGeomDefault) is Circle)
                    {
                        // Only a circle with exactly one measurement gets its actual replaced by
                        // the latest valid actual circle.
                        if ((mMeaps?.Count ?? 0) == 1)
                        {
                            //Point features are only allowed to have one measurement.
                            //We substitute this feature actual with the most recent measured actual.
                            //(It's the most recent measured actual if it's valid).
                            PhysicalToy actualPhysicalToy = geom.GetActualPhysicalToy();
                            if (actualPhysicalToy?.Valid == true)
                            {
                                GeometryBase actualGeom = actualPhysicalToy.GetGeometry();
                                if (actualGeom is Circle)
                                    feature.Actual = actualGeom;
                            }
                        }
                    }

                    // Registering after build means later checks and datums in the same call reuse
                    // this feature.
                    reuseMgr.RegisterFeature(geom, feature);
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieve the InwardPositiveNormals property, where possible for some derived GeometryBase class instance.
        /// </summary>
        /// <param name="geom"></param>
        /// <returns></returns>
        public static bool GetGeomInwardPositiveNormalsFlag(this GeometryBase geom)
        {
            // Types without the flag report false.
            Circle circle = geom as Circle;
            if (circle != null) return circle.InwardPositiveNormals;

            Cone cone = geom as Cone;
            if (cone != null) return cone.InwardPositiveNormals;

            Cylinder cylinder = geom as Cylinder;
            if (cylinder != null) return cylinder.InwardPositiveNormals;

            Ellipse ellipse = geom as Ellipse;
            if (ellipse != null) return ellipse.InwardPositiveNormals;

            Paraboloid paraboloid = geom as Paraboloid;
            if (paraboloid != null) return paraboloid.InwardPositiveNormals;

            Slot slot = geom as Slot;
            if (slot != null) return slot.InwardPositiveNormals;

            Sphere sphere = geom as Sphere;
            if (sphere != null) return sphere.InwardPositiveNormals;

            Torus torus = geom as Torus;
            if (torus != null) return torus.InwardPositiveNormals;

            return false;
        }

        /// <summary>
        /// Assigns the InwardPositiveNormals property, where possible for some derived GeometryBase class instance.
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="value"></param>
        public static void SetGeomInwardPositiveNormalsFlag(this GeometryBase geom, bool value)
        {
            // Types without the flag are left unchanged.
            Circle circle = geom as Circle;
            if (circle != null)
            {
                circle.InwardPositiveNormals = value;
                return;
            }

            Cone cone = geom as Cone;
            if (cone != null)
            {
                cone.InwardPositiveNormals = value;
                return;
            }

            Cylinder cylinder = geom as Cylinder;
            if (cylinder != null)
            {
                cylinder.InwardPositiveNormals = value;
                return;
            }

            Ellipse ellipse = geom as Ellipse;
            if (ellipse != null)
            {
                ellipse.InwardPositiveNormals = value;
                return;
            }

            Paraboloid paraboloid = geom as Paraboloid;
            if (paraboloid != null)
            {
                paraboloid.InwardPositiveNormals = value;
                return;
            }

            Slot slot = geom as Slot;
            if (slot != null)
            {
                slot.InwardPositiveNormals = value;
                return;
            }

            Sphere sphere = geom as Sphere;
            if (sphere != null)
            {
                sphere.InwardPositiveNormals = value;
                return;
            }

            Torus torus = geom as Torus;
            if (torus != null)
            {
                torus.InwardPositiveNormals = value;
                return;
            }
        }

        /// <summary>
        /// Get a list of GDTDatumUse by the datum order
        /// </summary>
        /// <param name="datumBucket">The Bucket contains the datums used by the check.</param>
        /// <param name="datumOrder">The datum order of this datum array</param>
        /// <returns></returns>
        public static List<GDTDatumUse> GetGDTDatumsForSpecifiedOrder(this Node datumBucket, GDTDatumOrder datumOrder, GDTMetroReuseMgr reuseMgr, bool nominalGeomRequired, GDTResults res)
        {
            List<GDTDatumUse> allDatumUseInCheck = new List<GDTDatumUse>();

            GarsaliaThreadSafeList<Thing> bucketNodes = datumBucket?.Children;
            if (!bucketNodes.HasElements()) return allDatumUseInCheck;

            foreach (Thing bucketNode in bucketNodes)
            {
                Cubby bucketCubby = bucketNode as Cubby;
                if (bucketCubby != null)
                {
                    GeometryConstruction geom = bucketCubby.GetToy() as GeometryConstruction;
                    if (geom != null)
                    {
                        // A datum already built for this construction is reused; only the datum
                        // use, with its order and modifier, is new for each bucket entry.
                        GDTDatum datum = reuseMgr.GetDatum(geom);
                        if (datum == null)
                        {
                            datum = new GDTDatum();
                            datum.Name = geom.Name;

                            // On failure the message is prefixed with the datum order and either
                            // wraps the message already in res or falls back to a generic one.
                            datum.Features = geom.GetGDTFeatures(reuseMgr, nominalGeomRequired, datumOrder, res);
                            if (datum.Features == null)
                            {
                                string msg = String.Format("{0} {1}, ", datumOrder, Strings.Datum);
                                if (res.ErrorMessages.HasElements())
                                {
                                    msg += res.ErrorMessages; //already has a fully localized message
                                }
                                else
                                {
                                    msg += Strings.unable_to_setup_feature;
                                }
                                res.ErrorMessages = msg;
                                return null;
                            }

                            reuseMgr.RegisterDatum(geom, datum);
                        }

                        GDTDatumUse datumUse = new GDTDatumUse();
                        datumUse.Datum = datum;
                        datumUse.DatumOrder = datumOrder;
                        // With no modifier child the datum use stays at None.
                        datumUse.Mod = GDTMatMod.None;

                        GDTMatModToy matMod = bucketCubby.GetSpecificSingleChild<GDTMatModToy>();
                        if (matMod != null)
                        {
                            datumUse.Mod = matMod.Mod;
                        }

                        allDatumUseInCheck.Add(datumUse);
                    }
                }
            }

            return allDatumUseInCheck;
        }

        /// <summary>
        /// Get the datums
        /// </summary>
        /// <param name="checkToy"></param>
        /// <param name="nominalGeomRequired">true: the check is NOT form check; so datum nominal is required; false: form check; nominal is not required</param>
        /// <param name="res">error return</param>
        /// <returns>null means error</returns>
        public static List<GDTDatumUse> GetGDTDatums(this GDTCheckToy checkToy, GDTMetroReuseMgr reuseMgr, bool nominalGeomRequired, GDTResults res)
        {
            // Datums are appended in primary, secondary, tertiary order; a missing bucket is
            // skipped, but any failing bucket fails the whole list with null.
            List<GDTDatumUse> allDatumUseInCheck = new List<GDTDatumUse>();

            //GDT nicely broke the datum array into buckets based on the order
            Node[] buckets = new Node[] {
                checkToy?.GetDatumBucketPrimary(),
                checkToy?.GetDatumBucketSecondary(),
                checkToy?.GetDatumBucketTertiary()
            };
            //WARNING: Must maintain positional correlation with the bucket order.
            GDTDatumOrder[] datumOrders = new GDTDatumOrder[] { GDTDatumOrder.Primary, GDTDatumOrder.Secondary, GDTDatumOrder.Tertiary };

            for (int i = 0; i < buckets.Length; i++)
            {
                // Buckets and orders are paired by index, so both arrays must keep the same order.
                Node bucket = buckets[i];
                GDTDatumOrder order = datumOrders[i];

                if (bucket == null) continue;

                List<GDTDatumUse> result = bucket.GetGDTDatumsForSpecifiedOrder(order, reuseMgr, nominalGeomRequired, res);
                if (result == null) return null;

                allDatumUseInCheck.AddRange(result);
            }

            return allDatumUseInCheck;
        }
        #endregion
    }
}
