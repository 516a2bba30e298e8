/*
 * Concrete CADModel that relies entirely on the base class defaults.
 */
using System;

namespace GARSALIA.CAD
{
    [Serializable]
    internal class CADModelTestDouble: CADModel
    {
        public CADModelTestDouble()
        {

        }
    }
}
