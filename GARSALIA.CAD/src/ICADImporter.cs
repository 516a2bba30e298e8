/*
 * Declares the units a CAD model can carry, the result of asking for units, an importer interface
 * and a listener for import progress.
 */
using System;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Core.Interfaces;

namespace GARSALIA.CAD
{
    /// <summary>
    /// Each member has an explicit number. Unknown is 0, which is also the value of an unset field
    /// of this type.
    /// </summary>
    public enum CADModelUnits
    {
        Unknown = 0,
        Millimeter = 1,
        Centimeter = 2,
        Meter = 3,
        Kilometer = 4,
        Point = 5,
        Pica = 6,
        Inch = 7,
        Foot = 8,
        Yard = 9,
        Mile = 10,
    }

    public class UnitlessPromptResult
    {
        public CADModelUnits Units { get; set; }
        public bool Canceled { get; set; }
    }

    public interface ICADImporter : ICanImportFiles
    {
        void Shutdown();
        /// <summary>
        /// The callback returns a UnitlessPromptResult, which holds the chosen units or a cancel
        /// flag.
        /// </summary>
        CADModel ImportCADFile(string fileName, bool enableSewing, double sewingTolerance, UnitsProfile sewingToleranceUnits, bool importConstructionAndReferences, ICADImportListener listener, Func<UnitlessPromptResult> preferredCadModelUnitsInUnitTypeUnknown, out bool wasUnknownType);
    }

    public interface ICADImportListener
    {
        string FileName { get; set; }
        bool KeepRunning { get; set; }
        ManualResetEvent CompletedEvent { get; set; }
        int Completed { get; set; }

        void PercentComplete(uint per);
    }
}
