/*
 * Declares the measured square-slot contract. SetNominal takes any IMGFeature while the getters
 * return IMFSquareSlot, and ExtractCloud_EG returns nothing and works with an IMOutputInformation
 * object instead of an int.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Feature.VWMM;

namespace ZalviRio.Feature
{
    public interface IMMF_SquareSlot : IMMFeature
    {
        void Reset(bool FullDelete = true);
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int ExtractCloud();
        void ExtractCloud_EG(IMInputParameter iInputParameters, IMOutputInformation ioOuputInformations);
        int SetNominal(IMGFeature iNominalFeature);
        IMFSquareSlot getNominal();
        IMFSquareSlot getResult();
    }
}
