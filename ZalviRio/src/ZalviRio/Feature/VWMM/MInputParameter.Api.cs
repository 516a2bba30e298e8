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

namespace ZalviRio.Feature.VWMM
{
    public unsafe partial class MInputParameter
    {
        /// <summary>
        /// Gives MInputParameter its logging, output-directory, parameter-value and native-pointer
        /// members. The three SetValue overloads only pass the one name "IMInputParameter.SetValue"
        /// to Module1.KernelCall, so that name alone does not tell which overload ran. get hands
        /// back GetNativePointer(), and every other member throws NotSupportedException.
        /// </summary>
        public virtual void LogError(string iMessage)
        {
            throw new NotSupportedException("IMInputParameter.LogError is not wrapped in this build.");
        }

        public virtual void LogWarning(string iMessage)
        {
            throw new NotSupportedException("IMInputParameter.LogWarning is not wrapped in this build.");
        }

        public virtual void LogInfo(string iMessage)
        {
            throw new NotSupportedException("IMInputParameter.LogInfo is not wrapped in this build.");
        }

        public virtual void LogDebug(string iMessage)
        {
            throw new NotSupportedException("IMInputParameter.LogDebug is not wrapped in this build.");
        }

        public virtual void UpdateAndCreateOutputDirectory(string iFeatureName)
        {
            // Throws before iFeatureName is used; GetLogFilePath below throws as well.
            throw new NotSupportedException("IMInputParameter.UpdateAndCreateOutputDirectory is not wrapped in this build.");
        }

        public virtual string GetLogFilePath()
        {
            throw new NotSupportedException("IMInputParameter.GetLogFilePath is not wrapped in this build.");
        }

        public virtual void SetValue(MInputParameterId iKey, out string iValue)
        {
            // An out parameter must be assigned before the method returns; it gets null, the
            // default for string, so the caller receives null whatever iKey is.
            iValue = default;
            Module1.KernelCall("IMInputParameter.SetValue");
        }

        public virtual void SetValue(MInputParameterId iKey, string iValue)
        {
            // Neither iKey nor iValue is forwarded; only the name reaches Module1.KernelCall.
            Module1.KernelCall("IMInputParameter.SetValue");
        }

        public virtual void SetValue(MInputParameterId iKey, MGVectorT <double> iValue)
        {
            // Same single name as the string overloads; the vector is not passed on.
            Module1.KernelCall("IMInputParameter.SetValue");
        }

        public virtual string GetStringValue(MInputParameterId iParameterId)
        {
            // Reading back throws, so a value given to SetValue can't be checked through
            // GetStringValue or GetVectorValue.
            throw new NotSupportedException("IMInputParameter.GetStringValue is not wrapped in this build.");
        }

        public virtual MGVectorT<double> GetVectorValue(MInputParameterId iParameterId)
        {
            throw new NotSupportedException("IMInputParameter.GetVectorValue is not wrapped in this build.");
        }

        public virtual unsafe void* get()
        {
            // Returns exactly what GetNativePointer() returns, with no copy and no ownership
            // change.
            return GetNativePointer();
        }
    }
}
