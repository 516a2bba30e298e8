/*
 * Converts the program's GD&T model (checks, features, datum references and measured points) into
 * objects of the analysis engine aliased as Gat and Geo, and copies selected engine output back
 * into GDTResults. A caller builds datums with GetDatums, the toleranced feature with GetFeature
 * and the annotation with GetAnnotation. The first two send every measured point through
 * GetProbePointCollection and evaluate features as they are built. Features and datums pass
 * through a PrizMetrikGDTReuseMgr, so a GDTFeature or GDTDatum used by several checks maps to one
 * engine object. GetAnnotation also returns a callback that, when invoked, copies tolerance-zone
 * sizes, amounts out and datum transforms from the annotation into a GDTResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.CAD;

using Gat = PrizMetrik.GdtAnalysis;
using Geo = PrizMetrik.Geometry;
using Gas = PrizMetrik.GdtAnalysisSupport;

namespace GARSALIA.GDT.PrizMetrik
{
	/// <summary>
	/// Apart from the locked name counter further down, the methods keep no state between calls.
	/// Everything else lives in the objects passed in or in the reuse manager supplied by the
	/// caller.
	/// </summary>
	internal static class PrizMetrikGDTMarshaller
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PrizMetrikGDTMarshaller");

		#region Lower-level marshalling

		/// <summary>
		/// A null vector becomes a default-constructed GeoPoint rather than null, so callers such
		/// as GetProbePointCollection can pass the result straight to engine constructors. The
		/// coordinates of that default are decided by the Geo type.
		/// </summary>
		public static Geo.GeoPoint GetGeoPoint(this NVector nv)
		{
			if (nv == null) {
				return new Geo.GeoPoint();
			}
			else {
				return new Geo.GeoPoint(nv.x, nv.y, nv.z);
			}
		}

		/// <summary>
		/// Uses the same null rule as GetGeoPoint and copies x, y and z into a plain GeoVector.
		/// GetAnnotation uses this form for perpendicularity, parallelism and angularity
		/// directions, while flatness, straightness and the profile checks use GetGeoUnitVector.
		/// Swapping one for the other changes which engine type the annotation receives.
		/// </summary>
		public static Geo.GeoVector GetGeoVector(this NUnitVector nuv)
		{
			if (nuv == null) {
				return new Geo.GeoVector();
			}
			else {
				return new Geo.GeoVector(nuv.x, nuv.y, nuv.z);
			}
		}

		/// <summary>
		/// Unit-vector twin of GetGeoVector with the same null-to-default rule. A null Direction on
		/// a check therefore reaches the annotation as a default GeoUnitVector instead of throwing.
		/// </summary>
		public static Geo.GeoUnitVector GetGeoUnitVector(this NUnitVector nuv)
		{
			if (nuv == null) {
				return new Geo.GeoUnitVector();
			}
			else {
				return new Geo.GeoUnitVector(nuv.x, nuv.y, nuv.z);
			}
		}

		/// <summary>
		/// Packs the transform's 3×3 rotation and X, Y, Z translation into a row-major 4×4
		/// homogeneous matrix, with the translation in the last column and a fixed 0,0,0,1 bottom
		/// row. For example, an identity rotation with X=5, Y=0, Z=2 moves the point (1,1,1) to
		/// (6,1,3). Every post-evaluation callback in GetAnnotation uses this to turn the
		/// annotation's datum transforms into NTransform values.
		/// </summary>
		public static NTransform GetNTransform(this Geo.GeoTransform p)
		{
			NTransform nt = new NTransform();
			nt.SetFromRowMajorArray(new double[] {
			p.R1C1, p.R1C2, p.R1C3, p.X,
			p.R2C1, p.R2C2, p.R2C3, p.Y,
			p.R3C1, p.R3C2, p.R3C3, p.Z,
			      0,       0,       0, 1,});
			return nt;
		}

		/// <summary>
		/// Only COMPLIES maps to Pass and only DOES_NOT_COMPLY maps to Fail. NOT_EVALUATED, INVALID
		/// and every other value share the default branch and become Unknown.
		/// </summary>
		public static GDTResults.Status GetStatus(this Gat.GdtAnnotation.GdtEvaluationStatus pzStatus)
		{
			GDTResults.Status res;
			switch (pzStatus) {
				case Gat.GdtAnnotation.GdtEvaluationStatus.DOES_NOT_COMPLY:
					res = GDTResults.Status.Fail;
					break;
				case Gat.GdtAnnotation.GdtEvaluationStatus.COMPLIES:
					res = GDTResults.Status.Pass;
					break;
				case Gat.GdtAnnotation.GdtEvaluationStatus.NOT_EVALUATED:
				case Gat.GdtAnnotation.GdtEvaluationStatus.INVALID:
				default:
					res = GDTResults.Status.Unknown;
					break;
			}
			return res;
		}
		#endregion

		#region Prizmetrik probe points

		/// <summary>
		/// Builds one engine probe point per measurement, in list order, from the measured point,
		/// an inbound actual direction, a point and normal on the nominal surface, and the
		/// measurement's Radius unchanged. A null list gives an empty collection, never null. A
		/// measurement with missing data still yields a probe point filled with defaults, so the
		/// output count always equals the input count. nominalGeom may be null, as GetDummyFeature
		/// and GetGeomOfTypeFromMeasurements pass it; then only projections already stored on each
		/// measurement are used.
		/// </summary>
		public static Gat.ProbePointCollection GetProbePointCollection(this List<GDTMeasurement> meas, GeometryBase nominalGeom, PrizMetrikLog prizLog, string featName)
		{
			Gat.ProbePointCollection prizPts = new Gat.ProbePointCollection();
			if (meas != null) {
				int idx = -1;
				foreach (GDTMeasurement pt in meas) {
					idx++;
					{
						string tmp = idx.ToString("D4");
					}

					// First, marshal the projected point and normal. When available, this is used for surface deviation.
					Geo.GeoPoint prjPt = new Geo.GeoPoint();
					Geo.GeoVector prjVec = new Geo.GeoVector();
					// The measurement's own ProjectedPoint and ProjectedNormal win only when both
					// are set. If either is missing, the point is projected onto nominalGeom
					// instead. If that is also impossible, both stay default-constructed.
					if (pt.ProjectedPoint != null && pt.ProjectedNormal != null) {
						prjPt = pt.ProjectedPoint.GetGeoPoint();
						prjVec = pt.ProjectedNormal.GetGeoVector();
					}
					else if (pt.Point != null && nominalGeom != null) {
						// Only use this projection when the fit process didn't do it (circles, cylinders, etc.)
						PointAndNormal pn = nominalGeom.ProjectPoint(pt.Point);
						// ProjectPoint may return null or a result without a normal, and in either
						// case the defaults are kept. pn.point itself is not tested, but
						// GetGeoPoint turns a null point into a default point.
						if (pn != null && pn.normal != null) {
							prjPt = pn.point.GetGeoPoint();
							prjVec = pn.normal.GetGeoVector();
						}
					}


					// Now the scanned point and normal.
					Geo.GeoPoint actPt;
					{
						NVector tmpPt = pt.Point;	// Working around a GetGeoPoint issue.
						actPt = tmpPt?.GetGeoPoint();
					}
					// A measurement without a Point still produces a probe point at the default
					// location, which keeps measurements and probe points matched one to one.
					if (actPt == null) {
						actPt = new Geo.GeoPoint();
					}

					Geo.GeoVector actVec;
					// Without a probing direction the actual vector stays a default GeoVector,
					// which the CADFeature rule below may still replace.
					if (pt.ProbingDirection != null) {
						// Reverse it, so that it's inbound to the surface (because the stuff we're analyzing
						// expects the surface to move into the probe)
						NUnitVector nv = new NUnitVector(pt.ProbingDirection);
						nv.Reverse();
						actVec = nv.GetGeoVector();
					}
					else {
						actVec = new Geo.GeoVector();
					}

					// Apparently the analysis engine doesn't like the normals on surface profile features
					// to be flipped, unlike other feature types.
					if (nominalGeom is CADFeature) {
						// For CAD surfaces the reversed probing direction is discarded and the
						// actual vector becomes a copy of the projected normal. If no projection
						// was found, that copy is the default vector set at the top of the loop.
						// The test is on the runtime type of nominalGeom, so it never applies when
						// nominalGeom is null.
						actVec = new Geo.GeoVector(prjVec.I, prjVec.J, prjVec.K);
					}

					// The constructor takes, in order, the actual point, actual vector, projected
					// point, projected vector and radius. The two point/vector pairs must not be
					// swapped.
					prizPts.Add(new Gat.ProbePoint(actPt, actVec, prjPt, prjVec, pt.Radius));
				}
			}
			return prizPts;
		}
		#endregion

		#region Prizmetrik GdtMCM, GdtAnnotation, and ancillary marshalling

		/// <summary>
		/// None is mapped to RFS; any unknown value is mapped to LMC.
		/// </summary>
		public static Gat.GdtMCM GetMatMod(this GDTMatMod mod)
		{
			Gat.GdtMCM res;
			switch (mod) {
				case GDTMatMod.LMC:
					res = Gat.GdtMCM.at_LMC;
					break;
				case GDTMatMod.MMC:
					res = Gat.GdtMCM.at_MMC;
					break;
				case GDTMatMod.None:
				case GDTMatMod.RFS:
					res = Gat.GdtMCM.at_RFS;
					break;
				default:
					res = Gat.GdtMCM.at_LMC;
					break;
			}
			return res;
		}

		/// <summary>
		/// Builds the engine annotation that matches the runtime type of check, fills its tolerance
		/// settings, and returns through postEvalResultsUpdater a callback that later copies engine
		/// results into a GDTResults. The type tests use `as` in a fixed order and the first match
		/// wins, so a check class deriving from a type tested earlier takes that earlier branch.
		/// res must not be null, because it is written before any test. An unsupported type returns
		/// null, sets res.ErrorMessages and leaves the callback null.
		/// </summary>
		public static Gat.GdtAnnotation GetAnnotation(this GDTCheck check, out Action<GDTResults> postEvalResultsUpdater, GDTResults res)
		{
			// The callback stays null for flatness, circularity, cylindricity and unsupported
			// checks, so callers must test it before invoking it.
			postEvalResultsUpdater = null;
			GDTResults dc = res;	// Useful for editing this method with AWE (but not needed with R#)
			dc.AllowedTolerance = null;	// assume the result status can be computable
			// Most branches copy the annotation's tolerance into res.AllowedTolerance right after
			// setting it. The diameter, radius and width branches do not, so for them
			// AllowedTolerance stays null.
			Gat.GdtAnnotation ga = null;

			// Per-unit-area evaluation is switched on only when the chosen shape has usable
			// positive sizes. For example, Rectangular with Length 25 and Width 25 enables
			// pAREA_DIMENSIONAL, while Rectangular with Width missing or 0 leaves PerUnitArea
			// unset here. Circular needs a positive diameter in the same way.
			GDTCheckFlatness flCheck = check as GDTCheckFlatness;
			if (flCheck != null) {
				Gat.GdtFlatness flAnnot = new Gat.GdtFlatness();
				flAnnot.Tolerance = flCheck.Tolerance;
				if (flCheck.PerUnitAreaType == GDTFlatnessPerUnitAreaType.Rectangular) {
					if (flCheck.PerUnitAreaLength.HasValue && flCheck.PerUnitAreaWidth.HasValue && flCheck.PerUnitAreaLength > 0 && flCheck.PerUnitAreaWidth > 0) {
						flAnnot.PerUnitArea = true;
						flAnnot.PerUnitAreaType = Gat.GdtFlatness.GdtPerUnitAreaType.pAREA_DIMENSIONAL;
						flAnnot.PerUnitAreaLength = flCheck.PerUnitAreaLength.GetValueOrDefault();
						flAnnot.PerUnitAreaWidth = flCheck.PerUnitAreaWidth.GetValueOrDefault();
					}
				}
				else if (flCheck.PerUnitAreaType == GDTFlatnessPerUnitAreaType.Circular) {
					if (flCheck.PerUnitAreaDiameter.HasValue && flCheck.PerUnitAreaDiameter > 0) {
						flAnnot.PerUnitArea = true;
						flAnnot.PerUnitAreaType = Gat.GdtFlatness.GdtPerUnitAreaType.pAREA_DIAMETER;
						flAnnot.PerUnitAreaDiameter = flCheck.PerUnitAreaDiameter.GetValueOrDefault();
					}
				}
				// Step-over percentages are forwarded whenever they are positive, whether or not
				// per-unit area was enabled above. Zero or negative values leave the engine
				// default in place.
				if (flCheck.PerUnitAreaLengthStepOverPercent.HasValue && flCheck.PerUnitAreaLengthStepOverPercent > 0) {
					flAnnot.PerUnitAreaLengthStepOverPercent = flCheck.PerUnitAreaLengthStepOverPercent.GetValueOrDefault();
				}
				if (flCheck.PerUnitAreaWidthStepOverPercent.HasValue && flCheck.PerUnitAreaWidthStepOverPercent > 0) {
					flAnnot.PerUnitAreaWidthStepOverPercent = flCheck.PerUnitAreaWidthStepOverPercent.GetValueOrDefault();
				}
				// Direction is always forwarded, and a null Direction arrives as the default unit
				// vector from GetGeoUnitVector.
				flAnnot.SetPerUnitAreaLengthDirection(flCheck.Direction.GetGeoUnitVector());
				// The allowance is read back from the annotation rather than from the check, so it
				// reports whatever the Tolerance setter stored.
				res.AllowedTolerance = flAnnot.Tolerance;
				ga = flAnnot;
			}
			else {
				// Circularity sets only the tolerance and optional cross-section criteria, and
				// gets no post-evaluation callback.
				GDTCheckCircularity crCheck = check as GDTCheckCircularity;
				if (crCheck != null) {
					Gat.GdtCircularity crAnnot = new Gat.GdtCircularity();
					crAnnot.Tolerance = crCheck.Tolerance;
					res.AllowedTolerance = crAnnot.Tolerance;
					if (crCheck.CrossSectionCriteria.HasValue) {
						crAnnot.CrossSectionCriteria = crCheck.CrossSectionCriteria.GetValueOrDefault();
					}
					ga = crAnnot;
				}
				else {
					GDTCheckCylindricity cyCheck = check as GDTCheckCylindricity;
					if (cyCheck != null) {
						Gat.GdtCylindricity cyAnnot = new Gat.GdtCylindricity();
						cyAnnot.Tolerance = cyCheck.Tolerance;
						res.AllowedTolerance = cyAnnot.Tolerance;
						ga = cyAnnot;
					}
					else {
						GDTCheckStraightness stCheck = check as GDTCheckStraightness;
						if (stCheck != null) {
							Gat.GdtStraightness stAnnot = new Gat.GdtStraightness();
							stAnnot.ZoneType = GetZoneType(stCheck);
							stAnnot.Tolerance = stCheck.Tolerance;
							res.AllowedTolerance = stAnnot.Tolerance;
							stAnnot.SetPlanarZoneVector(stCheck.Direction.GetGeoUnitVector());
							// Per-unit length needs a positive length, and the step-over
							// percentage is nested inside, so it is ignored whenever per-unit
							// length is off. For example, PerUnitLength 50 with step-over 25 sets
							// both, while PerUnitLength null with step-over 25 sets neither.
							if (stCheck.PerUnitLength.HasValue && stCheck.PerUnitLength > 0.0) {
								stAnnot.PerUnitLength = true;
								stAnnot.PerUnitLengthDistance = stCheck.PerUnitLength.GetValueOrDefault();
								if (stCheck.PerUnitLengthStepOverPercent.HasValue && stCheck.PerUnitLengthStepOverPercent > 0) {
									stAnnot.PerUnitLengthStepOverPercent = stCheck.PerUnitLengthStepOverPercent.GetValueOrDefault();
								}
							}
							// Reads the first straightness result and replaces the reported
							// allowance with its TolZoneSize when that exists and is non-zero. For
							// example, a nominal 0.1 becomes 0.15 if the engine reports a 0.15
							// zone. An empty result list or a zero size keeps the nominal value.
							// Straightness copies no datum transforms.
							postEvalResultsUpdater = r => {
								Gat.GdtStraightnessResultCollection st_reses = stAnnot.GetResults();
								if (st_reses?.Count > 0) {
									if ((st_reses[0]?.TolZoneSize ?? 0.0) != 0.0) {
										r.AllowedTolerance = st_reses[0].TolZoneSize;
									}
								}
							};
							// The modifier goes through GetMatMod, so an unrecognised check
							// modifier becomes LMC while None becomes RFS.
							stAnnot.Modifier = GetMatMod(stCheck.Mod);
							if (stCheck.CrossSectionCriteria.HasValue) {
								stAnnot.CrossSectionCriteria = stCheck.CrossSectionCriteria.GetValueOrDefault();
							}
							ga = stAnnot;
						}
						else {
							GDTCheckLineProfile pltCheck = check as GDTCheckLineProfile;
							if (pltCheck != null) {
								Gat.GdtLineProfile pltAnnot = new Gat.GdtLineProfile();
								pltAnnot.Tolerance = pltCheck.Tolerance;
								// Without an explicit outer tolerance the zone is split evenly, so
								// a total tolerance of 0.2 gives an outer value of 0.1. An
								// explicit OuterTolerance is used as given and is not compared
								// with the total.
								pltAnnot.OuterToleranceValue = pltCheck.OuterTolerance.HasValue ? pltCheck.OuterTolerance.GetValueOrDefault() : pltAnnot.Tolerance * 0.5;
								res.AllowedTolerance = pltAnnot.Tolerance;
								pltAnnot.SetPlanarZoneVector(pltCheck.Direction.GetGeoUnitVector());
								if (pltCheck.CrossSectionCriteria.HasValue) {
									pltAnnot.CrossSectionCriteria = pltCheck.CrossSectionCriteria.GetValueOrDefault();
								}
								// Copies the nominal datum, the fit from the actual datum and the
								// actual datum as NTransform values, and stores their composition
								// datum * fit * !act. `!` is the inverse, as its use for
								// fitFrameInv further down shows, and points are multiplied on the
								// right. So a point is first taken through the inverse of the
								// actual datum, then the fit, then the nominal datum. The same
								// assignments recur in every datum-related callback below.
								postEvalResultsUpdater = r => {
									NTransform datum = pltAnnot.GetNominalDatum().GetNTransform();
									NTransform fit = pltAnnot.GetFitFromActualDatum().GetNTransform();
									NTransform act = pltAnnot.GetActualDatum().GetNTransform();
									r.EvalTransform = datum * fit * !act;
									r.EvalNominalDatum = datum;
									r.EvalFitFromActualDatum = fit;
									r.EvalActualDatum = act;
								};
								ga = pltAnnot;
							}
							else {
								GDTCheckSurfaceProfile sfCheck = check as GDTCheckSurfaceProfile;
								if (sfCheck != null) {
									// Surface profile mirrors line profile, including the
									// half-tolerance outer default, but sets neither a planar zone
									// vector nor cross-section criteria.
									Gat.GdtSurfaceProfile sfAnnot = new Gat.GdtSurfaceProfile();
									sfAnnot.Tolerance = sfCheck.Tolerance;
									sfAnnot.OuterToleranceValue = sfCheck.OuterTolerance.HasValue ? sfCheck.OuterTolerance.GetValueOrDefault() : sfAnnot.Tolerance * 0.5;
									res.AllowedTolerance = sfAnnot.Tolerance;
									postEvalResultsUpdater = r => {
										NTransform datum = sfAnnot.GetNominalDatum().GetNTransform();
										NTransform fit = sfAnnot.GetFitFromActualDatum().GetNTransform();
										NTransform act = sfAnnot.GetActualDatum().GetNTransform();
										r.EvalTransform = datum * fit * !act;
										r.EvalNominalDatum = datum;
										r.EvalFitFromActualDatum = fit;
										r.EvalActualDatum = act;
									};
									ga = sfAnnot;
								}
								else {
									GDTCheckPerpendicularity peCheck = check as GDTCheckPerpendicularity;
									if (peCheck != null) {
										// Perpendicularity, parallelism and angularity share one
										// shape: tolerance, a direction passed as a plain
										// GeoVector, and a callback that updates the allowance
										// from the first result's TolZoneSize and copies the datum
										// transforms. Each also gets a material modifier, zone
										// type and optional cross-section criteria.
										Gat.GdtPerpendicularity peAnnot = new Gat.GdtPerpendicularity();
										peAnnot.Tolerance = peCheck.Tolerance;
										res.AllowedTolerance = peAnnot.Tolerance;
										peAnnot.SetPlanarZoneVector(peCheck.Direction.GetGeoVector());
										// Unlike the straightness callback, this one always writes
										// the four transforms, even when the result list is empty.
										// Datum transforms therefore reach the results every time
										// the callback runs.
										postEvalResultsUpdater = r => {
											Gat.GdtOrientationResultCollection resList = peAnnot.GetResults();
											if (resList?.Count > 0) {
												if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
													r.AllowedTolerance = resList[0].TolZoneSize;
												}
											}
											NTransform datum = peAnnot.GetNominalDatum().GetNTransform();
											NTransform fit = peAnnot.GetFitFromActualDatum().GetNTransform();
											NTransform act = peAnnot.GetActualDatum().GetNTransform();
											r.EvalTransform = datum * fit * !act;
											r.EvalNominalDatum = datum;
											r.EvalFitFromActualDatum = fit;
											r.EvalActualDatum = act;
										};
										peAnnot.Modifier = GetMatMod(peCheck.Mod);
										peAnnot.ZoneType = peCheck.GetZoneType();
										if (peCheck.CrossSectionCriteria.HasValue) {
											peAnnot.CrossSectionCriteria = peCheck.CrossSectionCriteria.GetValueOrDefault();
										}
										ga = peAnnot;
									}
									else {
										GDTCheckParallelism paCheck = check as GDTCheckParallelism;
										if (paCheck != null) {
											// Same pattern as perpendicularity; only the
											// annotation type differs.
											Gat.GdtParallelism paAnnot = new Gat.GdtParallelism();
											paAnnot.Tolerance = paCheck.Tolerance;
											res.AllowedTolerance = paAnnot.Tolerance;
											paAnnot.SetPlanarZoneVector(paCheck.Direction.GetGeoVector());
											postEvalResultsUpdater = r => {
												Gat.GdtOrientationResultCollection resList = paAnnot.GetResults();
												if (resList?.Count > 0) {
													if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
														r.AllowedTolerance = resList[0].TolZoneSize;
													}
												}
												NTransform datum = paAnnot.GetNominalDatum().GetNTransform();
												NTransform fit = paAnnot.GetFitFromActualDatum().GetNTransform();
												NTransform act = paAnnot.GetActualDatum().GetNTransform();
												r.EvalTransform = datum * fit * !act;
												r.EvalNominalDatum = datum;
												r.EvalFitFromActualDatum = fit;
												r.EvalActualDatum = act;
											};
											paAnnot.Modifier = GetMatMod(paCheck.Mod);
											paAnnot.ZoneType = paCheck.GetZoneType();
											if (paCheck.CrossSectionCriteria.HasValue) {
												paAnnot.CrossSectionCriteria = paCheck.CrossSectionCriteria.GetValueOrDefault();
											}
											ga = paAnnot;
										}
										else {
											GDTCheckAngularity anCheck = check as GDTCheckAngularity;
											if (anCheck != null) {
												// Also follows the perpendicularity pattern. No
												// angle value is set here, only tolerance,
												// direction, modifier, zone type and cross-section
												// criteria.
												Gat.GdtAngularity anAnnot = new Gat.GdtAngularity();
												anAnnot.Tolerance = anCheck.Tolerance;
												res.AllowedTolerance = anAnnot.Tolerance;
												anAnnot.SetPlanarZoneVector(anCheck.Direction.GetGeoVector());
												postEvalResultsUpdater = r => {
													Gat.GdtOrientationResultCollection resList = anAnnot.GetResults();
													if (resList?.Count > 0) {
														if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
															r.AllowedTolerance = resList[0].TolZoneSize;
														}
													}
													NTransform datum = anAnnot.GetNominalDatum().GetNTransform();
													NTransform fit = anAnnot.GetFitFromActualDatum().GetNTransform();
													NTransform act = anAnnot.GetActualDatum().GetNTransform();
													r.EvalTransform = datum * fit * !act;
													r.EvalNominalDatum = datum;
													r.EvalFitFromActualDatum = fit;
													r.EvalActualDatum = act;
												};
												anAnnot.Modifier = GetMatMod(anCheck.Mod);
												anAnnot.ZoneType = anCheck.GetZoneType();
												if (anCheck.CrossSectionCriteria.HasValue) {
													anAnnot.CrossSectionCriteria = anCheck.CrossSectionCriteria.GetValueOrDefault();
												}
												ga = anAnnot;
											}
											else {
												GDTCheckTruePosition tpCheck = check as GDTCheckTruePosition;
												if (tpCheck != null) {
													// True position adds a projected zone. Any present
													// ProjectedZone value, even 0, enables it and is
													// copied unchanged. The zone type comes from the
													// true-position GetZoneType, which maps unknown
													// types to spherical.
													Gat.GdtPosition tpAnnot = new Gat.GdtPosition();
													tpAnnot.Tolerance = tpCheck.Tolerance;
													res.AllowedTolerance = tpAnnot.Tolerance;
													postEvalResultsUpdater = r => {
														Gat.GdtPositionResultCollection resList = tpAnnot.GetResults();
														if (resList?.Count > 0) {
															if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
																r.AllowedTolerance = resList[0].TolZoneSize;
															}
														}
														NTransform datum = tpAnnot.GetNominalDatum().GetNTransform();
														NTransform fit = tpAnnot.GetFitFromActualDatum().GetNTransform();
														NTransform act = tpAnnot.GetActualDatum().GetNTransform();
														r.EvalTransform = datum * fit * !act;
														r.EvalNominalDatum = datum;
														r.EvalFitFromActualDatum = fit;
														r.EvalActualDatum = act;
													};
													tpAnnot.Modifier = GetMatMod(tpCheck.Mod);
													tpAnnot.ZoneType = tpCheck.GetZoneType();
													if (tpCheck.ProjectedZone.HasValue) {
														tpAnnot.ProjectedZoneEnabled = true;
														tpAnnot.ProjectedZoneValue = tpCheck.ProjectedZone.GetValueOrDefault();
													}
													if (tpCheck.CrossSectionCriteria.HasValue) {
														tpAnnot.CrossSectionCriteria = tpCheck.CrossSectionCriteria.GetValueOrDefault();
													}
													ga = tpAnnot;
												}
												else {
													GDTCheckCircularRunout crrCheck = check as GDTCheckCircularRunout;
													if (crrCheck != null) {
														// Circular runout has no material modifier or zone
														// type here. Its callback copies only datum
														// transforms, so the allowance stays at the nominal
														// tolerance.
														Gat.GdtCircularRunout crrAnnot = new Gat.GdtCircularRunout();
														crrAnnot.Tolerance = crrCheck.Tolerance;
														res.AllowedTolerance = crrAnnot.Tolerance;
														if (crrCheck.CrossSectionCriteria.HasValue) {
															crrAnnot.CrossSectionCriteria = crrCheck.CrossSectionCriteria.GetValueOrDefault();
														}
														postEvalResultsUpdater = r => {
															NTransform datum = crrAnnot.GetNominalDatum().GetNTransform();
															NTransform fit = crrAnnot.GetFitFromActualDatum().GetNTransform();
															NTransform act = crrAnnot.GetActualDatum().GetNTransform();
															r.EvalTransform = datum * fit * !act;
															r.EvalNominalDatum = datum;
															r.EvalFitFromActualDatum = fit;
															r.EvalActualDatum = act;
														};
														ga = crrAnnot;
													}
													else {
														GDTCheckTotalRunout trCheck = check as GDTCheckTotalRunout;
														if (trCheck != null) {
															// Total runout is built like circular runout, but
															// without cross-section criteria.
															Gat.GdtTotalRunout trAnnot = new Gat.GdtTotalRunout();
															trAnnot.Tolerance = trCheck.Tolerance;
															res.AllowedTolerance = trAnnot.Tolerance;
															postEvalResultsUpdater = r => {
																NTransform datum = trAnnot.GetNominalDatum().GetNTransform();
																NTransform fit = trAnnot.GetFitFromActualDatum().GetNTransform();
																NTransform act = trAnnot.GetActualDatum().GetNTransform();
																r.EvalTransform = datum * fit * !act;
																r.EvalNominalDatum = datum;
																r.EvalFitFromActualDatum = fit;
																r.EvalActualDatum = act;
															};
															ga = trAnnot;
														}
														else {
															GDTCheckConcentricity coCheck = check as GDTCheckConcentricity;
															if (coCheck != null) {
																// Concentricity takes a modifier and cross-section
																// criteria but no zone type. Its callback both
																// updates the allowance and copies the transforms.
																Gat.GdtConcentricity coAnnot = new Gat.GdtConcentricity();
																coAnnot.Tolerance = coCheck.Tolerance;
																res.AllowedTolerance = coAnnot.Tolerance;
																postEvalResultsUpdater = r => {
																	Gat.GdtConcentricityResultCollection resList = coAnnot.GetResults();
																	if (resList?.Count > 0) {
																		if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
																			r.AllowedTolerance = resList[0].TolZoneSize;
																		}
																	}
																	NTransform datum = coAnnot.GetNominalDatum().GetNTransform();
																	NTransform fit = coAnnot.GetFitFromActualDatum().GetNTransform();
																	NTransform act = coAnnot.GetActualDatum().GetNTransform();
																	r.EvalTransform = datum * fit * !act;
																	r.EvalNominalDatum = datum;
																	r.EvalFitFromActualDatum = fit;
																	r.EvalActualDatum = act;
																};
																coAnnot.Modifier = GetMatMod(coCheck.Mod);
																if (coCheck.CrossSectionCriteria.HasValue) {
																	coAnnot.CrossSectionCriteria = coCheck.CrossSectionCriteria.GetValueOrDefault();
																}
																ga = coAnnot;
															}
															else {
																GDTCheckDiameter diaCheck = check as GDTCheckDiameter;
																if (diaCheck != null) {
																	// Size checks (diameter, radius, width) carry their
																	// limits through SetDimensionTolerance instead of a
																	// single Tolerance. They never set
																	// res.AllowedTolerance, which therefore stays null
																	// from the top of the method.
																	Gat.GdtDiameter diaAnnot = new Gat.GdtDiameter();
																	diaAnnot.SetDimensionTolerance(diaCheck.Tolerance);
																	// Writes AmountOut from the first result's
																	// DistanceOutOfTol only when that value is non-zero;
																	// a zero distance leaves AmountOut untouched rather
																	// than writing 0. Size checks copy no datum
																	// transforms.
																	postEvalResultsUpdater = r => {
																		Gat.GdtDiameterResultCollection resList = diaAnnot.GetResults();
																		if (resList?.Count > 0) {
																			if ((resList[0]?.DistanceOutOfTol ?? 0.0) != 0.0) {
																				r.AmountOut = resList[0].DistanceOutOfTol;
																			}
																		}
																	};
																	ga = diaAnnot;
																}
																else {
																	GDTCheckRadius radCheck = check as GDTCheckRadius;
																	if (radCheck != null) {
																		Gat.GdtRadius radAnnot = new Gat.GdtRadius();
																		radAnnot.SetDimensionTolerance(radCheck.Tolerance);
																		postEvalResultsUpdater = r => {
																			Gat.GdtRadiusResultCollection resList = radAnnot.GetResults();
																			if (resList?.Count > 0) {
																				if ((resList[0]?.DistanceOutOfTol ?? 0.0) != 0.0) {
																					r.AmountOut = resList[0].DistanceOutOfTol;
																				}
																			}
																		};
																		ga = radAnnot;
																	}
																	else {
																		GDTCheckWidth wdCheck = check as GDTCheckWidth;
																		if (wdCheck != null) {
																			Gat.GdtWidth wdAnnot = new Gat.GdtWidth();
																			wdAnnot.SetDimensionTolerance(wdCheck.Tolerance);
																			postEvalResultsUpdater = r => {
																				Gat.GdtWidthResultCollection resList = wdAnnot.GetResults();
																				if (resList?.Count > 0) {
																					if ((resList[0]?.DistanceOutOfTol ?? 0.0) != 0.0) {
																						r.AmountOut = resList[0].DistanceOutOfTol;
																					}
																				}
																			};
																			ga = wdAnnot;
																		}
																		else {
																			GDTCheckCompositeTruePosition cpCheck = check as GDTCheckCompositeTruePosition;
																			if (cpCheck != null) {
																				// Composite position fills the upper tier as true
																				// position does. It then copies the lower-tier
																				// tolerance and modifier, and the check's Primary,
																				// Secondary and Tertiary datum lists, into the
																				// lower-tier properties.
																				Gat.GdtCompositePosition cpAnnot = new Gat.GdtCompositePosition();
																				cpAnnot.Tolerance = cpCheck.Tolerance;
																				res.AllowedTolerance = cpAnnot.Tolerance;
																				postEvalResultsUpdater = r => {
																					Gat.GdtPositionResultCollection resList = cpAnnot.GetResults();
																					if (resList?.Count > 0) {
																						if ((resList[0]?.TolZoneSize ?? 0.0) != 0.0) {
																							r.AllowedTolerance = resList[0].TolZoneSize;
																						}
																					}
																					NTransform datum = cpAnnot.GetNominalDatum().GetNTransform();
																					NTransform fit = cpAnnot.GetFitFromActualDatum().GetNTransform();
																					NTransform act = cpAnnot.GetActualDatum().GetNTransform();
																					r.EvalTransform = datum * fit * !act;
																					r.EvalNominalDatum = datum;
																					r.EvalFitFromActualDatum = fit;
																					r.EvalActualDatum = act;
																				};
																				cpAnnot.ZoneType = cpCheck.GetZoneType();
																				cpAnnot.Modifier = GetMatMod(cpCheck.Mod);
																				cpAnnot.ToleranceLowerTier = cpCheck.ToleranceLowerTier;
																				cpAnnot.ModifierLowerTier = GetMatMod(cpCheck.ModLowerTier);
																				cpAnnot.PrimaryInLowerTier = cpCheck.PrimaryDatums;
																				cpAnnot.SecondaryInLowerTier = cpCheck.SecondaryDatums;
																				cpAnnot.TertiaryInLowerTier = cpCheck.TertiaryDatums;
																				if (cpCheck.ProjectedZone.HasValue) {
																					cpAnnot.ProjectedZoneEnabled = true;
																					cpAnnot.ProjectedZoneValue = cpCheck.ProjectedZone.GetValueOrDefault();
																				}
																				if (cpCheck.ProjectedZoneLowerTier.HasValue) {
																					cpAnnot.ProjectedZoneEnabledLowerTier = cpCheck.ProjectedZoneLowerTier.GetValueOrDefault();
																				}
																				if (cpCheck.CrossSectionCriteria.HasValue) {
																					cpAnnot.CrossSectionCriteria = cpCheck.CrossSectionCriteria.GetValueOrDefault();
																				}
																				ga = cpAnnot;
																			}
																			else {
																				GDTCheckCompositeSurfaceProfile csChk = check as GDTCheckCompositeSurfaceProfile;
																				if (csChk != null) {
																					// Each tier defaults its outer value to half of that
																					// tier's tolerance, so 0.5 and 0.1 give outer values
																					// of 0.25 and 0.05. The surface form sets no planar
																					// zone vector and no cross-section criteria.
																					Gat.GdtCompositeSurfaceProfile csAnn = new Gat.GdtCompositeSurfaceProfile();
																					csAnn.Tolerance = csChk.Tolerance;
																					csAnn.OuterToleranceValue = csChk.OuterTolerance.HasValue ? csChk.OuterTolerance.GetValueOrDefault() : csAnn.Tolerance * 0.5;
																					res.AllowedTolerance = csAnn.Tolerance;
																					csAnn.ToleranceLowerTier = csChk.ToleranceLowerTier;
																					csAnn.OuterToleranceValueLowerTier = csChk.OuterToleranceLowerTier.HasValue ? csChk.OuterToleranceLowerTier.GetValueOrDefault() : csAnn.ToleranceLowerTier * 0.5 ;
																					csAnn.PrimaryInLowerTier = csChk.PrimaryDatums;
																					csAnn.SecondaryInLowerTier = csChk.SecondaryDatums;
																					csAnn.TertiaryInLowerTier = csChk.TertiaryDatums;
																					postEvalResultsUpdater = r => {
																						NTransform datum = csAnn.GetNominalDatum().GetNTransform();
																						NTransform fit = csAnn.GetFitFromActualDatum().GetNTransform();
																						NTransform act = csAnn.GetActualDatum().GetNTransform();
																						r.EvalTransform = datum * fit * !act;
																						r.EvalNominalDatum = datum;
																						r.EvalFitFromActualDatum = fit;
																						r.EvalActualDatum = act;
																					};
																					ga = csAnn;
																				}
																				else {
																					GDTCheckCompositeLineProfile cpChk = check as GDTCheckCompositeLineProfile;
																					if (cpChk != null) {
																						// Composite line profile is the composite surface
																						// profile plus a planar zone vector from Direction
																						// and optional cross-section criteria.
																						Gat.GdtCompositeLineProfile cpAnn = new Gat.GdtCompositeLineProfile();
																						cpAnn.Tolerance = cpChk.Tolerance;
																						cpAnn.OuterToleranceValue = cpChk.OuterTolerance.HasValue ? cpChk.OuterTolerance.GetValueOrDefault() : cpAnn.Tolerance * 0.5;
																						res.AllowedTolerance = cpAnn.Tolerance;
																						cpAnn.SetPlanarZoneVector(cpChk.Direction.GetGeoUnitVector());
																						cpAnn.ToleranceLowerTier = cpChk.ToleranceLowerTier;
																						cpAnn.OuterToleranceValueLowerTier = cpChk.OuterToleranceLowerTier.HasValue ? cpChk.OuterToleranceLowerTier.GetValueOrDefault() : cpAnn.ToleranceLowerTier * 0.5;
																						cpAnn.PrimaryInLowerTier = cpChk.PrimaryDatums;
																						cpAnn.SecondaryInLowerTier = cpChk.SecondaryDatums;
																						cpAnn.TertiaryInLowerTier = cpChk.TertiaryDatums;
																						if (cpChk.CrossSectionCriteria.HasValue) {
																							cpAnn.CrossSectionCriteria = cpChk.CrossSectionCriteria.GetValueOrDefault();
																						}
																						postEvalResultsUpdater = r => {
																							NTransform datum = cpAnn.GetNominalDatum().GetNTransform();
																							NTransform fit = cpAnn.GetFitFromActualDatum().GetNTransform();
																							NTransform act = cpAnn.GetActualDatum().GetNTransform();
																							r.EvalTransform = datum * fit * !act;
																							r.EvalNominalDatum = datum;
																							r.EvalFitFromActualDatum = fit;
																							r.EvalActualDatum = act;
																						};
																						ga = cpAnn;
																					}
																					else {
																						// Reached only when no branch matched, which
																						// includes a null check. ga stays null and the
																						// returned callback is null.
																						res.ErrorMessages = Strings.unable_to_create_annotation_object_due_to_unsupported_check_type;
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return (ga);
		}

		/// <summary>
		/// ControlFrame gives oTOLERANCE_ZONE_IND_OF_DATUM_FEATURE. Every other zone type,
		/// including unknown values, gives oTOLERANCE_ZONE_IND_OF_DATUM_SYS. Called for
		/// perpendicularity, parallelism and angularity checks.
		/// </summary>
		public static Gat.GdtOrientation.GdtOrientationZoneType GetZoneType(this GDTCheckOrientation check)
		{
			return (check.ZoneType == GDTOrientationZoneType.ControlFrame ?
				Gat.GdtOrientation.GdtOrientationZoneType.oTOLERANCE_ZONE_IND_OF_DATUM_FEATURE : Gat.GdtOrientation.GdtOrientationZoneType.oTOLERANCE_ZONE_IND_OF_DATUM_SYS);
		}

		/// <summary>
		/// Surface yields pLANAR_STR; every other straightness zone type, including unknown values,
		/// yields CYLINDRICAL_STR.
		/// </summary>
		public static Gat.GdtStraightness.GdtStraightnessZoneType GetZoneType(this GDTCheckStraightness check)
		{
			return (check.ZoneType == GDTStraightnessZoneType.Surface ?
				Gat.GdtStraightness.GdtStraightnessZoneType.pLANAR_STR : Gat.GdtStraightness.GdtStraightnessZoneType.CYLINDRICAL_STR);
		}

		/// <summary>
		/// Cylindrical maps to cYLINDRICAL_POS and Planar to sPAN_POS. Spherical and any
		/// unrecognised value both fall to sPHERICAL_POS, so a new enum member would come out
		/// spherical.
		/// </summary>
		public static Gat.GdtPosition.GdtPositionZoneType GetZoneType(this GDTCheckTruePosition check)
		{
			Gat.GdtPosition.GdtPositionZoneType res;
			switch (check.ZoneType) {
				case GDTTruePositionZoneType.Cylindrical:
					res = Gat.GdtPosition.GdtPositionZoneType.cYLINDRICAL_POS;
					break;
				case GDTTruePositionZoneType.Planar:
					res = Gat.GdtPosition.GdtPositionZoneType.sPAN_POS;
					break;
				case GDTTruePositionZoneType.Spherical:
				default:
					res = Gat.GdtPosition.GdtPositionZoneType.sPHERICAL_POS;
					break;
			}
			return res;
		}

		/// <summary>
		/// Uses the same mapping as the true-position overload. A change to one should be mirrored
		/// in the other, or position and composite position will disagree on the same zone type.
		/// </summary>
		public static Gat.GdtPosition.GdtPositionZoneType GetZoneType(this GDTCheckCompositeTruePosition check)
		{
			Gat.GdtPosition.GdtPositionZoneType res;
			switch (check.ZoneType) {
				case GDTTruePositionZoneType.Cylindrical:
					res = Gat.GdtPosition.GdtPositionZoneType.cYLINDRICAL_POS;
					break;
				case GDTTruePositionZoneType.Planar:
					res = Gat.GdtPosition.GdtPositionZoneType.sPAN_POS;
					break;
				case GDTTruePositionZoneType.Spherical:
				default:
					res = Gat.GdtPosition.GdtPositionZoneType.sPHERICAL_POS;
					break;
			}
			return res;
		}

		/// <summary>
		/// Chooses the engine dimension type from the runtime type of tol. Limits give rANGE with
		/// lower and upper, plus/minus with a nominal gives eXTERNAL_SIZE, and plus/minus without a
		/// nominal gives rADIUS with only the deviations. A null or other tolerance type matches no
		/// case and leaves tolPriz as constructed. Diameter, radius and width all use this mapping,
		/// so a width given without a nominal also becomes rADIUS.
		/// </summary>
		public static void SetDimensionTolerance(this Gat.GdtDimensionTolerance tolPriz, GDTDimensionTol tol)
		{
			switch (tol) {
				case GDTDimensionTolLimit a:
					tolPriz.Type = Gat.GdtDimensionTolerance.GdtDimensionType.rANGE;
					tolPriz.LowerLimit = a.Low;
					tolPriz.UpperLimit = a.High;
					break;
				case GDTDimensionTolPlusMinus b:
					tolPriz.Type = Gat.GdtDimensionTolerance.GdtDimensionType.eXTERNAL_SIZE;
					tolPriz.Nominal = b.Nominal;
					tolPriz.PlusTolerance = b.Plus;
					tolPriz.MinusTolerance = b.Minus;
					break;
				case GDTDimensionTolPlusMinusNoNominal c:
					tolPriz.Type = Gat.GdtDimensionTolerance.GdtDimensionType.rADIUS;
					tolPriz.PlusTolerance = c.Plus;
					tolPriz.MinusTolerance = c.Minus;
					break;
				default:
					break;
			}
		}
		#endregion

		#region Prizmetrik feature and datum marshalling

		/// <summary>
		/// Process-wide counter for generated feature names, never reset in this class, so
		/// numbering continues across every check handled in the process.
		/// </summary>
		static int _nextFeatIdx = 0;
		/// <summary>
		/// Guards _nextFeatIdx so that concurrent callers each get a distinct number.
		/// </summary>
		static object _nextFeatIdxLock = new object();
		/// <summary>
		/// Keeps a feature's own name when Name.HasElements() returns true. Otherwise it appends
		/// the next counter value, formatted with "D02", to Strings.Feature; for example 7 gives
		/// the suffix "07" and 123 gives "123". A null feat always gets a generated name, and
		/// generated names are not compared with names already on features.
		/// </summary>
		static string GetNextFeatureName(GDTFeature feat)
		{
			if (feat?.Name?.HasElements() == true) {
				return feat.Name;
			}

			string res = Strings.Feature;
			lock (_nextFeatIdxLock) {
				int thisFeatIdx = _nextFeatIdx++;
				res += thisFeatIdx.ToString("D02");
			}

			return (res);
		}

		/// <summary>
		/// Turns a GDTFeature into an engine feature in this order: reuse lookup, geometry from
		/// Nominal (and from Actual when it has the same shape), naming, probe points and
		/// evaluation unless an actual was given, then registration. Because the lookup comes
		/// first, a second call for the same GDTFeature returns the first engine object without
		/// re-reading measurements or taking a new name. On failure it sets res.ErrorMessages and
		/// returns null without registering anything.
		/// </summary>
		public static Gat.GdtFeature GetFeature(this GDTFeature feat, PrizMetrikGDTReuseMgr reuseMgr, PrizMetrikLog prizLog, GDTResults res)
		{
			Gat.GdtFeature prizFeat = null;

			// We can reuse previously created features when it comes to datums.
			prizFeat = reuseMgr.GetFeature(feat);
			if (prizFeat != null) {
				return prizFeat;
			}

			if (feat.Nominal == null) {
				res.ErrorMessages = Strings.no_nominal_geometry_for_feature;
				return null;
			}
			bool featHasActual = false;
			// Each shape case stores a text describing the actual geometry. The variants without
			// an override read the fitted shape only when invoked, so they reflect evaluation only
			// if called after Evaluate below.
			Func<string> featPropLogTxtGetter = null;
			// A shape case sets featHasActual only when feat.Actual is the same shape as Nominal.
			// A null actual, or one of another shape, falls to the inner default, and the measured
			// points are evaluated instead.
			switch (feat.Nominal) {
				case Circle a:
					{
						NVector orig = a.Frame.GetTranslation();
						NUnitVector normal = a.Frame.GetZAxis();
						Geo.GeoCircle geo = new Geo.GeoCircle();
						// A zero or negative radius keeps only the centre and sends a zero
						// direction and zero radius; for example, radius -2 becomes XYZIJKR(x, y,
						// z, 0, 0, 0, 0). Otherwise the frame's Z axis becomes the circle normal.
						if (a.Radius <= 0) {
							geo.XYZIJKR(orig.x, orig.y, orig.z, 0, 0, 0, 0);
						}
						else {
							geo.XYZIJKR(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, a.Radius);
						}
						Gat.GdtCircle featD = new Gat.GdtCircle();
						featD.SetNomCircle(geo);
						// InwardPositiveNormals is passed as IsInner, so the engine learns from
						// the nominal's normal convention whether the circle is an inner feature.
						featD.IsInner = a.InwardPositiveNormals;
						switch (feat.Actual) {
							case Circle ac:
								{
									orig = ac.Frame.GetTranslation();
									normal = ac.Frame.GetZAxis();
									geo = new Geo.GeoCircle();
									if (ac.Radius <= 0) {
										geo.XYZIJKR(orig.x, orig.y, orig.z, 0, 0, 0, 0);
									}
									else {
										geo.XYZIJKR(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, ac.Radius);
									}
									featD.SetActCircle(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Circle (XYZIJKR) {0},{1},{2},{3},{4},{5},{6}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K, geo.R);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ab = featD.GetActCircle();
										return string.Format("Circle (XYZIJKR) {0},{1},{2},{3},{4},{5},{6}",
										    ab.X, ab.Y, ab.Z, ab.I, ab.J, ab.K, ab.R);
									};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
			case Cone conNom:
					{
						NVector orig = conNom.Frame.GetTranslation();
						NUnitVector axis = conNom.Frame.GetZAxis();
						Geo.GeoCone geo = new Geo.GeoCone();
						// Cones follow the circle rule with IncludedAngle in place of the radius.
						// An angle of 0 or less zeroes the axis and angle but keeps the frame
						// origin.
						if (conNom.IncludedAngle <= 0) {
							geo.XYZIJKA(orig.x, orig.y, orig.z, 0, 0, 0, 0);
						}
						else {
							geo.XYZIJKA(orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, conNom.IncludedAngle);
						}
						Gat.GdtCone featD = new Gat.GdtCone();
						featD.SetNomCone(geo);
						switch (feat.Actual) {
							case Cone conAct:
								{
									orig = conAct.Frame.GetTranslation();
									axis = conAct.Frame.GetZAxis();
									geo = new Geo.GeoCone();
									if (conAct.IncludedAngle <= 0) {
										geo.XYZIJKA(orig.x, orig.y, orig.z, 0, 0, 0, 0);
									}
									else {
										geo.XYZIJKA(orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, conAct.IncludedAngle);
									}
									featD.SetActCone(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Cone (XYZIJKA) {0},{1},{2},{3},{4},{5},{6}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K, geo.FullAngle);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ad = featD.GetActCone();
									return string.Format("Cone (XYZIJKA) {0},{1},{2},{3},{4},{5},{6}",
									    ad.X, ad.Y, ad.Z, ad.I, ad.J, ad.K, ad.FullAngle);
				};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
			case Cylinder a:
					{
						NVector orig = a.Frame.GetTranslation();
						NUnitVector normal = a.Frame.GetZAxis();
						Geo.GeoCylinder geo = new Geo.GeoCylinder();
						// Cylinders mirror circles exactly, including the non-positive-radius
						// rule, IsInner and the same-shape actual override.
						if (a.Radius <= 0) {
							geo.XYZIJKR(orig.x, orig.y, orig.z, 0, 0, 0, 0);
						}
						else {
							geo.XYZIJKR(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, a.Radius);
						}
						Gat.GdtCylinder featD = new Gat.GdtCylinder();
						featD.SetNomCylinder(geo);
						featD.IsInner = a.InwardPositiveNormals;
						switch (feat.Actual) {
							case Cylinder ac:
								{
									orig = ac.Frame.GetTranslation();
									normal = ac.Frame.GetZAxis();
									geo = new Geo.GeoCylinder();
									if (ac.Radius <= 0) {
										geo.XYZIJKR(orig.x, orig.y, orig.z, 0, 0, 0, 0);
									}
									else {
										geo.XYZIJKR(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, ac.Radius);
									}
									featD.SetActCylinder(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Cylinder (XYZIJKR) {0},{1},{2},{3},{4},{5},{6}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K, geo.R);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ad = featD.GetActCylinder();
										return string.Format("Cylinder (XYZIJKR) {0},{1},{2},{3},{4},{5},{6}",
										    ad.X, ad.Y, ad.Z, ad.I, ad.J, ad.K, ad.R);
									};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
				case Ellipse a:
					{
						NVector orig = a.Frame.GetTranslation();
						NUnitVector normal = a.Frame.GetZAxis();
						NUnitVector longitude = a.Frame.GetXAxis();
						Geo.GeoEllipse geo = new Geo.GeoEllipse();
						// If either axis is 0 or less, only the centre is kept. Otherwise the
						// frame X axis gives the long direction and both stored semi-axes are
						// doubled, so MajorAxis 5 and MinorAxis 3 are sent as 10 and 6.
						// GetGeomOfTypeFromMeasurements halves Length and Width to reverse this.
						if (a.MajorAxis <= 0 || a.MinorAxis <= 0) {
							geo.XYZIJK(orig.x, orig.y, orig.z, 0, 0, 0, 0, 0, 0, 0, 0);
						}
						else {
							geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, longitude.x, longitude.y, longitude.z, a.MajorAxis * 2, a.MinorAxis * 2);
						}
						Gat.GdtEllipse featD = new Gat.GdtEllipse();
						featD.SetNomEllipse(geo);
						featD.IsInner = a.InwardPositiveNormals;
						switch (feat.Actual) {
							case Ellipse ac:
								{
									orig = ac.Frame.GetTranslation();
									normal = ac.Frame.GetZAxis();
									longitude = ac.Frame.GetXAxis();
									geo = new Geo.GeoEllipse();
									if (ac.MajorAxis <= 0 || ac.MinorAxis <= 0) {
										geo.XYZIJK(orig.x, orig.y, orig.z, 0, 0, 0, 0, 0, 0, 0, 0);
									}
									else {
										geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z, longitude.x, longitude.y, longitude.z, ac.MajorAxis * 2, ac.MinorAxis * 2);
									}
									featD.SetActEllipse(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Ellipse (XYZIJKWL) {0},{1},{2},{3},{4},{5},{6},{7}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K, geo.Width, geo.Length);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ae = featD.GetActEllipse();
										return string.Format("Ellipse (XYZIJKWL) {0},{1},{2},{3},{4},{5},{6},{7}",
										    ae.X, ae.Y, ae.Z, ae.I, ae.J, ae.K, ae.Width, ae.Length);
									};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
				// A line becomes an axis bounded by two planes, both with the frame's Z axis as
				// normal: one through the frame origin and one Length further along Z. For
				// example, origin (0,0,0), Z (0,0,1) and Length 40 give planes at z=0 and z=40.
				// The plane at the origin goes to SetNomBottom and the far one to SetNomTop.
				// Length 0 puts both planes at the origin.
				case Line a:
					{
						// Lines have two planar surfaces and frame, which we're going to use.
						NVector orig = a.Frame.GetTranslation();
						NUnitVector normal = a.Frame.GetZAxis();
						Geo.GeoLine geo = new Geo.GeoLine();
						geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
						Gat.GdtAxis featD = new Gat.GdtAxis();
						featD.SetNomLine(geo);
						Geo.GeoPlane topPL = new Geo.GeoPlane();
						topPL.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
						NVector btmV = new NVector(normal);
						btmV.Scale(a.Length);
						NVector top = orig + btmV;
						Geo.GeoPlane btmPL = new Geo.GeoPlane();
						btmPL.XYZIJK(top.x, top.y, top.z, normal.x, normal.y, normal.z);
						featD.SetNomBottom(topPL);
						featD.SetNomTop(btmPL);
						switch (feat.Actual) {
							// The actual line uses the same two-plane construction from its own
							// frame and length, passed to the Act setters.
							case Line ac:
								{
									orig = ac.Frame.GetTranslation();
									normal = ac.Frame.GetZAxis();
									geo = new Geo.GeoLine();
									geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
									featD.SetActLine(geo);
									featHasActual = true;
									topPL = new Geo.GeoPlane();
									topPL.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
									btmV = new NVector(normal);
									btmV.Scale(ac.Length);
									top = orig + btmV;
									btmPL = new Geo.GeoPlane();
									btmPL.XYZIJK(top.x, top.y, top.z, normal.x, normal.y, normal.z);
									featD.SetActBottom(topPL);
									featD.SetActTop(btmPL);
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Line (XYZIJK) {0},{1},{2},{3},{4},{5}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ae = featD.GetActLine();
										return string.Format("Line (XYZIJK) {0},{1},{2},{3},{4},{5}",
										    ae.X, ae.Y, ae.Z, ae.I, ae.J, ae.K);
									};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
				case Plane a:
					{
						NVector orig = a.Frame.GetTranslation();
						NUnitVector normal = a.Frame.GetZAxis();
						Geo.GeoPlane geo = new Geo.GeoPlane();
						geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
						Gat.GdtPlane featD = new Gat.GdtPlane();
						featD.SetNomPlane(geo);
						// Planes can have boundaries for flatness per unit area calculations.
						BoundedPlane pltBounds = null;
						switch (feat.Actual) {
							case Plane ac:
								{
									orig = ac.Frame.GetTranslation();
									normal = ac.Frame.GetZAxis();
									geo = new Geo.GeoPlane();
									geo.XYZIJK(orig.x, orig.y, orig.z, normal.x, normal.y, normal.z);
									featD.SetActPlane(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Plane (XYZIJK) {0},{1},{2},{3},{4},{5}",
										    geo.X, geo.Y, geo.Z, geo.I, geo.J, geo.K);
									};
									// Only a BoundedPlane actual supplies bounds. Because that
									// actual also sets featHasActual, bounded planes are never
									// evaluated from measured points.
									pltBounds = ac as BoundedPlane;
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ae = featD.GetActPlane();
										return string.Format("Plane (XYZIJK) {0},{1},{2},{3},{4},{5}",
										    ae.X, ae.Y, ae.Z, ae.I, ae.J, ae.K);
									};
									break;
								}
						}

						// Set the dimensions of the bounded surface so they can be used for per unit area checking, if any.
						if (pltBounds != null) {
							// With more than two boundary points, length and width come from a
							// bounding box in axes aligned to a line fitted through them. With
							// fewer points, or a null list, the else branch falls back to a single
							// size from GetSize.
							var bpws = pltBounds.GetBoundingPointsInWorld();
							if (bpws?.Count > 2) {
								// We project onto the fit plane so we'll look at a 2D bounding box.
								// (This is important for a cross section or sectioned face that is slightly inset
								// due to tangency or translation shift.)
								LineFit flnFit = new LineFit();
								int ptIdx = 0;	// Need this so the fit point names can be unique
								flnFit.points.AddRange(
									bpws.Select(bpw => new FitPoint { name = string.Format("pt{0}", ptIdx++), pt = new NVector(bpw) }));
								// Fit the planar area points to a line, i.e. choose a spanning line of the flat area points.
								if (flnFit.Guess(null) && flnFit.RunFit(null)) {
									// Reached only when both Guess and RunFit succeed. If either
									// fails, or the fitted geometry is not a Line, the plane gets
									// no nominal longitude, length or width, and the GetSize
									// fallback is not tried.
									var geomFit = flnFit.GetGeometryFromParams();
									Line lnFit = geomFit as Line;
									if (lnFit != null) {
										// The x-axis will be the spanning line vector with sign to point the same way as the plane's normal.
										lnFit.GetEndPoints(out NVector tmpPtLo, out NVector tmpPtHi);
										// The fitted line's direction becomes the box X axis. Y is
										// the product of that axis and the bounded plane's Z axis,
										// and SetAxes builds the frame from X, that Y and the
										// plane normal.
										NUnitVector ptXAxis = new NUnitVector(lnFit.Frame.GetZAxis());
										NUnitVector ccwPerpToXAxis = ptXAxis * pltBounds.Frame.GetZAxis();
										NVector scaledPerpXVector = new NVector(ccwPerpToXAxis);
										NVector ptP3 = tmpPtLo + scaledPerpXVector;
										NTransform fitFrame = new NTransform();
										fitFrame.SetAxes(ptXAxis, ccwPerpToXAxis, pltBounds.Frame.GetZAxis());
										// The inverse maps world boundary points into that frame.
										// Only their x and y are then read, giving extents along
										// and across the spanning line; z is ignored.
										NTransform fitFrameInv = !fitFrame;
										List<NVector> bpwRotToFit = bpws.Select(bpw => fitFrameInv * bpw).ToList();
										// Now find the dimensions of the bounding box.
										double bbLoX = 0, bbLoY = 0, bbHiX = 0, bbHiY = 0;
										// The extremes start from the first point (iPt == 0), so
										// no sentinel values are needed. For example, rotated
										// points (0,0), (30,0), (30,10) and (0,10) give length 30
										// and width 10.
										for (int iPt = 0; iPt < bpwRotToFit.Count; iPt++) {
											NVector rotPt = bpwRotToFit[iPt];
											if (iPt == 0 || rotPt.x < bbLoX) {
												bbLoX = rotPt.x;
											}
											if (iPt == 0 || rotPt.x > bbHiX) {
												bbHiX = rotPt.x;
											}
											if (iPt == 0 || rotPt.y < bbLoY) {
												bbLoY = rotPt.y;
											}
											if (iPt == 0 || rotPt.y > bbHiY) {
												bbHiY = rotPt.y;
											}
										}
										double len = bbHiX - bbLoX;
										double wid = bbHiY - bbLoY;
										featD.SetNomLongitude(ptXAxis.GetGeoUnitVector());
										featD.NomLength = len;
										featD.NomWidth = wid;
									}
								}
							}
							else {
								// A single size is used for both length and width, along the
								// bounded plane's X axis, and only when it is positive; a null or
								// non-positive size sets nothing.
								double? len = pltBounds.GetSize();
								if (len.HasValue) {
									Double outerLen = len.GetValueOrDefault();
									if (outerLen > 0) {
										featD.SetNomLongitude(pltBounds.Frame.GetXAxis().GetGeoUnitVector());
										featD.NomLength = featD.NomWidth = outerLen;
									}
								}
							}
						}
						prizFeat = featD;
						break;
					}
				case Sphere a:
					{
						// Spheres keep only the centre and radius, with no test on the radius, and
						// set IsInner as circles do.
						NVector orig = a.Frame.GetTranslation();
						Geo.GeoSphere geo = new Geo.GeoSphere();
						geo.XYZR(orig.x, orig.y, orig.z, a.Radius);
						Gat.GdtSphere featD = new Gat.GdtSphere();
						featD.SetNomSphere(geo);
						featD.IsInner = a.InwardPositiveNormals;
						switch (feat.Actual) {
							case Sphere ac:
								{
									orig = ac.Frame.GetTranslation();
									geo = new Geo.GeoSphere();
									geo.XYZR(orig.x, orig.y, orig.z, ac.Radius);
									featD.SetActSphere(geo);
									featHasActual = true;
									featPropLogTxtGetter = () => {
										return string.Format("(Actual Override) Sphere (XYZR) {0},{1},{2},{3}",
										    geo.X, geo.Y, geo.Z, geo.R);
									};
									break;
								}
							default:
								{
									featPropLogTxtGetter = () => {
										var ad = featD.GetActSphere();
										return string.Format("Sphere (XYZR) {0},{1},{2},{3}",
										    ad.X, ad.Y, ad.Z, ad.R);
									};
									break;
								}
						}
						prizFeat = featD;
						break;
					}
				default:
					// Any other nominal that is a CADFeature becomes a GdtSurface with no nominal
					// geometry assigned here. It relies entirely on the probe points and the
					// projections computed for them, and featHasActual stays false.
					if (feat.Nominal is CADFeature) {
						prizFeat = new Gat.GdtSurface();
					}
					break;
			}

			// Reached for nominal types none of the cases handle; the message appends the
			// nominal's runtime type name after a comma.
			if (prizFeat == null) {
				res.ErrorMessages = Strings.unsupported_feature_type + ", " + feat.Nominal.GetType().Name;
				return null;
			}
			// Every engine feature must accept probe points through IMeasurePoints. A feature
			// class that does not is rejected before it is named or registered.
			var prizMeas = prizFeat as Gat.IMeasurePoints;
			if (prizMeas == null) {
				res.ErrorMessages = Strings.unable_to_set_measurements_on_feature;
				return null;
			}
			// Naming happens only after the type checks pass, so failed features do not use up
			// counter values.
			string feName = GetNextFeatureName(feat);
			prizFeat.Name = feName;
			// Measurements are projected onto the nominal geometry and evaluated here only when no
			// actual override was given. The result of Evaluate only decides whether comp points
			// are read below; the feature is registered and returned either way.
			if (!featHasActual) {
				var prizPts = GetProbePointCollection(feat.Measurements, feat.Nominal, prizLog, feName);
				prizMeas.SetProbePoints(prizPts);
				bool prizRes = prizFeat.Evaluate();
				if (prizRes) {
					Gat.CompPtCollection cpc = prizMeas.GetCompPts();
					if (cpc != null) {
						int compPtCount = cpc.Count;
					}
				}
			}

			// Features built from an override and features evaluated from measurements are both
			// registered, so later datum or check lookups receive this same object.
			reuseMgr.RegisterFeature(feat, prizFeat);
			return prizFeat;
		}

		/// <summary>
		/// Builds an engine feature of the shape implied by the check when there is no nominal
		/// feature. Only flatness (plane), circularity (circle) and cylindricity (cylinder) are
		/// handled; other checks set an error and return null. Probe points get no nominal
		/// projection, so only projections stored on the measurements are used. The feature takes a
		/// counter name but is neither evaluated here nor registered with a reuse manager.
		/// </summary>
		public static Gat.GdtFeature GetDummyFeature(this GDTCheck gdtCheck, PrizMetrikLog prizLog, GDTResults res)
		{
			Gat.GdtFeature prizFeat = null;

			// Make up a feature on the fly with the correct type (although possibly scaled oddly).
			switch (gdtCheck) {
				case GDTCheckFlatness _:
					prizFeat = new Gat.GdtPlane();
					break;
				case GDTCheckCircularity _:
					prizFeat = new Gat.GdtCircle();
					break;
				case GDTCheckCylindricity _:
					prizFeat = new Gat.GdtCylinder();
					break;
			}

			var prizMeas = prizFeat as Gat.IMeasurePoints;
			if (prizFeat == null || prizMeas == null) {
				res.ErrorMessages = Strings.unable_to_create_dummy_nominal_feature_due_to_unexpected_check_type;
				return null;
			}
			string feName = GetNextFeatureName(null);
			prizFeat.Name = feName;

			var prizPts = GetProbePointCollection(gdtCheck.Measurements, null, prizLog, feName);
			prizMeas.SetProbePoints(prizPts);

			return prizFeat;
		}

		/// <summary>
		/// Fits the shape given by the template's runtime type to the measured points and returns
		/// new geometry; none of templateGeom's values are read. If fitting fails, errMsg collects
		/// the engine's messages. A null or unhandled template type returns null and leaves errMsg
		/// empty. No naming or registration happens here.
		/// </summary>
		public static GeometryBase GetGeomOfTypeFromMeasurements(this List<GDTMeasurement> meas, GeometryBase templateGeom, out string errMsg)
		{
			errMsg = "";

			var prizPts = GetProbePointCollection(meas, null, null, null);
			if (prizPts == null) {
				return null;
			}

			GeometryBase res = null;
			// All shape cases share this collection, and its messages become text only when no
			// geometry came back.
			Gat.CommandErrorMessageCollection errs = new Gat.CommandErrorMessageCollection();
			switch (templateGeom) {
				case Circle a:
					{
						Gat.GdtCircle prizFeat = new Gat.GdtCircle();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoCircle geo = prizFeat.GetActCircle();
							if (geo != null) {
								Circle snap = new Circle();
								// The fitted circle becomes a frame at its centre with Z along the
								// fitted normal, plus the radius.
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z), new NUnitVector(geo.I, geo.J, geo.K));
								snap.Radius = geo.R;
								res = snap;
							}
						}
						break;
					}
			case Cone conTempl:
					{
						Gat.GdtCone prizFeat = new Gat.GdtCone();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoCone geo = prizFeat.GetActCone();
							if (geo != null) {
								Cone snap = new Cone();
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z), new NUnitVector(geo.I, geo.J, geo.K));
								snap.IncludedAngle = geo.FullAngle;
								res = snap;
							}
						}
						break;
					}
				case Cylinder _:
					{
						var prizFeat = new Gat.GdtCylinder();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoCylinder geo = prizFeat.GetActCylinder();
							if (geo != null) {
								Cylinder snap = new Cylinder();
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z), new NUnitVector(geo.I, geo.J, geo.K));
								snap.Radius = geo.R;
								// The cylinder length is the largest distance between any two
								// measured points, or 1 when FindMaxDistanceBetweenPoints returns
								// null.
								double? tmpLen = meas?.Select(m => m.Point).FindMaxDistanceBetweenPoints();
								snap.Length = (tmpLen.HasValue ? tmpLen.GetValueOrDefault() : 1);
								res = snap;
							}
						}
						break;
					}
				case Ellipse _:
					{
						var prizFeat = new Gat.GdtEllipse();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoEllipse geo = prizFeat.GetActEllipse();
							if (geo != null) {
								// Rebuilds the ellipse frame with X along the fitted longitude, Y
								// from Cross(normal, longitude) and Z along the normal. Length and
								// Width are halved back to semi-axes, reversing the doubling in
								// GetFeature.
								NUnitVector longitude = new NUnitVector(geo.LongitudeI, geo.LongitudeJ, geo.LongitudeK);
								NUnitVector normal = new NUnitVector(geo.I, geo.J, geo.K);
								NVector tmp = new NVector();
								tmp.Cross(normal, longitude);
								NUnitVector width = new NUnitVector(tmp);
								Ellipse snap = new Ellipse();
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z));
								snap.MajorAxis = geo.Length / 2;
								snap.MinorAxis = geo.Width / 2;
								res = snap;
								res.Frame.SetAxes(longitude, width, normal);
							}
						}
						break;
					}
				case Line _:
					{
						var prizFeat = new Gat.GdtAxis();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoLine geo = prizFeat.GetActLine();
							if (geo != null) {
								Line snap = new Line();
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z), new NUnitVector(geo.I, geo.J, geo.K));
								// The line length follows the same rule as the cylinder: the
								// largest point-to-point distance, or 1.
								double? tmpLen = meas?.Select(m => m.Point).FindMaxDistanceBetweenPoints();
								snap.Length = (tmpLen.HasValue ? tmpLen.GetValueOrDefault() : 1);
								res = snap;
							}
						}
						break;
					}
			case Plane _:
					{
						Gat.GdtPlane prizFeat = new Gat.GdtPlane();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoPlane geo = prizFeat.GetActPlane();
							if (geo != null) {
								Plane snap = new Plane();
								// A plane keeps only its point and normal; no boundary or size is
								// recovered from the points.
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z), new NUnitVector(geo.I, geo.J, geo.K));
								res = snap;
							}
						}
						break;
					}
				case Sphere _:
					{
						Gat.GdtSphere prizFeat = new Gat.GdtSphere();
						prizFeat.SetProbePoints(prizPts);
						if (prizFeat.EvaluateWithMsgs(errs)) {
							Geo.GeoSphere geo = prizFeat.GetActSphere();
							if (geo != null) {
								Sphere snap = new Sphere();
								snap.Frame = new NTransform(new NVector(geo.X, geo.Y, geo.Z));
								snap.Radius = geo.R;
								res = snap;
							}
						}
						break;
					}
			}

			// Each message is formatted as "ErrorString (ErrorNumber:ErrorSeverity)" and the
			// messages are joined with ", ". Errors are reported only when no geometry was
			// produced.
			if ((res == null) && (errs.Count > 0)) {
				foreach (Gat.ErrorMessage err in errs) {
					string errMsgForErr = string.Format("{0} ({1}:{2})", err.ErrorString, err.ErrorNumber, err.ErrorSeverity);
					if (errMsg.Length > 0) {
						errMsg += ", ";
					}
					errMsg += errMsgForErr;
				}
			}

			return (res);
		}

		/// <summary>
		/// Builds a feature from a list. Each entry goes through the single-feature GetFeature, so
		/// reuse and naming apply per entry. The first failure returns null at once, though entries
		/// built before it stay registered in reuseMgr. One entry returns that feature itself; two
		/// or more become sub-features of a new GdtPattern. An empty list returns null without an
		/// error message, and feats must not be null.
		/// </summary>
		public static Gat.GdtFeature GetFeature(this List<GDTFeature> feats, PrizMetrikGDTReuseMgr reuseMgr, PrizMetrikLog prizLog, GDTResults res)
		{
			Gat.GdtFeature res_cfg = null;

			Gat.GdtAppliedFeatureCollection prizSubFeats = new Gat.GdtAppliedFeatureCollection();

			// The GDT represents this as an inline composite, so we create a bunch of features
			// and then compose them together with a pattern.
			for (int i = 0; i < feats.Count; i++) {
				// A reused datum feature may come back here unchanged, so the same engine object
				// can appear in several patterns.
				Gat.GdtFeature a = (feats[i].GetFeature(reuseMgr, prizLog, res));
				if (a == null) {
					return null;
				}
				res_cfg = a;
				prizSubFeats.Add(new Gat.GdtAppliedFeature(a, Gat.GdtActualNominal.pERTURBED));
			}

			// make a pattern out of multiple features
			if (feats.Count > 1) {
				Gat.GdtPattern patFeat = new Gat.GdtPattern();
				patFeat.SetSubFeatures(prizSubFeats);
				res_cfg = patFeat;
			}

			return (res_cfg);
		}
		#endregion

		#region Prizmetrik Datum Ref Frame ordering-specific marshalling

		/// <summary>
		/// Collects, in list order, the applied datums of one datumOrder; null entries, entries of
		/// another order and entries without a Datum are skipped. Each GDTDatum is built once per
		/// reuse manager: on first use its features are built, added to prizPart.Features and
		/// registered, so a shared datum joins the part only once. If any datum's feature cannot be
		/// built, the whole call returns null with an error naming it. datUseList must not be null.
		/// </summary>
		public static Gat.GdtAppliedDatumCollection GetDatums(this List<GDTDatumUse> datUseList, GDTDatumOrder datumOrder, PrizMetrikGDTReuseMgr reuseMgr,
		                                                      Gas.GdtPart prizPart, PrizMetrikLog prizLog, GDTResults res)
		{
			var res_cfg = new Gat.GdtAppliedDatumCollection();

			foreach (var datRef in datUseList) {
				if (datRef?.DatumOrder == datumOrder && datRef.Datum != null) {
					Gat.GdtDatum prizDatum = reuseMgr.GetDatum(datRef.Datum);
					if (prizDatum == null) {
						prizDatum = new Gat.GdtDatum();
						prizDatum.Name = datRef.Datum?.Name ?? "";
						prizDatum.Feature = datRef.Datum?.Features?.GetFeature(reuseMgr, prizLog, res);
						// Also reached when the datum has no Features list, because the
						// null-conditional call then yields null.
						if (prizDatum.Feature == null) {
							res.ErrorMessages = Strings.Unable_to_setup_feature_for_datum + " " + prizDatum.Name;
							return null;
						}
						prizPart.Features.Add(prizDatum.Feature);
						reuseMgr.RegisterDatum(datRef.Datum, prizDatum);
					}

					// The datum's modifier goes through GetMatMod, so None becomes RFS and unknown
					// values become LMC. Each use gets its own applied datum, even when the
					// GdtDatum is shared.
					Gat.GdtAppliedDatum prizDatRef = new Gat.GdtAppliedDatum(prizDatum, datRef.Mod.GetMatMod());
					res_cfg.Add(prizDatRef);
				}
			}

			return (res_cfg);
		}
		#endregion
	}
}
