/*
 * Declares the measured circle contract over IMMFeature. It pairs a nominal IMFCircle, given
 * through SetNominal, with a result IMFCircle read by getResult, and adds getters for minimum
 * radius, maximum radius and circularity.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_Circle : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo);
        int SetNominal(IMFCircle iNominalFeature);
        IMFCircle getNominal();
        IMFCircle getResult();
        double GetMinRadius();
        double GetMaxRadius();
        double GetCircularity();
    }
}
