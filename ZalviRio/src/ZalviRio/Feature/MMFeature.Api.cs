// Members of the interface this class implements that the wrapper source lacks (lost from the
// decompiled wrapper). Members the jobs use go to the kernel stand-in (which computes nothing and
// returns empty results); the others are not wrapped in this build.
using System;
using System.Collections.Generic;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;
using ZalviRio.Security;

namespace ZalviRio.Feature
{
    public unsafe partial class MMFeature
    {
        /// <summary>
        /// Supplies MMFeature's interface members for reset, placement, validity masks, nominal and
        /// measured updates, bounding box, element geometry, naming, comments, settings and
        /// strategies. Each body either passes its interface-qualified name to Module1.KernelCall
        /// and returns a fixed value, or throws NotSupportedException. No argument is read and no
        /// field is touched, so calls share no state and may come in any order. Reset, Transform,
        /// SetNominal, GetCenter, GetNormalDir and GetXDir take the KernelCall path; all the rest
        /// throw.
        /// </summary>
        public virtual void Reset(bool FullDelete = true)
        {
            // FullDelete is not forwarded, so a full reset and a partial reset make the same call.
            Module1.KernelCall("IMMFeature.Reset");
        }

        public virtual void Translate(MGVectorT<double> VectorToAdd)
        {
            // Throws for every vector, the zero vector included, while Transform below takes the
            // KernelCall path.
            throw new NotSupportedException("IMMFeature.Translate is not wrapped in this build.");
        }

        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            // MatToMult is not read, so a null matrix reaches the same call as a real one.
            Module1.KernelCall("IMMFeature.Transform");
        }

        public virtual UInt32 GetValidMask(MMF_ELEMENT WhichElem)
        {
            // Throws for every WhichElem, so validity can't be checked here before calling
            // GetCenter or the direction getters.
            throw new NotSupportedException("IMMFeature.GetValidMask is not wrapped in this build.");
        }

        public virtual int SetNominal(IMGFeature iNominalFeature)
        {
            // iNominalFeature is never read: null and a live feature give the same call and the
            // same result.
            Module1.KernelCall("IMMFeature.SetNominal");
            // The result is always Module1.KernelRefused, whatever argument was passed.
            return Module1.KernelRefused;
        }

        public virtual int ExtractCloud()
        {
            throw new NotSupportedException("IMMFeature.ExtractCloud is not wrapped in this build.");
        }

        public virtual int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null)
        {
            // Throws before OtherPoints or _iProgressBar is looked at, so passing null or a real
            // cloud makes no difference.
            throw new NotSupportedException("IMMFeature.UpdateMeasuredFeature is not wrapped in this build.");
        }

        public virtual int UpdateNominalFeature()
        {
            throw new NotSupportedException("IMMFeature.UpdateNominalFeature is not wrapped in this build.");
        }

        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            // The exception comes before any write, so TheLowerPoint and TheUpperPoint keep the
            // values the caller passed in.
            throw new NotSupportedException("IMMFeature.GetBoundingBox is not wrapped in this build.");
        }

        public virtual int WAI_ParameterPosition(int InOut, MMF_WAIFE_INOUT_PARAM WhichParam)
        {
            throw new NotSupportedException("IMMFeature.WAI_ParameterPosition is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetCenter(MMF_ELEMENT WhichElement)
        {
            Module1.KernelCall("IMMFeature.GetCenter");
            // Returns default(MGPointT<double>) for every WhichElement, so two elements can't be
            // told apart by their centre.
            return default;
        }

        public virtual MGVectorT<double> GetNormalDir(MMF_ELEMENT WhichElement)
        {
            Module1.KernelCall("IMMFeature.GetNormalDir");
            // Like GetCenter, the same default comes back for every element.
            return default;
        }

        public virtual MGVectorT<double> GetXDir(MMF_ELEMENT WhichElement)
        {
            Module1.KernelCall("IMMFeature.GetXDir");
            // Also a fixed default; GetYDir below throws instead, so code that reads a full X/Y
            // frame fails on the second axis.
            return default;
        }

        public virtual MGVectorT<double> GetYDir(MMF_ELEMENT WhichElement)
        {
            throw new NotSupportedException("IMMFeature.GetYDir is not wrapped in this build.");
        }

        public virtual void SetCenter(MMF_ELEMENT WhichElement, MGPointT<double> iCenter)
        {
            // The setters throw before storing anything, so a later GetCenter or direction getter
            // still returns its default.
            throw new NotSupportedException("IMMFeature.SetCenter is not wrapped in this build.");
        }

        public virtual void SetNormalDir(MMF_ELEMENT WhichElement, MGVectorT<double> iNormalDir)
        {
            throw new NotSupportedException("IMMFeature.SetNormalDir is not wrapped in this build.");
        }

        public virtual void SetNormals(MMF_ELEMENT WhichElement, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir)
        {
            throw new NotSupportedException("IMMFeature.SetNormals is not wrapped in this build.");
        }

        public virtual string GetName()
        {
            // The name and comment members all throw, so SetName followed by GetName never gives
            // back the name.
            throw new NotSupportedException("IMMFeature.GetName is not wrapped in this build.");
        }

        public virtual void SetName(string iName)
        {
            throw new NotSupportedException("IMMFeature.SetName is not wrapped in this build.");
        }

        public virtual void AddComments(string iComments)
        {
            throw new NotSupportedException("IMMFeature.AddComments is not wrapped in this build.");
        }

        public virtual string GetComments(UInt32 iCommentId)
        {
            throw new NotSupportedException("IMMFeature.GetComments is not wrapped in this build.");
        }

        public virtual void UpdateComments(UInt32 iCommentId, string iComments)
        {
            throw new NotSupportedException("IMMFeature.UpdateComments is not wrapped in this build.");
        }

        public virtual void AddSetting(MSettingKey iKey, string iValue)
        {
            // All four AddSetting overloads throw, so no MSettingKey is stored through this class.
            throw new NotSupportedException("IMMFeature.AddSetting is not wrapped in this build.");
        }

        public virtual void AddSetting(MSettingKey iKey, double iValue)
        {
            throw new NotSupportedException("IMMFeature.AddSetting is not wrapped in this build.");
        }

        public virtual void AddSetting(MSettingKey iKey, MGVectorT<double> iValue)
        {
            throw new NotSupportedException("IMMFeature.AddSetting is not wrapped in this build.");
        }

        public virtual void AddSetting(MSettingKey iKey, string iName, UInt32 iType, double iMin, double iMax, bool iEnabledFlag)
        {
            throw new NotSupportedException("IMMFeature.AddSetting is not wrapped in this build.");
        }

        public virtual void RemoveSetting(MSettingKey iKey)
        {
            throw new NotSupportedException("IMMFeature.RemoveSetting is not wrapped in this build.");
        }

        public virtual string GetStringSetting(MSettingKey iKey)
        {
            throw new NotSupportedException("IMMFeature.GetStringSetting is not wrapped in this build.");
        }

        public virtual double GetDoubleSetting(MSettingKey iKey)
        {
            throw new NotSupportedException("IMMFeature.GetDoubleSetting is not wrapped in this build.");
        }

        public virtual MGVectorT<double> GetVectorSetting(MSettingKey iKey)
        {
            throw new NotSupportedException("IMMFeature.GetVectorSetting is not wrapped in this build.");
        }

        public virtual void GetToleranceSetting(MSettingKey iKey, string oName, ref UInt32 oType, ref double oMin, ref double oMax, ref bool oEnabledFlag)
        {
            // oType, oMin, oMax and oEnabledFlag keep the caller's values, because the exception
            // comes before any assignment.
            throw new NotSupportedException("IMMFeature.GetToleranceSetting is not wrapped in this build.");
        }

        public virtual bool IsSettingExist(MSettingKey iKey)
        {
            // Throws rather than returning false, so it can't be used to guard a GetStringSetting,
            // GetDoubleSetting or GetVectorSetting call.
            throw new NotSupportedException("IMMFeature.IsSettingExist is not wrapped in this build.");
        }

        public virtual void AddStrategy(string iKey, string iValue)
        {
            // The strategy members are keyed by string rather than by MSettingKey and throw the
            // same way; no key is checked first, null included.
            throw new NotSupportedException("IMMFeature.AddStrategy is not wrapped in this build.");
        }

        public virtual void AddStrategy(string iKey, double iValue)
        {
            throw new NotSupportedException("IMMFeature.AddStrategy is not wrapped in this build.");
        }

        public virtual void RemoveStrategy(string iKey)
        {
            throw new NotSupportedException("IMMFeature.RemoveStrategy is not wrapped in this build.");
        }

        public virtual string GetStringStrategy(string iKey)
        {
            throw new NotSupportedException("IMMFeature.GetStringStrategy is not wrapped in this build.");
        }

        public virtual double GetDoubleStrategy(string iKey)
        {
            throw new NotSupportedException("IMMFeature.GetDoubleStrategy is not wrapped in this build.");
        }

        public virtual bool IsStrategyExist(string iKey)
        {
            throw new NotSupportedException("IMMFeature.IsStrategyExist is not wrapped in this build.");
        }
    }
}
