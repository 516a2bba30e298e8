/*
 * Declares the measured cone contract over IMMFeature, with nominal and result typed as IMFCone
 * plus conicity getters. Because SetNominal here takes IMFCone, it overloads
 * IMMFeature.SetNominal(IMGFeature) rather than replacing it.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_Cone : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        double GetMinConicity();
        double GetMaxConicity();
        double GetConicity();
        int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo);
        int SetNominal(IMFCone iNominalFeature);
        IMFCone getNominal();
        IMFCone getResult();
    }
}
