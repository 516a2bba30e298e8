using System.Collections.Generic;
using GARSALIA.Core;

#nullable enable

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// ScanBufferDataPull holds the result of a pull of scan lines from a ScanBuffer.
    /// </summary>
    public class ScanBufferDataPull
    {
        /// <summary>
        /// The last LinePulled after the data is retrieved.
        /// </summary>
        public int LastLinePulled;

        /// <summary>
        /// The last revision level pull is the revision level of the data set after the pull occurs. This is used
        /// in the next GetNewLines call to determine if a new data set has occured is the data pull. Revision levels
        /// are only updated when the data is cleared and replaced.
        /// </summary>
        public long LastRevisionLevelPulled;

        /// <summary>
        /// The scan lines retrieved by the pull.
        /// </summary>
        public List<NScanLine> ScanLines;

        /// <summary>
        /// Set if the revision levels do not match on the call to GetNewLines.
        /// </summary>
        public bool NewData;

        /// <summary>
        /// ToString for debugging purposes.
        /// </summary>
        /// <returns>Base ToString string return</returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// ScanBuffer is a thread safe scanline buffer bound to an instrument that simplifies buffer data pulls
    /// by handing out only the lines that are new since the last pull.
    /// </summary>
    public class ScanBuffer
    {
        private NScannedPointCloud bufferCloud = new NScannedPointCloud();
        private long revisionLevel = 1;
        private System.DateTime timeStamp = System.DateTime.Now;

        public ScanBuffer(Instrument inst)
        {
            ParentInstrument = inst;
        }

        public Instrument ParentInstrument { get; private set; }

        public bool HasData()
        {
            lock (this)
            {
                return bufferCloud.HasData();
            }
        }

        public ulong ComputeTotalPointCount()
        {
            lock (this)
            {
                return bufferCloud.ComputePointCount();
            }
        }

        public void AddMeasuredCloudData(Instrument inst, NScannedPointCloud scanCloud, System.DateTime timeStampMeas)
        {
            lock (this)
            {
                // Data from a different instrument replaces the buffer instead of being mixed in,
                // and Clear bumps the revision so pollers redraw.
                if (inst != ParentInstrument)
                {
                    // Clear takes the same lock again; C# monitors are reentrant, so this does not
                    // deadlock.
                    Clear();
                }

                bufferCloud.Append(scanCloud);
                ParentInstrument = inst;
                timeStamp = timeStampMeas;
            }
        }

        /// <summary>
        /// Pass back the LastRevisionLevelPulled and LastLinePulled from the previous pull. With a
        /// stale revision, every line is returned and NewData is set. Otherwise only lines from
        /// index lastLinePulled onward are returned.
        /// </summary>
        public ScanBufferDataPull GetNewLines(long lastRevisionLevelPulled, int lastLinePulled)
        {
            lock (this)
            {
                var pull = new ScanBufferDataPull
                {
                    ScanLines = new List<NScanLine>()
                };

                // Important that the revision level can only be updated with Clear() and GetCloudAndEmptyBuffer()

                // New Data if the revision level has changed. This complements the LinePulled to give fast
                // and specific data pulls. Use NewData to clear data displays.
                if (lastRevisionLevelPulled != revisionLevel)
                {
                    pull.NewData = true;

                    // Pull ALL lines
                    pull.ScanLines.AddRange(bufferCloud.Lines);
                }
                else if (lastLinePulled < bufferCloud.Lines.Count)
                {
                    // Pull only the new lines
                    for (int i = lastLinePulled; i < bufferCloud.Lines.Count; i++)
                    {
                        pull.ScanLines.Add(bufferCloud.Lines[i]);
                    }
                }

                pull.LastLinePulled = bufferCloud.Lines.Count;
                pull.LastRevisionLevelPulled = revisionLevel;
                return pull;
            }
        }

        /// <summary>
        /// The old cloud is handed over whole and the caller now owns it. The revision bump makes
        /// every poller's next pull report NewData on the new, empty buffer.
        /// </summary>
        public (NScannedPointCloud cloud, System.DateTime dateTime) GetCloudAndEmptyBuffer()
        {
            lock (this)
            {
                var cloud = bufferCloud;
                bufferCloud = new NScannedPointCloud();
                // Without this increment, a poller's saved line index would point past the start
                // of the new buffer and it would miss lines.
                revisionLevel++;
                return (cloud, timeStamp);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                bufferCloud.Clear();
                revisionLevel++;
            }
        }
    }
}
