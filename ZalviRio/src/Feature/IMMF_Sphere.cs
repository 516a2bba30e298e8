/*
 * Declares the measured sphere contract, with nominal and result typed as IMFSphere and getters
 * for minimum radius, maximum radius and sphericity. Its SetNominal overloads IMMFeature's
 * IMGFeature version, and it declares LaunchVWProcessing.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_Sphere : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        double GetMinRadius();
        double GetMaxRadius();
        double GetSphericity();
        int SetNominal(IMFSphere iNominalFeature);
        IMFSphere getNominal();
        IMFSphere getResult();
        int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo);
    }
}
