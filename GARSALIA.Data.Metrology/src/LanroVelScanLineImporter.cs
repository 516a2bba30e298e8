/*
 * Reads a binary scan file into one point cloud per pass and grows a bounding box over every point
 * read. The file is read strictly in sequence: a 0x200-byte file header gives the pass count, each
 * pass starts with a 0x40-byte header giving its line count, and each line has a 0x40-byte header
 * with a point count and a direction, followed by that many points. Each fixed header is copied
 * into a pinned byte buffer and marshalled into a packed struct. Failures are logged and reported
 * through the boolean result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    public class LanroVelScanLineImporter
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LanroVelScanLineImporter");


        /// <summary>
        /// Sixteen ints, 2 + 14, make 64 bytes, which matches the 0x40 bytes read for each pass.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct pass_header
        {
            public int nb_scan_lines;
            public int scanner_id;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public int[] reserved;
        };

        /// <summary>
        /// With the default ANSI char marshalling this is 4 + 4 + 128 + 4 + 4 + 92×4 = 512 bytes,
        /// which matches the 0x200-byte read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct psl_header
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] magic;
            public int version;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public char[] comments;
            public int nb_passes;
            public int digitizing_vector_flag;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 92)]
            public int[] reserved;
        };

        /// <summary>
        /// 4 + 3×4 + 12×4 = 64 bytes, which matches the 0x40-byte read for each line.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct scan_line_header
        {
            public int nb_points;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] ijk;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public int[] reserved;
        };

        /// <summary>
        /// Rebuilt by each ImportPSLFile call, with one entry per completed pass.
        /// </summary>
        public List<NScannedPointCloud> Scans = new List<NScannedPointCloud>();
        public BoundingBox ExtentsOfData = new BoundingBox();

        public bool ImportPSLFile(string path)
        {
            var importResult = true;
            Scans.Clear();
            // Both outputs are reset, so after an import they reflect only that file.
            ExtentsOfData.SetMinHighAndMaxLow();

            var sw = Stopwatch.StartNew();

            try
            {
                using (var reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    // The buffer is pinned so its address stays fixed while PtrToStructure copies
                    // from it, and the finally block frees the handle even if marshalling throws.
                    GCHandle gch = GCHandle.Alloc(reader.ReadBytes(0x200), GCHandleType.Pinned);
                    psl_header header;
                    try
                    {
                        header = (psl_header)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(psl_header));
                    }
                    finally
                    {
                        gch.Free();
                    }

                    logger.Debug($"PSL Total Passes {header.nb_passes}");

                    for (var passIndex = 0; passIndex < header.nb_passes; passIndex++)
                    {
                        var scanCloud = new NScannedPointCloud();

                        gch = GCHandle.Alloc(reader.ReadBytes(0x40), GCHandleType.Pinned);
                        pass_header passheader;
                        try
                        {
                            passheader = (pass_header)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(pass_header));
                        }
                        finally
                        {
                            gch.Free();
                        }

                        // The magic is checked once per pass and a mismatch is only logged, so the
                        // import carries on.
                        if (string.Compare(new string(header.magic), "PSLF", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            logger.Error("PSL File contains invalid magic");
                        }

                        logger.Debug($"PSL Pass{passIndex} Total ScanLines {passheader.nb_scan_lines}");

                        for (var lineIndex = 0; lineIndex < passheader.nb_scan_lines; lineIndex++)
                        {
                            var scanLine = new NScanLine();

                            gch = GCHandle.Alloc(reader.ReadBytes(0x40), GCHandleType.Pinned);
                            scan_line_header line_header;
                            try
                            {
                                line_header = (scan_line_header)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(scan_line_header));
                            }
                            finally
                            {
                                gch.Free();
                            }

                            // Each point is three little-endian floats, 12 bytes, widened to
                            // double, and each one also expands ExtentsOfData.
                            for (var pointCount = 0; pointCount < line_header.nb_points; pointCount++)
                            {
                                var p = new NPoint();
                                p.x = (double)reader.ReadSingle();
                                p.y = (double)reader.ReadSingle();
                                p.z = (double)reader.ReadSingle();
                                scanLine.points.Add(p);
                                ExtentsOfData.ExpandToIncludePoint(p);
                            }

                            // The line's frame is placed at the mean of its points and oriented
                            // along the header's ijk vector.
                            var avgpoint = scanLine.points.Avg();
                            var axis = new NUnitVector(line_header.ijk[0], line_header.ijk[1], line_header.ijk[2]);
                            var tx = new NTransform(avgpoint, axis);

                            scanLine.scannerFrame = tx;
                            scanCloud.AddScanLine(scanLine);
                        }
                        Scans.Add(scanCloud);
                    }
                }

                logger.Info($"PSL import time: {sw.Elapsed}");
            }
            catch (Exception ex)
            {
                logger.Error("PSL File Import Exception: ", ex);
                importResult = false;
            }

            return importResult;
        }
    }
}
