/*
 * Decides whether a file can be imported and imports it as a CAD model through the Exchange
 * library, alongside a progress listener that does nothing. FileIsSupported filters by extension,
 * asks Exchange for the file's format, and runs extra size checks on files reported as STL.
 * ImportCADFile builds an options kit with InitializeImportOptions and picks a CATIA V5
 * configuration when none is set. It then polls the import while reporting progress to the
 * listener, and maps the file's unit metadata through UnitsFromString. Both entry points call
 * Operations.Init first and hold Operations.GlobalExchangeLock for their Exchange calls, and both
 * refuse work once Shutdown has cleared the active flag.
 */
namespace GARSALIA.CAD.HOOPSExchange
{
    using GARSALIA.CAD;
    using JalriLor;
    using GARSALIA.Core;
    using GARSALIA.Core.Interfaces;
    using GARSALIA.Logging;
    using System;
    using System.Collections.Generic;
    using System.Composition;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// exported HOOPS CAD importer implementation
    /// </summary>
    [Export(typeof(ICADImporter))]
    [Shared] // mef option to make a globally shared singleton instance
    class HOOPSCADImporter : ICADImporter, ICanImportFiles
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSCADImporter");
        /// <summary>
        /// Extensions, lowercase with a leading dot as Path.GetExtension yields them, for which
        /// FileIsSupported answers false without asking Exchange; the match is case-insensitive
        /// only because the caller lowercases first.
        /// </summary>
        private static readonly HashSet<string> UnsupportedExtensions = new HashSet<string> { ".txt", ".csv", ".jpg", ".jpeg", ".tiff", ".tif", ".gif", ".bmp", ".png", ".sai", ".ind", ".int", ".inp" };
        /// <summary>
        /// Set true in the constructor and cleared by Shutdown; nothing sets it back, and while it
        /// is false both FileIsSupported and ImportCADFile refuse work.
        /// </summary>
        private bool _active;

        public HOOPSCADImporter()
        {
            _active = true;
        }

        /// <summary>
        /// Returns true only for an existing file that is not on the extension block list, whose
        /// format Exchange recognizes, and which, if recognized as STL, also passes the text or
        /// binary layout checks below; any exception along the way yields false.
        /// </summary>
        public bool FileIsSupported(string filePath)
        {
            if (!_active)
            {
                return false;
            }

            // Missing files are rejected before any Exchange work is done.
            if (!System.IO.File.Exists(filePath))
            {
                logger.Trace($"FileIsSupported: non-existent file, {filePath}");
                return false;
            }

            try
            {
                // quickly check for known file types and skip attempting to open them
                string extensionLower = System.IO.Path.GetExtension(filePath)?.ToLowerInvariant();
                if (extensionLower != null && UnsupportedExtensions.Contains(extensionLower))
                {
                    logger.Trace($"FileIsSupported: ignoring known non-supported format, {extensionLower}");
                    return false;
                }

                // Init runs before the global lock is taken; a failed init is reported as
                // unsupported rather than thrown.
                if (!Operations.Init())
                {
                    logger.Trace($"FileIsSupported: Exchange init failed");
                    return false;
                }
                // Exchange calls are serialized on this shared lock, so format probing cannot
                // overlap an import running in ImportCADFile.
                lock (Operations.GlobalExchangeLock)
                {
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    logger.Trace($"FileIsSupported: calling Exchange sprocket GetFormat");
                    // GetFormat inspects the file itself; its result alone decides acceptance for
                    // every format except STL, which gets the extra checks below.
                    var format = HPS.Exchange.File.GetFormat(filePath);
                    logger.Trace($"FileIsSupported: get format returned {format} for {filePath} in {sw.Elapsed.TotalMilliseconds} ms");

                    if (format == HPS.Exchange.File.Format.Unknown)
                    {
                        return false;
                    }

                    if (format == HPS.Exchange.File.Format.STL)
                    {
                        logger.Trace($"FileIsSupported: doing additional validation for file identified as STL");
                        // doing additional validation passed back from exchange sprocket, it may accept file extensions that are not bona fide stl files

                        //taken from WikiPedia binary stl description
                        //UINT8[80] – Header
                        //UINT32 – Number of triangles

                        //foreach triangle
                        //REAL32[3] – Normal vector
                        //REAL32[3] – Vertex 1
                        //REAL32[3] – Vertex 2
                        //REAL32[3] – Vertex 3
                        //UINT16 – Attribute byte count
                        //end

                        var fileInfo = new System.IO.FileInfo(filePath);
                        long filesize = fileInfo?.Length ?? 0;

                        // A file of five bytes or fewer cannot hold the text intro plus any
                        // content, so it is rejected before being opened; a 5-byte file fails
                        // here.
                        if (filesize <= "solid".Length)
                        {
                            logger.Trace($"FileIsSupported: file too small for STL intro, not valid");
                            return false;
                        }

                        // Opened read-only with read sharing so that another reader holding the
                        // file open does not block the probe; the using block closes it on every
                        // return path inside.
                        using (var file = new System.IO.BinaryReader(System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)))
                        {
                            file.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                            //check for 'solid' header used if file is an ASCII STL
                            var bufSolidHeader = file.ReadBytes("solid".Length);
                            var intro = System.Text.Encoding.ASCII.GetString(bufSolidHeader);
                            // This is a case-sensitive match on the first five bytes; a file that
                            // begins with 'solid' is accepted without any size check.
                            if (intro == "solid")
                            {
                                logger.Trace($"FileIsSupported: file has 'solid' intro, accepting as valid text STL file");
                                return true;
                            }

                            //80 bytes for header
                            //4 bytes for count of triangles
                            const int headerSize = 84;
                            // A binary file needs at least the 80-byte header plus the 4-byte
                            // count; a 60-byte file without the text intro is rejected here.
                            if (filesize < headerSize)
                            {
                                logger.Trace($"FileIsSupported: header size check, min size={headerSize}, act size={filesize}, file too small, not valid");
                                return false;
                            }

                            //seek to number of triangles
                            file.BaseStream.Seek(80, System.IO.SeekOrigin.Begin);
                            var bufCount = file.ReadBytes(4);
                            // BitConverter reads the count in the machine's byte order.
                            uint ntriangles = BitConverter.ToUInt32(bufCount, 0);

                            //for every triangle 50 bytes are used
                            //12 * REAL32 =12 * 4 byte = 48 byte;
                            //1 * UINT16 = 2 bytes;
                            //so expect the following file size for binary STL
                            long size = headerSize + ntriangles * 50L;

                            // Multiplying by 50L widens to long, so a large count cannot wrap. The
                            // file must match exactly: for 2 triangles only a 184-byte file (84 +
                            // 2 × 50) passes, and trailing or missing bytes fail.
                            if (filesize != size)
                            {
                                logger.Trace($"FileIsSupported: data size check, expected size={size}, act size={filesize}, not valid");
                                return false;
                            }

                            // From here control leaves the using block, lock and try, and reaches
                            // the final true.
                            logger.Trace($"FileIsSupported: valid binary STL file");
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Errors such as an unreadable file are logged and treated as unsupported.
                logger.Error($"FileIsSupported: Unable to check for Exchange supported format, {ex.Message}", ex);
                return false;
            }

            // Reached for every recognized non-STL format and for binary STL files that passed the
            // size checks.
            return true;
        }

        public async Task ImportFile(string fileName)
        {
        }

        /// <summary>
        /// Only clears the flag; no Exchange state is released here.
        /// </summary>
        public void Shutdown()
        {
            _active = false;
        }

        /// <summary>
        /// Returns the wrapped model on success. It returns null when inactive, on init failure, on
        /// an unknown format, on cancellation, on a failed import, on a canceled unit prompt or on
        /// an exception. The listener's CompletedEvent is set on each of these paths, including the
        /// early return below that sits outside the try.
        /// </summary>
        public CADModel ImportCADFile(
            string fileName,
            bool enableSewing,
            double sewingTolerance,
            UnitsProfile sewingToleranceUnits,
            bool importConstructionAndReferences,
            ICADImportListener listener,
            Func<GARSALIA.CAD.UnitlessPromptResult> preferredCadModelUnitsInUnitTypeUnknown,
            out bool wasUnknownType)
        {
            logger.Trace($"ImportCADFile: {fileName}, {enableSewing}, {sewingTolerance}, {sewingToleranceUnits.LengthUnits}, {importConstructionAndReferences}, preferredCadModelUnitsInUnitTypeUnknown non-null? {preferredCadModelUnitsInUnitTypeUnknown != null}");

            wasUnknownType = false;
            if (!_active)
            {
                // The try/finally below has not been entered yet, so the event is set here
                // directly to release anyone waiting on the listener.
                listener.CompletedEvent.Set();
                return null;
            }

            CADModel cadModel = null;
            try
            {
                var stw = System.Diagnostics.Stopwatch.StartNew();

                logger.Info($"importing \"{fileName}\"");

                listener.FileName = fileName;
                listener.KeepRunning = true;
                // Reset so that waiters block until the finally sets it again; KeepRunning starts
                // true and the listener can clear it to cancel the poll loop.
                listener.CompletedEvent.Reset();
                listener.PercentComplete(1);

                if (!Operations.Init())
                {
                    logger.Error($"ImportCADFile: Exchange init failed");
                    return cadModel;
                }

                lock (Operations.GlobalExchangeLock)
                {
                    // Built before the format is known, so the same options apply to every format,
                    // with only the CATIA V5 configuration adjusted below.
                    var importOptionsKit = InitializeImportOptions(importConstructionAndReferences, enableSewing, sewingTolerance, sewingToleranceUnits);
                    var swd = System.Diagnostics.Stopwatch.StartNew();
                    var fileFormat = HPS.Exchange.File.GetFormat(fileName);
                    logger.Info($"ImportCADFile: format = {fileFormat}, took {swd.Elapsed.TotalMilliseconds} ms");
                    if (fileFormat == HPS.Exchange.File.Format.Unknown)
                    {
                        listener.CompletedEvent.Set();
                        return cadModel;
                    }

                    // For CATIA V5 files whose kit holds no configuration, the first configuration
                    // path found by GetFirstConfiguration is applied; if the file lists none, the
                    // kit is left without one.
                    if (fileFormat == HPS.Exchange.File.Format.CATIAV5)
                    {
                        if (!importOptionsKit.ShowConfiguration(out string[] subConfigSelection))
                        {
                            // Automatically setting configuration for Exchange if CADImporter was unable to do it
                            var configurations = HPS.Exchange.File.GetConfigurations(fileName);
                            if (configurations != null)
                            {
                                var firstConfiguration = GetFirstConfiguration(configurations);
                                if (!(firstConfiguration is null))
                                {
                                    importOptionsKit.SetConfiguration(firstConfiguration);
                                }
                            }
                        }
                    }

                    logger.Trace($"ImportCADFile: begin import");
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    // The import runs asynchronously; the notifier is polled below while the lock
                    // stays held.
                    var importNotifier = HPS.Exchange.File.Import(fileName, importOptionsKit);
                    float fPercentComplete = 0;
                    uint newPer;
                    uint currPer = 1;
                    // Loops until the import leaves InProgress or the listener clears KeepRunning,
                    // sleeping 10 ms per pass.
                    while ((importNotifier.Status(out fPercentComplete) == HPS.IOResult.InProgress) && (listener.KeepRunning == true))
                    {
                        // Progress arrives as a fraction and is rounded to a whole percent: 0.374
                        // gives 37.4 + 0.5 = 37.9, which truncates to 37. Only increases are
                        // reported, and currPer starts at 1 to match the initial
                        // PercentComplete(1).
                        newPer = (uint)(fPercentComplete * 100 + 0.5f);    // Round
                        if (newPer > currPer)
                        {
                            currPer = newPer;
                            listener.PercentComplete(currPer);
                        }
                        System.Threading.Thread.Sleep(10);
                    }
                    // Reported even when the loop ended through cancellation or failure.
                    listener.PercentComplete(100);

                    sw.Stop();

                    if (listener.KeepRunning == false)
                    {
                        // Waiting after Cancel lets the import finish unwinding before the lock is
                        // released and the notifier's status is read.
                        importNotifier.Cancel();
                        importNotifier.Wait();
                        logger.Trace($"ImportCADFile: import cancelled");
                    }
                    else
                    {
                        logger.Info($"ImportCADFile: imported in {sw.Elapsed.TotalMilliseconds} ms, status == {importNotifier.Status()}");
                    }

                    // A success status is ignored when KeepRunning was cleared, so a canceled
                    // import yields null.
                    if (importNotifier.Status() == HPS.IOResult.Success && listener.KeepRunning == true)
                    {
                        // The model's Units metadata string decides the unit; unrecognized names
                        // and 'Unit' map to Unknown and trigger the prompt below.
                        var units = new HPS.StringMetadata(importNotifier.GetCADModel().GetMetadata("Units")).GetValue();
                        logger.Info($"ImportCADFile: file units={units}");

                        var hpscadModel = importNotifier.GetCADModel();
                        var modelUnits = UnitsFromString(units);
                        if (modelUnits == CADModelUnits.Unknown)
                        {
                            wasUnknownType = true;
                            try
                            {
                                logger.Trace($"ImportCADFile: requesting unknown units via callback");
                                // A null callback, or one that throws, lands in the catch below,
                                // which falls back to millimeters.
                                var unitsPrompt = preferredCadModelUnitsInUnitTypeUnknown.Invoke();
                                modelUnits = unitsPrompt.Units;
                                // A canceled prompt returns null right away from inside the lock;
                                // the finally still sets CompletedEvent.
                                if (unitsPrompt.Canceled)
                                {
                                    logger.Trace($"ImportCADFile: user canceled the CAD import during the unitless prompt");
                                    return null;
                                }

                                logger.Trace($"ImportCADFile: unknown units returned as {unitsPrompt.Units}");
                            }
                            catch (Exception ex)
                            {
                                logger.Error($"ImportCADFile: exception while invoking callback to get unknown units preference, {ex.Message}", ex);
                                modelUnits = CADModelUnits.Millimeter; // backup default
                                logger.Warn($"ImportCADFile: unable to ask for unknown units, will default to {modelUnits}");
                            }


                        }
                        // Reached only after a successful, uncanceled import; the Exchange model
                        // is wrapped with the resolved units and named after the file.
                        cadModel = new HOOPSCADModel(fileName, modelUnits, hpscadModel);
                    }
                }

                logger.Info($"ImportCADFile: finished import in {stw.Elapsed.TotalMilliseconds} ms for {fileName}");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and cadModel is returned as it stands,
                // which is null unless the wrapper was already built.
                logger.Error($"ImportCADFile: exception during import {ex.Message}", ex);
            }
            finally
            {
                listener.CompletedEvent.Set();
            }

            logger.Trace($"ImportCADFile: finished");
            return cadModel;
        }

        /// <summary>
        /// Sets a full baseline of options first and then overrides a handful of them with later
        /// calls to the same setters. As a result, attributes end up on and the B-rep mode ends up
        /// FacesAndCurves. Construction geometry follows the caller, external product occurrences
        /// are on and hidden objects are off.
        /// </summary>
        private HPS.Exchange.ImportOptionsKit InitializeImportOptions(bool importConstructionAndReferences, bool enableSewing, double sewingTolerance, UnitsProfile sewingToleranceUnits)
        {
            HPS.Exchange.ImportOptionsKit importOptionsKit = HPS.Exchange.ImportOptionsKit.GetDefault();

            importOptionsKit.SetActiveFilter(true);
            importOptionsKit.SetAnnotationCaptureFitting(HPS.Exchange.AnnotationCaptureFitting.None);
            importOptionsKit.SetAttributes(false);
            importOptionsKit.SetBRepMode(HPS.Exchange.BRepMode.Native);
            importOptionsKit.UnsetCatiaV4LogicalNameForRootDirectory();
            importOptionsKit.SetCatiaV4LogicalNameSearching(false);
            importOptionsKit.UnsetCatiaV5Cache();
            importOptionsKit.SetComputePreferredOpenShellOrientation(false);
            importOptionsKit.UnsetConfiguration();
            importOptionsKit.SetConstructionAndReferences(false);
            importOptionsKit.SetDefaultUnits(HPS.Exchange.Units.DefaultUnits);
            importOptionsKit.SetDrawings(false);
            importOptionsKit.SetExternalProductOccurrence(false);
            importOptionsKit.SetFeatureTrees(false);
            importOptionsKit.SetGeometryDefaultColor(new HPS.RGBAColor(0.752941f, 0.752941f, 0.752941f, 1f));
            importOptionsKit.SetHiddenObjects(true);
            importOptionsKit.UnsetIFCAttributeXMLFile();
            importOptionsKit.UnsetIFCCodePageName();
            importOptionsKit.SetIFCEdges(false);
            importOptionsKit.SetIFCFaceOptimization(true);
            importOptionsKit.SetIFCMetadata(true);
            importOptionsKit.SetIFCOwnerHistoryOptimization(true);
            importOptionsKit.UnsetIncrementalComponentPaths();
            importOptionsKit.SetInventorEmbeddedTessellation(true);
            importOptionsKit.SetJTTessellationLevel(HPS.Exchange.JT.TessellationLevel.Medium);
            importOptionsKit.UnsetLocation();
            importOptionsKit.SetMode(HPS.Exchange.ImportMode.Merge);
            importOptionsKit.SetMultiProcessCount(1);
            importOptionsKit.UnsetNURBSConversion();
            importOptionsKit.SetPDF3DStreamIndex(0);
            importOptionsKit.SetPMI(true);
            importOptionsKit.SetPMIDefaultColor(new HPS.RGBColor(0.0f, 0.0f, 0.0f), false);
            importOptionsKit.SetPMIDefaultUnits(HPS.Exchange.Units.DefaultUnits);
            importOptionsKit.SetPMIFlipping(false);
            importOptionsKit.SetPMIPrecision(0);
            importOptionsKit.UnsetPMISubstitutionFont();
            importOptionsKit.SetPRCReadHelper(false);
            importOptionsKit.UnsetProECodePageName();
            importOptionsKit.SetProEConstructionEntities(HPS.Exchange.ProE.ConstructionEntities.Ignore);
            importOptionsKit.SetProEDatum(false);
            importOptionsKit.SetProEDimensionTolerance(false);
            importOptionsKit.SetProEExplodedViews(false);
            importOptionsKit.SetProEFamilyTableSource(HPS.Exchange.ProE.FamilyTable.DefaultOnly);
            importOptionsKit.SetProEHomeView(false);
            importOptionsKit.SetProEMissingBoolean(false);
            importOptionsKit.SetProEMissingFlexibleComponent(false);
            importOptionsKit.SetProESessionColor(HPS.Exchange.ProE.SessionColor.Default);
            importOptionsKit.SetProESkeletons(true);
            importOptionsKit.SetProESubpartPMI(false);
            importOptionsKit.SetRemovedViews(false);
            importOptionsKit.SetRhinoForceRenderedModeColors(false);
            importOptionsKit.UnsetSearchDirectories();
            importOptionsKit.UnsetSearchDirectoriesByFile();
            importOptionsKit.SetSearchRootDirectory(true, true);
            importOptionsKit.UnsetSewingTolerance();
            importOptionsKit.SetSolids(true);
            importOptionsKit.SetSolidworksDisplayVisibleDatum(false);
            importOptionsKit.UnsetSTEPCodePageName();
            importOptionsKit.SetSTEPFirstColorPreference(false);
            importOptionsKit.SetSTEPNamePreference(HPS.Exchange.STEP.Field.PartName);
            importOptionsKit.SetSTEPOrientationHealing(false);
            importOptionsKit.SetSTEPShellBasedSurfaceModelSplitting(true);
            importOptionsKit.SetSTEPValidationProperties(false);
            importOptionsKit.SetSurfaces(true);
            importOptionsKit.SetTessellationAccuracy(HPS.Exchange.Tessellation.Accuracy.Fast, true, false, 0);
            importOptionsKit.SetTessellationLevel(HPS.Exchange.Tessellation.Chord.Limit.Absolute, 0, 0);
            importOptionsKit.SetTessellationLevel(HPS.Exchange.Tessellation.Level.Medium);
            importOptionsKit.SetTessellationCleanup(false);
            importOptionsKit.SetTessellationMaximumEdgeLength(0);
            importOptionsKit.SetTessellationPreservesUVPoints(false);
            importOptionsKit.UnsetTextureDirectories();
            importOptionsKit.SetUnigraphicsFittedCamera(false);
            importOptionsKit.UnsetUnigraphicsPreferredReferenceSets();
            importOptionsKit.SetWireframes(true);

            // These calls replace the baseline values set above for the same setters.
            importOptionsKit.SetAttributes(true);
            importOptionsKit.SetBRepMode(HPS.Exchange.BRepMode.FacesAndCurves);
            importOptionsKit.SetConstructionAndReferences(importConstructionAndReferences);
            importOptionsKit.SetExternalProductOccurrence(true);
            importOptionsKit.SetHiddenObjects(false);

            // When sewing is disabled this stays 0 and the kit's sewing tolerance stays unset from
            // the baseline.
            double sewingToleranceMM = 0;
            if (enableSewing)
            {
                var sewingToleranceUnits2 = UnitOfLength.UnitType.Millimeter;
                // The tolerance reaches the kit in millimeters, converted from the caller's units:
                // 0.01 inch becomes 0.254 mm.
                sewingToleranceMM = sewingTolerance.Convert(sewingToleranceUnits.LengthUnits, sewingToleranceUnits2);

                logger.Info($"will sew imported model, sewingTolerance={sewingTolerance} {sewingToleranceUnits.LengthUnits}, sewingToleranceMM={sewingToleranceMM}");
                importOptionsKit.SetSewingTolerance(sewingToleranceMM);

                // using open shell orientation setting required to resolve flipped normals in the sewing result
                importOptionsKit.SetComputePreferredOpenShellOrientation(true);
            }
            else
            {
                logger.Info($"sewing disabled, will not attempt to sew imported model");
            }

            //calls into exchange print warning: "A Configuration has been defined. All how options not applicable are ignored", set it false to supress warning
            importOptionsKit.SetTessellationCleanup(false);

            return importOptionsKit;
        }

        /// <summary>
        /// Follows only the first entry at each level, recursing into its subconfigurations, and
        /// returns the names root first. A first configuration A whose first subconfiguration is B,
        /// with nothing below B, gives {A, B}. A null or empty array returns null, which ends the
        /// recursion.
        /// </summary>
        private string[] GetFirstConfiguration(HPS.Exchange.Configuration[] configurations)
        {
            if (configurations is null || configurations.Length == 0)
            {
                return null;
            }
            var configList = new List<string>();
            configList.Add(configurations[0].GetName());
            var subConfigs = GetFirstConfiguration(configurations[0].GetSubconfigurations());
            if (!(subConfigs is null))
            {
                configList.AddRange(subConfigs);
            }

            return configList.ToArray();
        }

        /// <summary>
        /// Matches the Exchange unit name case-insensitively; any name not listed, null included,
        /// gives Unknown.
        /// </summary>
        private static CADModelUnits UnitsFromString(string unitStr)
        {
            CADModelUnits units = CADModelUnits.Unknown;
            if (string.Compare(unitStr, "Millimeter", true) == 0) { units = CADModelUnits.Millimeter; }
            else if (string.Compare(unitStr, "Centimeter", true) == 0) { units = CADModelUnits.Centimeter; }
            else if (string.Compare(unitStr, "Meter", true) == 0) { units = CADModelUnits.Meter; }
            else if (string.Compare(unitStr, "Kilometer", true) == 0) { units = CADModelUnits.Kilometer; }
            else if (string.Compare(unitStr, "Point", true) == 0) { units = CADModelUnits.Point; }
            else if (string.Compare(unitStr, "Pica", true) == 0) { units = CADModelUnits.Pica; }
            else if (string.Compare(unitStr, "Inch", true) == 0) { units = CADModelUnits.Inch; }
            else if (string.Compare(unitStr, "Foot", true) == 0) { units = CADModelUnits.Foot; }
            else if (string.Compare(unitStr, "Yard", true) == 0) { units = CADModelUnits.Yard; }
            else if (string.Compare(unitStr, "Unit", true) == 0) { units = CADModelUnits.Unknown; }
            return units;
        }
    }

    /// <summary>
    /// A listener that discards progress, for callers that need no feedback from ImportCADFile.
    /// </summary>
    class NULLCADImportListener : ICADImportListener
    {
        public string FileName { get; set; }
        public bool KeepRunning { get; set; }
        public ManualResetEvent CompletedEvent { get; set; }
        public int Completed { get; set; }

        public NULLCADImportListener()
        {
            // Created already signaled, so waiting on it does not block before any import uses it;
            // ImportCADFile resets it and sets it again during an import.
            CompletedEvent = new ManualResetEvent(true);
        }

        public void PercentComplete(uint per)
        {
        }
    }
}
