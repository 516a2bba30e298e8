/*
 * Error item that carries a vector deviation alongside the scalar value it inherits.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class ErrorItemVec : ErrorItem
    {
        public NFreeVector Delta;

        public ErrorItemVec()
        {
            // Delta is created here so ToString can read it without a null check, unless it is
            // later set to null.
            Delta = new NFreeVector();
        }

        public override string ToString()
        {
            return string.Format("{0}, Components: {1}", base.ToString(), Delta.GetNVector());
        }
    }
}
