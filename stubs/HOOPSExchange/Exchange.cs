// Stand-in for the Exchange add-on of HOOPS Visualize (HPS.Exchange, Tech Soft 3D; not served): file format
// detection, import options, the import notifier and the members the CAD importer calls on HPS.Exchange.CADModel
// (which lives in the HOOPS Visualize stand-in). Import loads the model file through the A3D stand-in (A3D.cs)
// and builds an HPS CAD model whose Exchange entity is that model file. A plain stand-in: options are kept, not
// applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HPS
{
	/// <summary>A metadata entry of a CAD model (name and value).</summary>
	public class Metadata
	{
		internal string name;
		internal object value;
		public Metadata() { }
		public Metadata(string name, object value) { this.name = name; this.value = value; }
		public string GetName() => name;
	}

	public class StringMetadata : Metadata
	{
		public StringMetadata(Metadata other) : base(other?.name, other?.value) { }
		/// <summary>The value as a string; null when the model has no such entry.</summary>
		public string GetValue() => value as string;
	}
}

namespace HPS.Exchange
{
	public enum AnnotationCaptureFitting { None, PMI, PMIAndBody }
	public enum BRepMode { TessellationOnly, BRepOnly, BRepAndTessellation, FacesAndCurves, Native }
	public enum Units { Unknown, DefaultUnits, Point, Inch, Millimeter, Centimeter, Pica, Foot, Yard, Meter, Kilometer, Mile }
	public enum ImportMode { Complete, Incremental, Merge }
	public static class JT { public enum TessellationLevel { Low, Medium, High } }
	public static class ProE
	{
		public enum ConstructionEntities { Ignore, AsDatum, AsBody }
		public enum FamilyTable { BRepOnly, BRepOrTessellation, DefaultOnly }
		public enum SessionColor { LastCreoVersion, ExchangeDefault, Default }
	}
	public static class STEP { public enum Field { ProductName, NextAssemblyUsageOccurrenceID, NextAssemblyUsageOccurrenceName, PartName } }
	public static class Tessellation
	{
		public enum Accuracy { Unknown, Standard, Accurate, GridAccurate, Fast }
		public enum Level { ExtraLow, Low, Medium, High, ExtraHigh, UserDefined }
		public static class Chord { public enum Limit { Ratio, Height, Absolute } }
	}

	/// <summary>A named configuration of a multi-configuration file with its subconfigurations.</summary>
	public class Configuration
	{
		readonly string name;
		readonly Configuration[] subconfigurations;
		public Configuration(string name, params Configuration[] subconfigurations) { this.name = name; this.subconfigurations = subconfigurations; }
		public string GetName() => name;
		public Configuration[] GetSubconfigurations() => subconfigurations;
	}

	/// <summary>Import options: every Set* call is kept by name; Unset* drops it.</summary>
	public class ImportOptionsKit
	{
		internal readonly Dictionary<string, object[]> values = new Dictionary<string, object[]>();
		public static ImportOptionsKit GetDefault() => new ImportOptionsKit();
		ImportOptionsKit Put(string name, object[] v) { values[name] = v; return this; }
		public bool ShowOption(string name, out object[] v) => values.TryGetValue(name, out v);
		public ImportOptionsKit SetConfiguration(string[] configuration) => Put("Configuration", configuration);
		public bool ShowConfiguration(out string[] configuration)
		{
			configuration = values.TryGetValue("Configuration", out var v) ? v.Cast<string>().ToArray() : null;
			return configuration != null;
		}
		public ImportOptionsKit SetTessellationLevel(Tessellation.Level level) => Put("TessellationLevel", new object[] { level });
		public ImportOptionsKit SetActiveFilter(params object[] values) => Put("ActiveFilter", values);
		public ImportOptionsKit SetAnnotationCaptureFitting(params object[] values) => Put("AnnotationCaptureFitting", values);
		public ImportOptionsKit SetAttributes(params object[] values) => Put("Attributes", values);
		public ImportOptionsKit SetBRepMode(params object[] values) => Put("BRepMode", values);
		public ImportOptionsKit SetComputePreferredOpenShellOrientation(params object[] values) => Put("ComputePreferredOpenShellOrientation", values);
		public ImportOptionsKit SetConstructionAndReferences(params object[] values) => Put("ConstructionAndReferences", values);
		public ImportOptionsKit SetDefaultUnits(params object[] values) => Put("DefaultUnits", values);
		public ImportOptionsKit SetDrawings(params object[] values) => Put("Drawings", values);
		public ImportOptionsKit SetExternalProductOccurrence(params object[] values) => Put("ExternalProductOccurrence", values);
		public ImportOptionsKit SetFeatureTrees(params object[] values) => Put("FeatureTrees", values);
		public ImportOptionsKit SetGeometryDefaultColor(params object[] values) => Put("GeometryDefaultColor", values);
		public ImportOptionsKit SetHiddenObjects(params object[] values) => Put("HiddenObjects", values);
		public ImportOptionsKit SetIFCEdges(params object[] values) => Put("IFCEdges", values);
		public ImportOptionsKit SetIFCFaceOptimization(params object[] values) => Put("IFCFaceOptimization", values);
		public ImportOptionsKit SetIFCMetadata(params object[] values) => Put("IFCMetadata", values);
		public ImportOptionsKit SetIFCOwnerHistoryOptimization(params object[] values) => Put("IFCOwnerHistoryOptimization", values);
		public ImportOptionsKit SetInventorEmbeddedTessellation(params object[] values) => Put("InventorEmbeddedTessellation", values);
		public ImportOptionsKit SetJTTessellationLevel(params object[] values) => Put("JTTessellationLevel", values);
		public ImportOptionsKit SetMode(params object[] values) => Put("Mode", values);
		public ImportOptionsKit SetMultiProcessCount(params object[] values) => Put("MultiProcessCount", values);
		public ImportOptionsKit SetPMI(params object[] values) => Put("PMI", values);
		public ImportOptionsKit SetPDF3DStreamIndex(params object[] values) => Put("PDF3DStreamIndex", values);
		public ImportOptionsKit SetPMIDefaultColor(params object[] values) => Put("PMIDefaultColor", values);
		public ImportOptionsKit SetPMIDefaultUnits(params object[] values) => Put("PMIDefaultUnits", values);
		public ImportOptionsKit SetPMIFlipping(params object[] values) => Put("PMIFlipping", values);
		public ImportOptionsKit SetPMIPrecision(params object[] values) => Put("PMIPrecision", values);
		public ImportOptionsKit SetPRCReadHelper(params object[] values) => Put("PRCReadHelper", values);
		public ImportOptionsKit SetProEConstructionEntities(params object[] values) => Put("ProEConstructionEntities", values);
		public ImportOptionsKit SetProEDatum(params object[] values) => Put("ProEDatum", values);
		public ImportOptionsKit SetProEDimensionTolerance(params object[] values) => Put("ProEDimensionTolerance", values);
		public ImportOptionsKit SetProEExplodedViews(params object[] values) => Put("ProEExplodedViews", values);
		public ImportOptionsKit SetProEFamilyTableSource(params object[] values) => Put("ProEFamilyTableSource", values);
		public ImportOptionsKit SetProEHomeView(params object[] values) => Put("ProEHomeView", values);
		public ImportOptionsKit SetProEMissingBoolean(params object[] values) => Put("ProEMissingBoolean", values);
		public ImportOptionsKit SetProEMissingFlexibleComponent(params object[] values) => Put("ProEMissingFlexibleComponent", values);
		public ImportOptionsKit SetProESessionColor(params object[] values) => Put("ProESessionColor", values);
		public ImportOptionsKit SetProESkeletons(params object[] values) => Put("ProESkeletons", values);
		public ImportOptionsKit SetProESubpartPMI(params object[] values) => Put("ProESubpartPMI", values);
		public ImportOptionsKit SetRemovedViews(params object[] values) => Put("RemovedViews", values);
		public ImportOptionsKit SetRhinoForceRenderedModeColors(params object[] values) => Put("RhinoForceRenderedModeColors", values);
		public ImportOptionsKit SetSTEPFirstColorPreference(params object[] values) => Put("STEPFirstColorPreference", values);
		public ImportOptionsKit SetSTEPNamePreference(params object[] values) => Put("STEPNamePreference", values);
		public ImportOptionsKit SetSTEPOrientationHealing(params object[] values) => Put("STEPOrientationHealing", values);
		public ImportOptionsKit SetSTEPShellBasedSurfaceModelSplitting(params object[] values) => Put("STEPShellBasedSurfaceModelSplitting", values);
		public ImportOptionsKit SetSTEPValidationProperties(params object[] values) => Put("STEPValidationProperties", values);
		public ImportOptionsKit SetSearchRootDirectory(params object[] values) => Put("SearchRootDirectory", values);
		public ImportOptionsKit SetSewingTolerance(params object[] values) => Put("SewingTolerance", values);
		public ImportOptionsKit SetSolids(params object[] values) => Put("Solids", values);
		public ImportOptionsKit SetSolidworksDisplayVisibleDatum(params object[] values) => Put("SolidworksDisplayVisibleDatum", values);
		public ImportOptionsKit SetSurfaces(params object[] values) => Put("Surfaces", values);
		public ImportOptionsKit SetTessellationAccuracy(params object[] values) => Put("TessellationAccuracy", values);
		public ImportOptionsKit SetTessellationCleanup(params object[] values) => Put("TessellationCleanup", values);
		public ImportOptionsKit SetTessellationMaximumEdgeLength(params object[] values) => Put("TessellationMaximumEdgeLength", values);
		public ImportOptionsKit SetTessellationPreservesUVPoints(params object[] values) => Put("TessellationPreservesUVPoints", values);
		public ImportOptionsKit SetUnigraphicsFittedCamera(params object[] values) => Put("UnigraphicsFittedCamera", values);
		public ImportOptionsKit SetWireframes(params object[] values) => Put("Wireframes", values);
		public ImportOptionsKit SetCatiaV4LogicalNameSearching(bool state) => Put("CatiaV4LogicalNameSearching", new object[] { state });
		public ImportOptionsKit SetTessellationLevel(Tessellation.Chord.Limit limit, double limitValue, double angle) => Put("TessellationChord", new object[] { limit, limitValue, angle });
		public ImportOptionsKit UnsetCatiaV4LogicalNameForRootDirectory() { values.Remove("CatiaV4LogicalNameForRootDirectory"); return this; }
		public ImportOptionsKit UnsetCatiaV5Cache() { values.Remove("CatiaV5Cache"); return this; }
		public ImportOptionsKit UnsetConfiguration() { values.Remove("Configuration"); return this; }
		public ImportOptionsKit UnsetIFCAttributeXMLFile() { values.Remove("IFCAttributeXMLFile"); return this; }
		public ImportOptionsKit UnsetIFCCodePageName() { values.Remove("IFCCodePageName"); return this; }
		public ImportOptionsKit UnsetIncrementalComponentPaths() { values.Remove("IncrementalComponentPaths"); return this; }
		public ImportOptionsKit UnsetLocation() { values.Remove("Location"); return this; }
		public ImportOptionsKit UnsetNURBSConversion() { values.Remove("NURBSConversion"); return this; }
		public ImportOptionsKit UnsetPMISubstitutionFont() { values.Remove("PMISubstitutionFont"); return this; }
		public ImportOptionsKit UnsetProECodePageName() { values.Remove("ProECodePageName"); return this; }
		public ImportOptionsKit UnsetSTEPCodePageName() { values.Remove("STEPCodePageName"); return this; }
		public ImportOptionsKit UnsetSearchDirectories() { values.Remove("SearchDirectories"); return this; }
		public ImportOptionsKit UnsetSearchDirectoriesByFile() { values.Remove("SearchDirectoriesByFile"); return this; }
		public ImportOptionsKit UnsetSewingTolerance() { values.Remove("SewingTolerance"); return this; }
		public ImportOptionsKit UnsetTextureDirectories() { values.Remove("TextureDirectories"); return this; }
		public ImportOptionsKit UnsetUnigraphicsPreferredReferenceSets() { values.Remove("UnigraphicsPreferredReferenceSets"); return this; }
	}

	public class ModelFileImportOptionsKit
	{
		public static ModelFileImportOptionsKit GetDefault() => new ModelFileImportOptionsKit();
	}

	/// <summary>Progress and result of an import; the stand-in import runs to its end before the notifier is handed out.</summary>
	public class ImportNotifier
	{
		readonly CADModel model;
		IOResult result;
		internal ImportNotifier(IOResult r, CADModel model) { result = r; this.model = model; }
		/// <summary>
		/// Returns at once in this stub because the import has already finished when the notifier
		/// is made; in Exchange the import runs in the background and Wait blocks until it ends.
		/// </summary>
		public void Wait() { }
		public IOResult Status() => result;
		/// <summary>
		/// The percentage is fixed at 1 here whatever the result, where Exchange reports the
		/// import's running progress.
		/// </summary>
		public IOResult Status(out float percent) { percent = 1f; return result; }
		/// <summary>
		/// None of the notifiers built in this stub carries InProgress, so this never changes the
		/// result; in Exchange, Cancel stops an import that is still running.
		/// </summary>
		public void Cancel() { if (result == IOResult.InProgress) result = IOResult.Canceled; }
		public CADModel GetCADModel() => model ?? new CADModel();
	}

	public static class File
	{
		public enum Format { Unsupported, Unknown, ACIS, CADDS, CATIAV4, CATIAV5, CGR, COLLADA, CreoProE, DWG, DXF, IDEAS, IFC, IGES, Inventor, JT, KMZ, NX, Parasolid, PDF, PRC, Rhino, SolidEdge, SolidWorks, STEP, STL, ThreeDXML, U3D, VDAFS, VRML, XVL, OBJ, ThreeMF, FBX }

		static readonly Dictionary<string, Format> formatByExtension = new Dictionary<string, Format>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".prc", Format.PRC }, { ".stp", Format.STEP }, { ".step", Format.STEP }, { ".igs", Format.IGES }, { ".iges", Format.IGES },
			{ ".catpart", Format.CATIAV5 }, { ".catproduct", Format.CATIAV5 }, { ".x_t", Format.Parasolid }, { ".jt", Format.JT },
			{ ".sat", Format.ACIS }, { ".sldprt", Format.SolidWorks }, { ".prt", Format.NX }, { ".stl", Format.STL },
		};

		/// <summary>STL by its extension (the caller checks the bytes); other formats when the file holds a model
		/// description the stand-in can read; Unknown otherwise.</summary>
		public static Format GetFormat(string fileName)
		{
			// Exchange reads the file's contents to tell its format. Here only the extensions in
			// the table count, so a known format under another extension, or a file with none,
			// gives Unknown.
			if (!System.IO.File.Exists(fileName) || !formatByExtension.TryGetValue(Path.GetExtension(fileName), out var format))
				return Format.Unknown;
			if (format == Format.STL)
				return format;
			// A file with a listed non-STL extension still gives Unknown unless the A3D stub can
			// load it; the loaded model file is then dropped.
			return A3DStandIn.A3DAsmModelFileLoadFromFile(fileName, out var mf) == A3DStatus.A3D_SUCCESS ? format : Format.Unknown;
		}

		/// <summary>The configurations a model description lists under "Configurations" (names, nested by "/").</summary>
		public static Configuration[] GetConfigurations(string fileName)
		{
			if (A3DStandIn.A3DAsmModelFileLoadFromFile(fileName, out var mf) != A3DStatus.A3D_SUCCESS) return null;
			var names = mf.Children.Where(c => c.Type == A3DEEntityType.kA3DTypeAsmProductOccurrence).Select(c => c.Name).ToArray();
			// Each configuration here has an empty subconfiguration list and is built flat from
			// the model file's product occurrences, and a file with none yields null.
			return names.Length == 0 ? null : names.Select(n => new Configuration(n)).ToArray();
		}

		public static ImportNotifier Import(string fileName, ImportOptionsKit options)
		{
			// The options kit is ignored in this stub: the model file is loaded as it stands,
			// whereas Exchange applies the kit to the import. The result is ready before the
			// notifier is returned.
			var status = A3DStandIn.A3DAsmModelFileLoadFromFile(fileName, out var mf);
			if (status != A3DStatus.A3D_SUCCESS)
				return new ImportNotifier(status == A3DStatus.A3D_LOAD_CANNOT_ACCESS_CADFILE ? IOResult.FileNotFound : IOResult.UnsupportedFormat, null);
			mf.OwnedByHPS = true;
			return new ImportNotifier(IOResult.Success, ExchangeCADModels.Create(Path.GetFileNameWithoutExtension(fileName), mf));
		}

		/// <summary>Imports a model file the caller already holds; the caller keeps ownership of it.</summary>
		public static ImportNotifier Import(IntPtr modelFile, ModelFileImportOptionsKit options)
		{
			// The options kit is ignored here too. A pointer the A3D stub does not know, or one to
			// an entity that is not a model file, gives InvalidOptions without loading anything.
			var mf = A3DEntity.FromPointer(modelFile);
			if (mf == null || mf.Type != A3DEEntityType.kA3DTypeAsmModelFile)
				return new ImportNotifier(IOResult.InvalidOptions, null);
			return new ImportNotifier(IOResult.Success, ExchangeCADModels.Create(mf.Name, mf));
		}
	}
}

/// <summary>The members the importer calls on HPS.Exchange.CADModel beyond the HOOPS Visualize stand-in's:
/// metadata, entity ownership and reload.</summary>
public static class ExchangeCADModels
{
	// The HOOPS Visualize stand-in keeps the model factory and the entity pointer internal; they are reached here
	// by name.
	static readonly System.Reflection.FieldInfo exchangeEntityField =
		typeof(HPS.Component).GetField("exchangeEntity", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
	static readonly System.Reflection.MethodInfo createModel =
		typeof(HPS.CADModel).GetMethod("Create", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

	internal static HPS.Exchange.CADModel Create(string name, A3DEntity modelFile)
	{
		var model = new HPS.Exchange.CADModel((HPS.Component)createModel?.Invoke(null, new object[] { name }) ?? new HPS.CADModel());
		exchangeEntityField.SetValue(model, modelFile.Pointer);
		return model;
	}

	static A3DEntity ModelFile(HPS.CADModel model) => A3DEntity.FromPointer((IntPtr)exchangeEntityField.GetValue(model));

	/// <summary>"Units" gives the model file's unit name.</summary>
	public static HPS.Metadata GetMetadata(this HPS.CADModel model, string name)
	{
		var mf = ModelFile(model);
		// Only "Units" is answered in this stub. Any other name, or a model without a model file,
		// gives an empty entry whose name and value are null, where Exchange looks the name up in
		// the model's metadata.
		return name == "Units" && mf != null ? new HPS.Metadata(name, mf.Units) : new HPS.Metadata();
	}

	public static bool GetEntityOwnership(this HPS.Exchange.CADModel model) => ModelFile(model)?.OwnedByHPS ?? false;

	/// <summary>Nothing is drawn from the model file, so a reload has nothing to rebuild; it finishes at once.</summary>
	public static HPS.Exchange.ImportNotifier Reload(this HPS.Exchange.CADModel model) => new HPS.Exchange.ImportNotifier(HPS.IOResult.Success, model);
}
