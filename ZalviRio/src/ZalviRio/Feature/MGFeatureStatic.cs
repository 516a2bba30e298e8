namespace ZalviRio.Feature
{
    using global::System;
    using global::System.Runtime.InteropServices;
    
    /// <summary>Class MGFeature.</summary>
    public class MGFeatureStatic : IMGFeatureStatic
    {
        
        /// <summary>Diagnosis function.</summary>
        /// <returns>True if the FeatureExtractorDll was successfully loaded.</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual bool FeatureExtractorDll_Loaded()
        {
            // This is a diagnostic; it returns whatever FeatureExtractorDllLoaded reports about the loaded library.
            return Module1.FeatureExtractorDllLoaded();
        }
    }
}
