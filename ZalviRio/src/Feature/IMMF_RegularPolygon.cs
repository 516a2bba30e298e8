/*
 * Declares the measured regular-polygon contract. SetNominal accepts any IMGFeature, while
 * getNominal and getResult return IMFRegularPolygon; no LaunchVWProcessing member is declared
 * here.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_RegularPolygon : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        int SetNominal(IMGFeature iNominalFeature);
        IMFRegularPolygon getNominal();
        IMFRegularPolygon getResult();
    }
}
