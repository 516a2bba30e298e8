using System;
using System.IO;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    class AlrinorScanningSDK
    {
        /// <summary>
        /// Converts an SDB scan database into a binary PTS file in metres, using a single station
        /// with an identity transform. Output goes to localSDBFileDir when localOutputDir is null
        /// or empty. Returns true only when the SDK result equals the default RcT value.
        /// </summary>
        public bool ConvertAlrinorSDBtoPTS(String localSDBFileDir, String localSDBFileName, String localOutputDir)
        {
            var sdbProcessor = new ScanDataLowLevelSdk.ScanDataLowLevelSdkC();


            // Clears all station information elements from interface
            sdbProcessor.ClearStationInfos();
            
            // Scan Info Needed
            var scanInfo = new ScanDataLowLevelSdk.ScanC(); // Defines properties
            scanInfo.SetScanName("Example Metrology Co");
            var extensionWithoutPeriod = Path.GetFileNameWithoutExtension(localSDBFileName);
            scanInfo.SetScanDataFileName(extensionWithoutPeriod);

            // Determines output format
            uint filetype_PTSBINARY = 2; // PTSBINARY format = 2
            scanInfo.SetOutputFormat(filetype_PTSBINARY);
            
            // Set the Scan Label
            sdbProcessor.SetScan( 0, scanInfo );

            // Station Transforms
            var sctr = new ScanDataLowLevelSdk.ScanTrafoC(0, 0, 0, 0, 0, 0, 1, 1, 1);
            var ssinfo = new ScanDataLowLevelSdk.StationInfoC("GARSALIA", 13, 0, 0, 0, 0, 0, sctr);

            ssinfo.SetName("GARSALIA");
            ssinfo.AddScanUniqueId( 0 );
            sdbProcessor.AddStationInfo(ssinfo);
            
            //Needed SDB Setting
            sdbProcessor.SetSdbPath(localSDBFileDir);

            sdbProcessor.SetOutputUnits( ScanDataLowLevelSdk.UnitLinearT.UNITLINEAR_M );      // Required for PTS conversion of correct scale factors
            
            var outputDir = localSDBFileDir;
            if(!String.IsNullOrEmpty( localOutputDir ))
            {
                outputDir = localOutputDir;  // SDB directory if not specified
            }

            var convResult = sdbProcessor.GeneratePts( outputDir );               // Generates .PTS file

            return convResult == default( ScanDataLowLevelSdk.RcT );
        }
    }
}
