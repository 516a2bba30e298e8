/*
 * Declares the measured cylinder contract over IMMFeature, with nominal and result typed as
 * IMFCylinder and getters for radius bounds and cylindricity. On UpdateMeasuredFeature, the
 * OtherPoints cloud and the progress callback both default to null.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_Cylinder : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        double GetMinRadius();
        double GetMaxRadius();
        double GetCylindricity();
        int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo);
        int SetNominal(IMFCylinder iNominalFeature);
        IMFCylinder getNominal();
        IMFCylinder getResult();
    }
}
