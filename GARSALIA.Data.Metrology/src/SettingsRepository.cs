using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.GDT;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// SettingsRepository holds all configuration settings related to GARSALIA data. E.g. Data to TBS converters, Settings required to perform thickness measurement,
    /// UI settings for Metrology options and so on.
    /// </summary>
    [Serializable]
    public class SettingsRepository
    {
        /// <summary>
        /// Holds at most one settings object per exact runtime type; SetSettings replaces in place
        /// rather than appending a second.
        /// </summary>
        private GarsaliaThreadSafeList<object> settingsList = new GarsaliaThreadSafeList<object>();
        private bool autoExtractNominalGeometryForMeasuredFeatures = true;
        private GDTEvaluationMethods _gdtEvaluationMethod;

        // When importing voxel cloud - scan data need to be voxelized after an option in the settings is set
        private bool voxelizeRawScanData = false;
        /// <summary>
        /// Left at zero until set, and is not checked against VoxelizeRawScanData.
        /// </summary>
        private double voxelizeRawScanDataVoxelSize;

        // ****************************************METHODS***********************************************

        /// <summary>
        /// Override the old settings of same type. 
        /// </summary>
        /// <param name="inputSettings"></param>
        public void SetSettings(object inputSettings)
        {
            // Matching uses the exact runtime type, so a subclass instance is stored beside its
            // base type rather than replacing it.
            for (int i = 0; i < settingsList.Count; i++)
            {
                if (settingsList[i].GetType() == inputSettings.GetType())
                {
                    // A copy is stored so later changes to the caller's object do not alter the
                    // stored settings.
                    settingsList[i] = inputSettings.MakeCopy();
                    return;
                }
            }
            // No entry of this type yet, so a new copy is appended.
            settingsList.Add(inputSettings.MakeCopy());
        }

        public object GetSettings<TSettings>()
        {
            return GetSettings(typeof(TSettings));
        }

        public object GetSettings(Type settingsType)
        {
            // Lookup is by exact type; a stored subclass is not returned for a request of its base
            // type.
            object mySettings = settingsList.FirstOrDefault(s => s.GetType() == settingsType);
            if (mySettings != null)
                return mySettings.MakeCopy();
            // When nothing is stored, a fresh default instance is returned, so the type needs a
            // public parameterless constructor; the default is not added to the list.
            return Activator.CreateInstance(settingsType);
        }

        // ****************************************PROPERTIES***********************************************

        public bool AutoExtractNominalGeometryForMeasuredFeatures
        {
            get { return autoExtractNominalGeometryForMeasuredFeatures; }
            set { autoExtractNominalGeometryForMeasuredFeatures = value; }
        }

        public GDTEvaluationMethods GDTEvaluationMethod
        {
            get { return _gdtEvaluationMethod; }
            set { _gdtEvaluationMethod = value; }
        }

        public bool VoxelizeRawScanData
        {
            get { return voxelizeRawScanData; }
            set { voxelizeRawScanData = value; }
        }

        public double VoxelizeRawScanDataVoxelSize
        {
            get { return voxelizeRawScanDataVoxelSize; }
            set { voxelizeRawScanDataVoxelSize = value; }
        }
    }
}
