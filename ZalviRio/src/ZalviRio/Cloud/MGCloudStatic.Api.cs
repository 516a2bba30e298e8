// Members of the interface this class implements that the wrapper source lacks (lost from the
// decompiled wrapper). Members the jobs use go to the kernel stand-in (which computes nothing and
// returns empty results); the others are not wrapped in this build.
using System;
using System.Collections.Generic;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;
using ZalviRio.Security;

namespace ZalviRio.Cloud
{
    public unsafe partial class MGCloudStatic
    {
        /// <summary>
        /// Throws NotSupportedException for any iMaxNum, so no cap is stored and no value comes
        /// back; a caller that tries to set a limit has to handle the exception.
        /// </summary>
        public virtual MULongIndex SetMaxNumber(MULongIndex iMaxNum)
        {
            throw new NotSupportedException("IMGCloudStatic.SetMaxNumber is not wrapped in this build.");
        }

        public virtual MULongIndex GetMaxAllowedNumber()
        {
            throw new NotSupportedException("IMGCloudStatic.GetMaxAllowedNumber is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it reads the file or touches oCloudTable, so a list passed in keeps its
        /// contents. The defaults (no progress delegate, iNbPtToKeep 0, iOptions 1) matter only to
        /// call sites that leave those arguments out.
        /// </summary>
        public virtual int LoadCloudPtx( string iSourceFileName, IList<IMGCloud> oCloudTable, ProgressDelegate iThermo = null, uint iNbPtToKeep = 0, uint iOptions = 1)
        {
            throw new NotSupportedException("IMGCloudStatic.LoadCloudPtx is not wrapped in this build.");
        }

        /// <summary>
        /// Unlike LoadCloudPtx, the progress delegate and point count come before the output list
        /// here, so a positional call can't be copied from one loader to the other. It throws
        /// NotSupportedException before it uses any argument.
        /// </summary>
        public virtual int LoadCloudAlrinor( string iSourceFileName, ProgressDelegate iThermo, uint iNbPtToKeep, IList<IMGCloud> oCloudTable, MULongIndex iKnownNumberOfPoint = default, uint iOptions = 1, double iInstrumentHeight = 0.0)
        {
            throw new NotSupportedException("IMGCloudStatic.LoadCloudAlrinor is not wrapped in this build.");
        }

        /// <summary>
        /// Takes the same leading arguments, in the same order, as LoadCloudAlrinor, with no
        /// optional tail. It throws without adding anything to oCloudTable.
        /// </summary>
        public virtual int LoadCloudFlsFws( string iSourceFileName, ProgressDelegate iThermo, uint iNbPtToKeep, IList<IMGCloud> oCloudTable)
        {
            throw new NotSupportedException("IMGCloudStatic.LoadCloudFlsFws is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it looks at iCloudsToCompact, so no cloud in the list is changed and no
        /// status code is returned.
        /// </summary>
        public virtual int Compact( IList<IMGCloud> iCloudsToCompact, ProgressDelegate ipThermo = null)
        {
            throw new NotSupportedException("IMGCloudStatic.Compact is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it reads either list, so no memory-gain figure is ever produced.
        /// </summary>
        public virtual MULongIndex MemoryGainIfCompacted( IList<IMGCloud> iCloudsToCompact, IList<IMGCloud> iCloudsNotToInclude, MULongIndex? opUsedMemory = null)
        {
            throw new NotSupportedException("IMGCloudStatic.MemoryGainIfCompacted is not wrapped in this build.");
        }
    }
}
