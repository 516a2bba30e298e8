/*
 * Maps framework GDT features and datums to the PrizMetrik objects built for them, so repeated
 * evaluations reuse one object per framework object, and records a debug trail of a single
 * evaluation. PrizMetrikLog gathers fresh copies of each feature's probe and compensated points,
 * callbacks that format actual features, the evaluation standard and the results. Flush then
 * writes a numbered set of files: an XML dump of the part, a C# snippet that replays the
 * evaluation, and points and vectors CSV files. Every recording method and Flush carries
 * Conditional("ENABLE_PRIZMETRIK_LOGGING"), so the compiler drops calls to them, argument
 * evaluation included, unless the caller's build defines that symbol. The expected order is Add
 * and Set calls during an evaluation, then one Flush.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GARSALIA.Core;
using GARSALIA.Geometry;
using PzGdtAnalysis = PrizMetrik.GdtAnalysis;
using PzGdtAnalysisSupport = PrizMetrik.GdtAnalysisSupport;
using PzGeometry = PrizMetrik.Geometry;

namespace GARSALIA.GDT.PrizMetrik
{
	//-------------------------------------------------------------------------
	/// <summary>
	/// Used by <see cref="PrizMetrikGDTAnalysis"/> to maintain a map of
	/// framework GDT objects to the corresponding PrizMetrik GDT object we
	/// create for them.  This supports object reuse when the same framework
	/// object is evaluated multiple times.  Without this mapping, a new
	/// PrizMetrik object is created for each evaluation, leaving the
	/// PrizMetrik object have no way of remembering past evaluation results.
	/// </summary>
	internal class PrizMetrikGDTReuseMgr
	{
		//-------------------------------------------------------------------------
		//- Members ---------------------------------------------------------------
		//-------------------------------------------------------------------------

		private Dictionary<GDTFeature, PzGdtAnalysis.GdtFeature> _featDict;
		/// <summary>
		/// Holds one PrizMetrik datum per framework datum key; registering the same key again
		/// replaces the earlier entry.
		/// </summary>
		private Dictionary<GDTDatum, PzGdtAnalysis.GdtDatum> _datDict;

		//-------------------------------------------------------------------------
		//- Public methods --------------------------------------------------------
		//-------------------------------------------------------------------------

		public PrizMetrikGDTReuseMgr()
		{
			_featDict = new Dictionary<GDTFeature, PzGdtAnalysis.GdtFeature>();
			_datDict = new Dictionary<GDTDatum, PzGdtAnalysis.GdtDatum>();
		}

		public PzGdtAnalysis.GdtFeature GetFeature(GDTFeature gdtFeat)
		{
			PzGdtAnalysis.GdtFeature prizFeat;
			// TryGetValue leaves prizFeat at its default when the key is absent, so callers get
			// null back and can then create and register a new object.
			_featDict.TryGetValue(gdtFeat, out prizFeat);
			return prizFeat;
		}

		public void RegisterFeature(GDTFeature gdtFeat, PzGdtAnalysis.GdtFeature prizFeat)
		{
			// The indexer either adds or overwrites, so the last registration for a framework
			// feature wins.
			_featDict[gdtFeat] = prizFeat;
		}

		public PzGdtAnalysis.GdtDatum GetDatum(GDTDatum gdtDat)
		{
			PzGdtAnalysis.GdtDatum prizDat;
			// As with features, an unregistered datum comes back as the default value rather than
			// raising an exception.
			_datDict.TryGetValue(gdtDat, out prizDat);
			return prizDat;
		}

		public void RegisterDatum(GDTDatum gdtDat, PzGdtAnalysis.GdtDatum prizDat)
		{
			// Overwrites any existing mapping for this framework datum.
			_datDict[gdtDat] = prizDat;
		}
	}

	/// <summary>
	/// Extension helpers for building the text lines of the generated log files.
	/// </summary>
	internal static class PrizMetrikLogExtMethods
	{
		//-------------------------------------------------------------------------
		//- Public methods --------------------------------------------------------
		//-------------------------------------------------------------------------

		public static void AddBlockHeader(this List<string> lines, string title)
		{
			// Three blank lines and a starred banner separate each block in both the generated
			// code file and the CSV files.
			lines.Add("");
			lines.Add("");
			lines.Add("");
			lines.Add("//******************************************************************************");
			lines.Add("// " + title);
			lines.Add("//******************************************************************************");
		}

		public static string GetFeatName(this string featName)
		{
			// Trims the name, then maps null to "NULL" and an empty or all-blank name to "NONAME";
			// for example "  Hole1 " becomes "Hole1". The result is used as a dictionary key and
			// is pasted into emitted identifiers and CSV labels.
			string result = featName?.Trim();

			if (result == null)
				result = "NULL";

			else if (result.Length == 0)
				result = "NONAME";

			return result;
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Gathers together information we want to include in a log file intended
	/// to help us debug something when there's a problem with our interface.
	/// The generated evaluation code file replicates the evaluation using the
	/// PrizMetrik interface directly.
	/// </summary>
	internal class PrizMetrikLog
	{
		//-------------------------------------------------------------------------
		//- Members ---------------------------------------------------------------
		//-------------------------------------------------------------------------

		private string _name;
		/// <summary>
		/// Written out as XML by Flush, and its annotations are read to emit the replay calls.
		/// </summary>
		private PzGdtAnalysisSupport.GdtPart _prizPart;
		/// <summary>
		/// Pairs of feature name and copied points, kept in recording order. Stays null until the
		/// first non-empty collection is added, and a name may appear more than once.
		/// </summary>
		private List<Tuple<string, PzGdtAnalysis.ProbePointCollection>> _featureProbePoints;
		private List<Tuple<string, PzGdtAnalysis.CompPtCollection>> _featureCompPoints;
		/// <summary>
		/// The callbacks run only inside Flush, so their text reflects the feature state at flush
		/// time, not when they were registered.
		/// </summary>
		private List<Tuple<string, Func<string>>> _featureActualFormatters;
		private PzGdtAnalysis.GdtAnnotation.GdtStandard _evalMethod;
		private bool _semanticCheckReturnValue;
		private bool _evalCallReturnValue;
		/// <summary>
		/// Not set by the constructor, so it holds the enum's default value until SetEvalResults is
		/// called.
		/// </summary>
		private PzGdtAnalysis.GdtAnnotation.GdtEvaluationStatus _evalStatus;
		/// <summary>
		/// Holds a copy of the results made by the GDTResults copy constructor in SetEvalResults.
		/// </summary>
		private GDTResults _evalResults;

		//-------------------------------------------------------------------------
		//- Public methods --------------------------------------------------------
		//-------------------------------------------------------------------------

		public PrizMetrikLog(string name, PzGdtAnalysisSupport.GdtPart prizPart)
		{
			_name = name;
			_prizPart = prizPart;
			_featureProbePoints = null;
			_featureCompPoints = null;
			_featureActualFormatters = null;
			_evalMethod = PzGdtAnalysis.GdtAnnotation.GdtStandard.NONE;
			_semanticCheckReturnValue = false;
			_evalCallReturnValue = false;
			_evalResults = null;
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void AddFeatureProbePoints(string featName, PzGdtAnalysis.ProbePointCollection ppc)
		{
			// A null or empty collection is ignored entirely, so that feature gets no entry.
			if ((ppc?.Count ?? 0) > 0)
			{
				PzGdtAnalysis.ProbePointCollection cpc = new PzGdtAnalysis.ProbePointCollection();
				foreach (PzGdtAnalysis.ProbePoint pp in ppc)
				{
					PzGeometry.GeoPoint actPt = pp.GetActPoint();
					PzGeometry.GeoVector actNrml = pp.GetActNormal();
					PzGeometry.GeoPoint nomPt = pp.GetNomPoint();
					PzGeometry.GeoVector nomNrml = pp.GetNomNormal();

					// Each point is rebuilt from its raw coordinates and radius into new geometry
					// objects, so the log keeps the values as they were at this call.
					PzGdtAnalysis.ProbePoint cp = new PzGdtAnalysis.ProbePoint(
						new PzGeometry.GeoPoint(actPt.X, actPt.Y, actPt.Z),
						new PzGeometry.GeoVector(actNrml.I, actNrml.J, actNrml.K),
						new PzGeometry.GeoPoint(nomPt.X, nomPt.Y, nomPt.Z),
						new PzGeometry.GeoVector(nomNrml.I, nomNrml.J, nomNrml.K),
						pp.ProbeRadius);

					cpc.Add(cp);
				}

				// The list is created lazily on the first non-empty add, and Flush resets it to
				// null afterwards.
				if (_featureProbePoints == null)
					_featureProbePoints = new List<Tuple<string, PzGdtAnalysis.ProbePointCollection>>();

				_featureProbePoints.Add(new Tuple<string, PzGdtAnalysis.ProbePointCollection>(featName, cpc));
			}
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void AddFeatureCompPoints(string featName, PzGdtAnalysis.CompPtCollection ppc)
		{
			// Same filtering as for probe points: null or empty collections leave no record.
			if ((ppc?.Count ?? 0) > 0)
			{
				PzGdtAnalysis.CompPtCollection cpc = new PzGdtAnalysis.CompPtCollection();
				foreach (PzGdtAnalysis.CompPt cp in ppc)
				{
					PzGeometry.GeoPoint actPt = cp.GetActPoint();
					PzGeometry.GeoUnitVector actNrml = cp.GetActNormal();
					PzGeometry.GeoPoint nomPt = cp.GetNomPoint();
					PzGeometry.GeoUnitVector nomNrml = cp.GetNomNormal();

					// Compensated points carry unit normals and no probe radius; they too are
					// rebuilt from coordinates.
					PzGdtAnalysis.CompPt cpp = new PzGdtAnalysis.CompPt(
						new PzGeometry.GeoPoint(actPt.X, actPt.Y, actPt.Z),
						new PzGeometry.GeoUnitVector(actNrml.I, actNrml.J, actNrml.K),
						new PzGeometry.GeoPoint(nomPt.X, nomPt.Y, nomPt.Z),
						new PzGeometry.GeoUnitVector(nomNrml.I, nomNrml.J, nomNrml.K));

					cpc.Add(cpp);
				}

				if (_featureCompPoints == null)
					_featureCompPoints = new List<Tuple<string, PzGdtAnalysis.CompPtCollection>>();

				_featureCompPoints.Add(new Tuple<string, PzGdtAnalysis.CompPtCollection>(featName, cpc));
			}
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void AddActualFeatureFormatter(string featName, Func<string> actualFeatureFormatter)
		{
			if (_featureActualFormatters == null)
				_featureActualFormatters = new List<Tuple<string, Func<string>>>();

			// Only the callback is stored; it is invoked later in Flush.
			_featureActualFormatters.Add(new Tuple<string, Func<string>>(featName, actualFeatureFormatter));
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void SetEvalMethod(PzGdtAnalysis.GdtAnnotation.GdtStandard evalMethod)
		{
			// Its enum value name is pasted into the emitted CheckPerStandardWithMsgs and
			// EvaluatePerStandardWithMsgs calls.
			_evalMethod = evalMethod;
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void SetEvalResults(
			bool semanticCheckReturnValue,
			bool evalCallReturnValue,
			PzGdtAnalysis.GdtAnnotation.GdtEvaluationStatus evalStatus,
			GDTResults res)
		{
			_semanticCheckReturnValue = semanticCheckReturnValue;
			_evalCallReturnValue = evalCallReturnValue;
			_evalStatus = evalStatus;
			// Copied through the GDTResults constructor rather than holding a reference to res.
			_evalResults = new GDTResults(res);
		}

		[Conditional("ENABLE_PRIZMETRIK_LOGGING")]
		public void Flush()
		{
			// fmt is the framework's shared number format for coordinates; "D4" zero-pads integers
			// to four digits, so 7 becomes "0007".
			string fmt = GDTBase.DoubleFormatString;
			string fmt2 = "D4";

			List<string> lines = new List<string>();
			string dir = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Example Metrology Works",
				"GDTLogs");

			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(dir);

			// Scans the existing logs for the highest sequence number. Files
			// "GDTLog-0003-a-GDTPart.xml" and "GDTLog-0011-b-points.csv" give 11, so this set is
			// numbered 0012. An empty folder leaves -1, which gives 0000.
			int maxDigit = -1;
			Regex rx = new Regex(@"GDTLog-(\d+)-.*\..*");
			foreach (string fil in Directory.GetFiles(dir))
			{
				Match match = rx.Match(Path.GetFileName(fil));
				// Groups.Count is 2 because it holds the whole match plus the single digit
				// capture.
				if (match?.Success == true &&
					match.Groups.Count == 2)
				{
					int tmp = -1;
					if (int.TryParse(match.Groups[1].Value, out tmp) &&
						tmp > maxDigit)
					{
						maxDigit = tmp;
					}
				}
			}

			maxDigit++;

			// Every file in this set shares the base; for example name "Flat" with number 12 gives
			// "GDTLog-0012-Flat".
			string fileBase = string.Concat("GDTLog-", maxDigit.ToString(fmt2), "-", _name);
			string fileName = string.Concat(fileBase, "-GDTPart.xml");
			string filePath = Path.Combine(dir, fileName);
			_prizPart.WriteXml(filePath);

			fileName = string.Concat(fileBase, "-GDTEvalCode.cs");
			filePath = Path.Combine(dir, fileName);

			lines.Clear();
			lines.Add("");
			lines.Add("");
			lines.Add("");
			// The emitted snippet loads the part through ReadGdtPart and wraps everything in an if
			// block that is closed after the evaluation lines.
			lines.Add("GdtPart part = ReadGdtPart();");
			lines.Add("if (part != null) {");

			// Names in the order their probe points were recorded. This list alone sets which
			// features appear in the CSV files, and in what order.
			List<string> allFeatNames = new List<string>();
			Dictionary<string, List<string>> dictLinesMeasuredPoints = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> dictLinesMeasuredVectors = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> dictLinesReferencePoints = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> dictLinesReferenceVectors = new Dictionary<string, List<string>>();
			if (_featureProbePoints.HasElements())
			{
				foreach (var v in _featureProbePoints)
				{
					string featName = v.Item1.GetFeatName();
					PzGdtAnalysis.ProbePointCollection featPoints = v.Item2;

					allFeatNames.Add(featName);

					// The four per-feature line lists are looked up or created by name, so a
					// repeated name appends another header and more rows to the same lists.
					if ((featPoints?.Count ?? 0) > 0)
					{
						List<string> featMeasuredPointsLines = null;
						if (dictLinesMeasuredPoints.TryGetValue(featName, out featMeasuredPointsLines) == false)
						{
							featMeasuredPointsLines = new List<string>();
							dictLinesMeasuredPoints[featName] = featMeasuredPointsLines;
						}

						List<string> featMeasuredVectorsLines = null;
						if (dictLinesMeasuredVectors.TryGetValue(featName, out featMeasuredVectorsLines) == false)
						{
							featMeasuredVectorsLines = new List<string>();
							dictLinesMeasuredVectors[featName] = featMeasuredVectorsLines;
						}

						List<string> featReferencePointsLines = null;
						if (dictLinesReferencePoints.TryGetValue(featName, out featReferencePointsLines) == false)
						{
							featReferencePointsLines = new List<string>();
							dictLinesReferencePoints[featName] = featReferencePointsLines;
						}

						List<string> featReferenceVectorsLines = null;
						if (dictLinesReferenceVectors.TryGetValue(featName, out featReferenceVectorsLines) == false)
						{
							featReferenceVectorsLines = new List<string>();
							dictLinesReferenceVectors[featName] = featReferenceVectorsLines;
						}

						featMeasuredPointsLines.AddBlockHeader(featName + " - actual points");
						featMeasuredVectorsLines.AddBlockHeader(featName + " - actual points and normals (as vectors, XYZIJK)");
						featReferencePointsLines.AddBlockHeader(featName + " - nominal points");
						featReferenceVectorsLines.AddBlockHeader(featName + " - nominal points and normals (as vectors, XYZIJK)");

						lines.AddBlockHeader(featName);
						// The emitted local variable is named "meas" followed by the feature name,
						// and the same name is used again below when the points are assigned.
						lines.Add("ProbePointCollection meas" + featName + " = new ProbePointCollection();");

						// Starts at -1 because it is incremented at the top of the loop, so the
						// first point is labelled 0000.
						int j = -1;
						foreach (PzGdtAnalysis.ProbePoint pp in featPoints)
						{
							j++;

							PzGeometry.GeoPoint actPt = pp.GetActPoint();
							PzGeometry.GeoVector actNrml = pp.GetActNormal();
							PzGeometry.GeoPoint nomPt = pp.GetNomPoint();
							PzGeometry.GeoVector nomNrml = pp.GetNomNormal();
							double probeRad = pp.ProbeRadius;

							// Emits one Add per point, carrying the actual and nominal point, both
							// normals and the probe radius, and tagged with a comment holding the
							// point index.
							lines.Add($"meas{featName}.Add(/* meas{j.ToString(fmt2)} */ new ProbePoint(new GeoPoint({actPt.X.ToString(fmt)},{actPt.Y.ToString(fmt)},{actPt.Z.ToString(fmt)}),new GeoVector({actNrml.I.ToString(fmt)},{actNrml.J.ToString(fmt)},{actNrml.K.ToString(fmt)}),new GeoPoint({nomPt.X.ToString(fmt)},{nomPt.Y.ToString(fmt)},{nomPt.Z.ToString(fmt)}),new GeoVector({nomNrml.I.ToString(fmt)},{nomNrml.J.ToString(fmt)},{nomNrml.K.ToString(fmt)}),{probeRad.ToString(fmt)}));");

							// CSV rows hold a label and X,Y,Z, for example
							// "Hole1_actPt0000,x,y,z"; the vector rows below also append the
							// normal's I,J,K.
							featMeasuredPointsLines.Add($"{featName}_actPt{j.ToString(fmt2)},{actPt.X.ToString(fmt)},{actPt.Y.ToString(fmt)},{actPt.Z.ToString(fmt)}");
							featMeasuredVectorsLines.Add($"{featName}_actVec{j.ToString(fmt2)},{actPt.X.ToString(fmt)},{actPt.Y.ToString(fmt)},{actPt.Z.ToString(fmt)},{actNrml.I.ToString(fmt)},{actNrml.J.ToString(fmt)},{actNrml.K.ToString(fmt)}");

							featReferencePointsLines.Add($"{featName}_nomPt{j.ToString(fmt2)},{nomPt.X.ToString(fmt)},{nomPt.Y.ToString(fmt)},{nomPt.Z.ToString(fmt)}");
							featReferenceVectorsLines.Add($"{featName}_nomVec{j.ToString(fmt2)},{nomPt.X.ToString(fmt)},{nomPt.Y.ToString(fmt)},{nomPt.Z.ToString(fmt)},{nomNrml.I.ToString(fmt)},{nomNrml.J.ToString(fmt)},{nomNrml.K.ToString(fmt)}");
						}

						string quotedFeatName = "\"" + featName + "\"";
						// The emitted code casts the part's feature, looked up by its quoted name,
						// to IMeasurePoints and hands it the rebuilt collection.
						lines.Add($"((IMeasurePoints)part.Features[{quotedFeatName}]).SetProbePoints(meas{featName});");
					}
				}
			}

			#region evaluation code

			lines.AddBlockHeader("EVALUATION");
			// Outcomes recorded during the real run are written as comments, so a replay can be
			// compared against them.
			lines.Add($"// >>> CheckPerStandard returned {_semanticCheckReturnValue}");
			if (_evalResults?.WarningMessages.HasElements() == true)
			{
				// Multi-line messages are split on newlines so each line becomes its own comment
				// line.
				foreach (string sub in _evalResults.WarningMessages.Split('\n'))
					lines.Add("// WARNING: " + sub);
			}

			lines.Add($"// >>> EvaluatePerStandard returned {_evalCallReturnValue}, evalMethod={_evalMethod}, evalStatus={_evalStatus}");
			if (_evalResults?.ErrorMessages.HasElements() == true)
			{
				foreach (string sub in _evalResults.ErrorMessages.Split('\n'))
					lines.Add("// ERROR: " + sub);
			}

			// Empty if SetEvalResults was never called, because _evalResults then stays null.
			string gdtResultsStr = _evalResults?.ToString() ?? string.Empty;
			// Each section label is moved onto its own padded comment line, so the transform parts
			// line up under the single "// GDTResults:" line.
			gdtResultsStr = gdtResultsStr.Replace("EvalTransform: ", "\n// EvalTransform:          ");
			gdtResultsStr = gdtResultsStr.Replace("EvalNominalDatum: ", "\n// EvalNominalDatum:       ");
			gdtResultsStr = gdtResultsStr.Replace("EvalFitFromActualDatum: ", "\n// EvalFitFromActualDatum: ");
			gdtResultsStr = gdtResultsStr.Replace("EvalActualDatum: ", "\n// EvalActualDatum:        ");

			lines.Add("// GDTResults: " + gdtResultsStr);

			if (_featureActualFormatters.HasElements())
			{
				lines.AddBlockHeader("ACTUAL FEATURES");
				foreach (var v in _featureActualFormatters)
				{
					string featName = v.Item1;
					Func<string> actualFeatureFormatter = v.Item2;
					// The formatter is called here, and its text is written as a comment after the
					// feature name.
					lines.Add($"// {featName}, {actualFeatureFormatter()}");
				}
			}

			// Replay calls are emitted only when the part's annotation lookup under
			// PrimaryCheckName returns an annotation.
			PzGdtAnalysis.GdtAnnotation annot = _prizPart.Annotations[PrizMetrikGDTAnalysis.PrimaryCheckName];
			if (annot != null)
			{
				lines.Add("");
				string annotName = "\"" + PrizMetrikGDTAnalysis.PrimaryCheckName + "\"";
				// The runtime type name is used so the emitted cast names the concrete annotation
				// class.
				lines.Add(
					annot.GetType().Name + " annot = part.Annotations[" +
					annotName + "] as " + annot.GetType().Name + ";");
				lines.Add("");

				lines.Add($"CommandErrorMessageCollection pzValMsgs = new CommandErrorMessageCollection();");
				// _evalMethod.GetType().Name gives the enum's type name, so this emits for example
				// "GdtAnnotation.GdtStandard." followed by the recorded value.
				lines.Add($"bool valRes = annot.CheckPerStandardWithMsgs(GdtAnnotation.{_evalMethod.GetType().Name}.{_evalMethod}, /*semantic=*/ true, pzValMsgs);");
				lines.Add("");

				lines.Add($"CommandErrorMessageCollection pzMsgs = new CommandErrorMessageCollection();");
				lines.Add($"bool evalRes = annot.EvaluatePerStandardWithMsgs(GdtAnnotation.{_evalMethod.GetType().Name}.{_evalMethod}, pzMsgs);");
				lines.Add("");

				lines.Add("double md = annot.MeasuredDeviation;");

				// Getters for the nominal, actual and fit transforms are emitted only when the
				// recorded results carried an evaluation transform.
				if (_evalResults?.EvalTransform != null)
				{
					lines.Add("GeoTransform nomtrf = annot.GetNominalDatum();");
					lines.Add("GeoTransform acttrf = annot.GetActualDatum();");
					lines.Add("GeoTransform fittrf = annot.GetFitFromActualDatum();");
				}
			}

			lines.Add("");
			lines.Add("");
			lines.Add("");
			lines.Add("}");

			File.WriteAllLines(filePath, lines, Encoding.UTF8);

			fileName = string.Concat(fileBase, "-points.csv");
			filePath = Path.Combine(dir, fileName);
			lines.Clear();

			Dictionary<string, List<string>> dictLinesEvaluationPoints = new Dictionary<string, List<string>>();
			// Eval points need both the compensated points and the recorded transform, because
			// each point is mapped through that transform.
			if (_featureCompPoints.HasElements() &&
				_evalResults?.EvalTransform != null)
			{
				foreach (var v in _featureCompPoints)
				{
					string featName = v.Item1.GetFeatName();
					PzGdtAnalysis.CompPtCollection featCompPts = v.Item2;

					if ((featCompPts?.Count ?? 0) > 0)
					{
						List<string> featEvalPointsLines = null;
						if (dictLinesEvaluationPoints.TryGetValue(featName, out featEvalPointsLines) == false)
						{
							featEvalPointsLines = new List<string>();
							dictLinesEvaluationPoints[featName] = featEvalPointsLines;
						}

						int j = -1;
						featEvalPointsLines.AddBlockHeader(
							$"{featName} - eval points (actual points after probe comp and final eval transform applied)");
						foreach (PzGdtAnalysis.CompPt cp in featCompPts)
						{
							j++;
							PzGeometry.GeoPoint ap = cp.GetActPoint();
							NVector v1 = new NVector(ap.X, ap.Y, ap.Z);
							// Multiplying by EvalTransform places the compensated actual point in
							// the final evaluation frame; only the point is written, not its
							// normal.
							NVector v2 = _evalResults.EvalTransform * v1;

							featEvalPointsLines.Add(
								$"{featName}_evalPt{j.ToString(fmt2)},{v2.X.ToString(fmt)},{v2.Y.ToString(fmt)},{v2.Z.ToString(fmt)}");
						}
					}
				}
			}

			// For each feature the CSV writes actual, then nominal, then eval blocks. Only names
			// recorded through AddFeatureProbePoints are walked, so eval points show up only for
			// features that also had probe points.
			foreach (string fn in allFeatNames)
			{
				foreach (var dict in new[]
					{
						dictLinesMeasuredPoints, dictLinesReferencePoints,
						dictLinesEvaluationPoints
					})
				{
					List<string> plines;
					if (dict.TryGetValue(fn, out plines))
					{
						foreach (string s in plines)
						{
							lines.Add(s);
						}
					}
				}
			}

			File.WriteAllLines(filePath, lines, Encoding.UTF8);

			fileName = string.Concat(fileBase, "-vectors.csv");
			filePath = Path.Combine(dir, fileName);
			lines.Clear();

			// The vectors CSV holds each feature's actual block followed by its nominal block,
			// each row written as XYZ then IJK.
			foreach (string fn in allFeatNames)
			{
				foreach (var dict in new[]
					{
						dictLinesMeasuredVectors,dictLinesReferenceVectors
					})
				{
					List<string> plines;
					if (dict.TryGetValue(fn, out plines))
					{
						foreach (string s in plines)
						{
							lines.Add(s);
						}
					}
				}
			}

			File.WriteAllLines(filePath, lines, Encoding.UTF8);

			#endregion

			// Only the point lists are reset here; the formatters, evaluation method and results
			// stay set for any later Flush.
			_featureProbePoints?.Clear();
			_featureProbePoints = null;

			_featureCompPoints?.Clear();
			_featureCompPoints = null;
		}
	}
}
