using System.Threading;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.CADAlignment;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Meshing;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// A centralized holder for specialty objects that may require singleton behavior and may need to be
    /// swapped-out for testing or customized operation.
    /// Note that these are global objects that are thread-safe for in-place access, but not for swapping out
    /// instances during thread execution.
    /// </summary>
    public static class ProviderStubHub
    {
        #region Global Data
        /// <summary>
        /// Each field is written only through its property setter, so every assignment, including
        /// the static constructor's, goes through Interlocked.Exchange.
        /// </summary>
        private static ITranslate translator;
        private static ICADAnalysis cadAnalysis;

        private static IGDTAnalysis gdtAnalysis;
        private static IMeshingOperations meshingOperations;

        private static ICADImporter cadImporter;
        private static ICADAlignment cadAlignment;

        private static IEntitlement entitlement;

        /// <summary>
        /// For stubbing translation.
        /// </summary>
        public static ITranslate Translator
        {
            get => translator;
            // Interlocked.Exchange makes the reference write atomic, but a reader on another
            // thread may still see the old instance; swap only when no other thread is using the
            // hub.
            set => Interlocked.Exchange(ref translator, value);
        }

        /// <summary>
        /// For stubbing CAD analysis
        /// </summary>
        public static ICADAnalysis CADAnalysis
        {
            get => cadAnalysis;
            set => Interlocked.Exchange(ref cadAnalysis, value);
        }

        /// <summary>
        /// For stubbing CAD analysis, for G&amp;DT
        /// </summary>
        public static IGDTAnalysis GDTAnalysis
        {
            get => gdtAnalysis;
            set => Interlocked.Exchange(ref gdtAnalysis, value);
        }

        /// <summary>
        /// For stubbing Meshing Operations
        /// </summary>
        public static IMeshingOperations MeshingOperations
        {
            get => meshingOperations;
            set => Interlocked.Exchange(ref meshingOperations, value);
        }

        /// <summary>
        /// For stubbing FE provider. The one slot is FeatureExtractionProviderInstance's, which the
        /// extraction classes read.
        /// </summary>
        public static IFeatureExtractionProvider FeatureExtractionProvider
        {
            get => FeatureExtractionProviderInstance.featureExtractionProvider;
            set => Interlocked.Exchange(ref FeatureExtractionProviderInstance.featureExtractionProvider, value);
        }

        /// <summary>
        /// For stubbing CAD importer
        /// </summary>
        public static ICADImporter CADImporter
        {
            get => cadImporter;
            set => Interlocked.Exchange(ref cadImporter, value);
        }

        /// <summary>
        /// For stubbing CAD alignment
        /// </summary>
        public static ICADAlignment CADAlignment
        {
            get => cadAlignment;
            set => Interlocked.Exchange(ref cadAlignment, value);
        }

        /// <summary>
        /// For stubbing entitlement
        /// </summary>
        public static IEntitlement Entitlement
        {
            get => entitlement;
            set => Interlocked.Exchange(ref entitlement, value);
        }
        #endregion

        /// <summary>
        /// Fills every slot before first use, so each getter returns a test double or default
        /// object until a caller assigns a replacement.
        /// </summary>
        static ProviderStubHub()
        {
            // Translation and entitlement are created directly, while the other providers come
            // from a factory's GetInstance, so those may be shared instances.
            Translator = new TranslateTestDouble();
            CADAnalysis = CADAnalysisFactoryTestDouble.GetInstance();
            GDTAnalysis = GDTAnalysisFactoryTestDouble.GetInstance();
            MeshingOperations = MeshingOperationsFactoryTestDouble.GetInstance();
            FeatureExtractionProvider = FeatureExtractionProviderFactoryTestDouble.GetInstance();
            CADImporter = CADImporterFactoryTestDouble.GetInstance();
            CADAlignment = CADAlignmentFactoryTestDouble.GetInstance();
            // Setting a property to null is not blocked, and callers would then get null back from
            // the getter.
            Entitlement = new DefaultEntitlement();
        }
    }

}
