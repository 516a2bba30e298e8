/*
 * Declares the measured round-slot contract over IMMFeature. SetNominal, getNominal and getResult
 * are typed as IMFRoundSlot, and LaunchVWProcessing takes input parameters and an
 * output-information object.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_RoundSlot : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo);
        int SetNominal(IMFRoundSlot iNominalFeature);
        IMFRoundSlot getNominal();
        IMFRoundSlot getResult();
    }
}
