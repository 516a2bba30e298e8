/* ==========================================================================
   Class  : IMGComp
   Interface of MGComp class.
   ==========================================================================
   Comments :
   This class contains a description of a zalvirio data structure : MGComp.
   MGComp description:
   
   MGComp corresponds to the root class for any geometrical entity (Element).
   It may be used as a generic type for storing geometrical entities.
   MGComp owns commun attributes such as	:
        - Transformation
	- Identifier
	- Whether the entity is undrawable or unselectable
   
   ========================================================================== */
using System;
using ZalviRio.Back;
using ZalviRio.Math;


namespace  ZalviRio.General
{
    /// <summary>
    /// The root interface for geometric entities. Like the other wrappers, instances are
    /// disposable.
    /// </summary>
    public interface IMGComp : IWrapper, IDisposable
    {
        /// <summary>
        /// Offsets the entity by the given vector.
        /// </summary>
        void Translate(ZalviRio.Math.MGVectorT<double> VectorToAdd);

        
        /// <summary>
        /// Applies a 3x4 matrix, which covers rotation and translation.
        /// </summary>
        void Transform(ZalviRio.Math.IMMatrix3x4 MatToMult);


    }
}
