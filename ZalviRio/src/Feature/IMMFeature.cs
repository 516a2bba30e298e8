/*
 * Declares the base contract for measured features on top of IMGComp. Geometry queries and setters
 * take an MMF_ELEMENT that picks which held element they act on, so one object answers for several
 * elements. Besides geometry, it keeps a name, a feature type set together with a computation
 * method, a list of comments indexed by id, settings keyed by MSettingKey and strategies keyed by
 * string. IMMFeatureStatic saves and loads lists of measured features at a file path.
 */
using ZalviRio.General;
using ZalviRio.Cloud;
using ZalviRio.Point;
using ZalviRio.Math;
using ZalviRio.Feature.VWMM;
using System.Collections.Generic;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using System;

namespace ZalviRio.Feature
{
    public interface IMMFeature : IMGComp
    {
        void Reset(bool FullDelete = true);
        void Translate(MGVectorT<double> VectorToAdd);
        void Transform(IMMatrix3x4 MatToMult);
        /// <summary>
        /// Every parameter is optional: the method defaults to MComputationMethod.UNDEFINED and the
        /// others to null, so a call with no arguments compiles.
        /// </summary>
        int SpecificCompute(MComputationMethod iComputationMethod = MComputationMethod.UNDEFINED,
                    IMInputParameter iInputParameters = null, IMOutputInformation oOutputInfo = null, IMGComp iComp = null);

        UInt32 GetValidMask(MMF_ELEMENT WhichElem);
        void ClearNominalTable();
        void ClearMeasuredOnTable();
        int SetNominal(IMGFeature iNominalFeature);
        void SetMeasuredOn(IMGComp iComp);
        int ExtractCloud();
        int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null);
        int UpdateNominalFeature();
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        int WAI_ParameterPosition(int InOut, MMF_WAIFE_INOUT_PARAM WhichParam);
        bool IsInitialized(MMF_ELEMENT WhichElement);
        MGPointT<double> GetCenter(MMF_ELEMENT WhichElement);
        MGVectorT<double> GetNormalDir(MMF_ELEMENT WhichElement);
        MGVectorT<double> GetXDir(MMF_ELEMENT WhichElement);
        MGVectorT<double> GetYDir(MMF_ELEMENT WhichElement);
        void DeleteFeature(MMF_ELEMENT WhichElement);
        void SetCenter(MMF_ELEMENT WhichElement, MGPointT<double> iCenter);
        void SetNormalDir(MMF_ELEMENT WhichElement, MGVectorT<double> iNormalDir);
        void SetNormals(MMF_ELEMENT WhichElement, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir);
        void Discretize(MMF_ELEMENT WhichElement, float DiscValue, IMGMultiLine DiscretCurve);

        string GetName();
        void SetName(string iName);
        MComputationMethod GetComputationMethod();
        UInt32 GetFeatureType();
        void SetFeatureType(MComputationMethod iComputationMethod, UInt32 iFeatureType);
        void AddComments(string iComments);
        /// <summary>
        /// Comments are addressed by a UInt32 id, and GetNumberOfComments gives the count to check
        /// an id against.
        /// </summary>
        string GetComments(UInt32 iCommentId);
        UInt32 GetNumberOfComments();
        void UpdateComments(UInt32 iCommentId, string iComments);
        void RemoveAllComments();

        void AddSetting(MSettingKey iKey, string iValue);
        void AddSetting(MSettingKey iKey, double iValue);
        void AddSetting(MSettingKey iKey, MGVectorT<double> iValue);
        /// <summary>
        /// This overload stores a named entry with a type, a min, a max and an enabled flag, which
        /// GetToleranceSetting reads back.
        /// </summary>
        void AddSetting(MSettingKey iKey, string iName, UInt32 iType, double iMin, double iMax, bool iEnabledFlag);
        void RemoveSetting(MSettingKey iKey);
        string GetStringSetting(MSettingKey iKey);
        double GetDoubleSetting(MSettingKey iKey);
        MGVectorT<double> GetVectorSetting(MSettingKey iKey);
        /// <summary>
        /// Type, min, max and enabled flag come back through ref, so callers must pass variables
        /// that are already assigned.
        /// </summary>
        void GetToleranceSetting(MSettingKey iKey, string oName, ref UInt32 oType, ref double oMin, ref double oMax, ref bool oEnabledFlag);
        UInt32 GetNumberOfSettings();
        bool IsSettingExist(MSettingKey iKey);

        void AddStrategy(string iKey, string iValue);
        void AddStrategy(string iKey, double iValue);
        void RemoveStrategy(string iKey);
        string GetStringStrategy(string iKey);
        double GetDoubleStrategy(string iKey);
        UInt32 GetNumberOfStrategies();
        bool IsStrategyExist(string iKey);
    }
    public interface IMMFeatureStatic
    {
        /// <summary>
        /// Both methods take a caller-owned IList and a progress callback that defaults to null,
        /// and both report through an int.
        /// </summary>
        int SaveBFC(string iFilePath, IList<IMMFeature> iDataToSave, ProgressDelegate TheThermo = null);
        int LoadBFC(string iFilePath, IList<IMMFeature> oDataToSave, ProgressDelegate TheThermo = null);
    }
}
