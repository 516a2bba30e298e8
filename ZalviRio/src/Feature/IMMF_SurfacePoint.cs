/*
 * Declares the measured surface-point contract, with nominal and result typed as IMFSurfacePoint.
 * ExtractCloud_AA takes input parameters, an output-information object and a sphere center, and
 * returns void, unlike the int-returning ExtractCloud.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_SurfacePoint : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        void ExtractCloud_AA(IMInputParameter iInputParameters, IMOutputInformation ioOuputInformations,
            MGPointT<double> iSphereCenter);
        int SetNominal(IMFSurfacePoint iNominalFeature);
        IMFSurfacePoint getNominal();
        IMFSurfacePoint getResult();
    }
}
