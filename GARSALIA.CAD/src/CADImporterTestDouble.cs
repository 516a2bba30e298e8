using System;
using System.Threading.Tasks;
using GARSALIA.Core;

namespace GARSALIA.CAD
{
    internal class CADImporterTestDouble: ICADImporter
    {
        #region Constructors

        public CADImporterTestDouble()
        {
            
        }

        #endregion

        #region ICanImportFile

        /// <summary>
        /// Check the file is supported by the importer
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool FileIsSupported(string filePath)
        {
            // Only null, empty or whitespace paths are rejected. The extension and the file's
            // existence are never checked.
            return !string.IsNullOrWhiteSpace(filePath);
        }

        /// <summary>
        /// Completes immediately without importing anything.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task ImportFile(string fileName)
        {
            // An already completed task, so awaiting callers continue at once.
            return Task.FromResult(0);
        }

        #endregion

        #region ICADImporter

        /// <summary>
        /// does nothing in the test double
        /// </summary>
        public void Shutdown()
        {
            
        }

        public CADModel ImportCADFile(string fileName, bool enableSewing, double sewingTolerance,
            UnitsProfile sewingToleranceUnits, bool importConstructionAndReferences, ICADImportListener listener,
            Func<UnitlessPromptResult> preferredCadModelUnitsInUnitTypeUnknown, out bool wasUnknownType)
        {
            // The unit prompt callback is never invoked, so the file is always reported as a known
            // type.
            wasUnknownType = false;
            // A fresh model on each call, with unknown units and prep state None.
            return new CADModelTestDouble();
        }


        #endregion
    }
}
