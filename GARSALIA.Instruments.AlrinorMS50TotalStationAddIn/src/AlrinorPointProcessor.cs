/*
 * Reads a text point file into a point cloud with a single scan line and rotates every point
 * before storing it. The first line that is not skipped gives the expected point count. Each later
 * line with at least three space-separated fields becomes one point. The result is returned only
 * when the number of points read equals that count.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

using GARSALIA.Core;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    class AlrinorPointProcessor
    {
        public bool LoadScanPts( String ptsFileName, out NScannedPointCloud cloudPoints )
        {
            var retVal = false;
            cloudPoints = null;

            using (var sr = new StreamReader( ptsFileName ))
            {
                var pointCloud = new NScannedPointCloud();
                var scanLine = new NScanLine();
                pointCloud.AddScanLine( scanLine );

                // Setup Y-Z Transformation
                var tform = new NTransform();
                // Every parsed point is multiplied by this rotation, so the cloud holds rotated
                // coordinates, not the file's values.
                tform.SetRotation( new NAngleVector( 0.0, 0.0, -90.0 ) );

                string ssline;
                var isInitialized = true;
                var totalPoints = 0;
                // Empty lines, and lines starting with any of these characters, are skipped.
                var skipLineChars = "/*'&";
                var nextPoint = new NPoint();

                while ((ssline = sr.ReadLine()) != null)
                {
                    if (!String.IsNullOrEmpty( ssline ) && !skipLineChars.Contains( ssline.First() ))
                    {
                        if (isInitialized)
                        {
                            // If the header does not parse, totalPoints becomes 0, and the load
                            // can then succeed only when no point lines are read.
                            Int32.TryParse( ssline.Trim(), out totalPoints );
                            isInitialized = false;
                        }
                        else
                        {
                            // Splitting on single spaces turns repeated spaces into empty fields;
                            // these count toward the three and parse as 0. Fields after the third,
                            // such as intensity, are ignored.
                            var xyzAndIntensity = ssline.Split( " ".ToCharArray() );

                            if (xyzAndIntensity.Length >= 3)
                            {
                                var nextVals = xyzAndIntensity;

                                // nextPoint is reused for every line; a field that fails to parse
                                // sets that coordinate to 0.
                                Double.TryParse( nextVals[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nextPoint.x );
                                Double.TryParse( nextVals[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nextPoint.y );
                                Double.TryParse( nextVals[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nextPoint.z );

                                var transformedPoint = new NPoint();
                                tform.Multiply( nextPoint, transformedPoint );

                                scanLine.points.Add( transformedPoint );
                            }
                        }
                    }
                    // Else Skip Line
                }

                // For example, a header of 1000 with 998 point lines gives false, and cloudPoints
                // stays null.
                retVal = totalPoints == scanLine.points.Count;

                if (retVal)
                {
                    cloudPoints = pointCloud;
                }
            }

            return retVal;
        }
    }
}
