/*
 * Vector error that also records whether it entered the fit and its nominal cubby.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class ErrorItemVecBestFit : ErrorItemVec
    {
        public bool UsedInFit;
        public Cubby NominalCubby;
    }
}
