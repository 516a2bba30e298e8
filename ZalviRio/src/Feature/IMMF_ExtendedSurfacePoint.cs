/*
 * Declares an IMMFeature that holds IMMF_SurfacePoint inputs keyed by MSurfacePointTypeId, which
 * can be set, unset and read per key. It also has its own update, alignment-undo and nominal
 * members.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_ExtendedSurfacePoint : IMMFeature
    {
        void Reset(bool FullDelete = true);
        void SetInputData(MSurfacePointTypeId iInputDataId, IMMF_SurfacePoint iInputData);
        void UnSetInputData(MSurfacePointTypeId iInputDataId);
        IMMF_SurfacePoint GetInputData(MSurfacePointTypeId iInputDataId);
        void UndoAlignOnOutputData(MGVectorT<double> UndoAlignement);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        int SetNominal(IMGFeature iNominalFeature);
        /// <summary>
        /// The new modifier hides IMMFeature's Translate and Transform, so a class may implement
        /// these apart from the inherited pair by explicit implementation.
        /// </summary>
        new void Translate(MGVectorT<double> VectorToAdd);
        new void Transform(IMMatrix3x4 MatToMult);
    }
}
