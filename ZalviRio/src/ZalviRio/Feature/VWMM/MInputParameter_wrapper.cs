/*
 * Gives managed code access to a native input-parameter set. The parameter methods fetch the
 * pointer through getInputParameter and forward it, with their arguments, to a matching Module1
 * function, returning that function's result unchanged. Values are keyed by MInputParameterId and
 * come in double, int and bool forms, with a processing name and an optional cloud of additional
 * data alongside. Disposal goes through the InputParameterHandle, which destroys the native
 * object, frees its block and clears the pointer, so later calls pass null.
 */
namespace ZalviRio.Feature.VWMM
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.Contracts;
    using global::System.Reflection;
    using global::System.Runtime;
    using global::System.Runtime.ExceptionServices;
    using global::System.Runtime.InteropServices;
    using global::System.Security;
    using global::System.Threading;
    
    public partial class MInputParameter : IMInputParameter
    {
        /// <summary>
        /// Owns the native object: disposing it runs DestroyInputParameter, frees the block and
        /// sets the pointer to null, so IsDisposed then reports true.
        /// </summary>
        readonly InputParameterHandle m_InputParameter;
        
        public virtual unsafe void
        /* System.Void    */ LogParameters()
        {
            Module1.InputParameterLogParameters(this.getInputParameter());
        }
        
        public virtual unsafe void
        /* System.Void    */ DefineForDebug()
        {
            Module1.InputParameterDefineForDebug(this.getInputParameter());
        }
        
        public virtual unsafe void
        /* System.Void    */ UseDefaultOutputDir()
        {
            Module1.InputParameterUseDefaultOutputDir(this.getInputParameter());
        }
        
        public virtual unsafe void
        /* System.Void    */ SetDefaultValues(/* System.Boolean */[MarshalAsAttribute(UnmanagedType.U1)]
        /* System.Boolean */ bool
        /* System.Boolean */ iNeedToKeepAdditionalDataIfPresent)
        {
            // The flag is passed unchanged to InputParameterSetDefaultValues.
            Module1.InputParameterSetDefaultValues(this.getInputParameter(), iNeedToKeepAdditionalDataIfPresent);
        }
        
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual unsafe bool
        /* System.Boolean */ AreMandatoryParametersAvailable()
        {
            // The native answer is returned as is; this wrapper keeps no cache, so the result
            // reflects the values set up to the moment of the call.
            return Module1.InputParameterAreMandatoryParametersAvailable(this.getInputParameter());
        }
        
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual unsafe bool
        /* System.Boolean */ IsParameterMissing(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iInputParameterId)
        {
            // IsParameterMissing and IsParameterDefined call different native functions, InputParameterIsParameterMissing and
            // InputParameterIsParameterDefined.
            return Module1.InputParameterIsParameterMissing(this.getInputParameter(), iInputParameterId);
        }
        
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual unsafe bool
        /* System.Boolean */ IsParameterDefined(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iInputParameterId)
        {
            return Module1.InputParameterIsParameterDefined(this.getInputParameter(), iInputParameterId);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetProcessingName(/* ZalviRio.Feature.VWMM.MProcessingName */MProcessingName
        /* ZalviRio.Feature.VWMM.MProcessingName */ iProcessingName)
        {
            Module1.InputParameterSetProcessingName(this.getInputParameter(), iProcessingName);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetAdditionalData(ZalviRio.Cloud.IMGCloud
        /* ZalviRio.Cloud.IMGCloud */ iAdditionalData)
        {
            // Only the raw GCloud pointer from the argument's get() crosses to native code; this
            // wrapper does not keep the managed IMGCloud object.
            ZalviRio.Cloud.GCloud* additionalData = ((ZalviRio.Cloud.GCloud*)(iAdditionalData.get()));
            Module1.InputParameterSetAdditionalData(this.getInputParameter(), additionalData);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iKey, /* System.Double */double
        /* System.Double  */ iValue)
        {
            // The three SetValue overloads all call InputParameterSetValue, and the overload is chosen by the type of
            // iValue: double, int or bool.
            Module1.InputParameterSetValue(this.getInputParameter(), iKey, iValue);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iKey, /* System.Int32 */int
        /* System.Int32   */ iValue)
        {
            // The C# compiler picks the overload from the argument type: a literal 3 selects this
            // int overload, while 3.0 selects the double one and true selects the bool one.
            Module1.InputParameterSetValue(this.getInputParameter(), iKey, iValue);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iKey, /* System.Boolean */[MarshalAsAttribute(UnmanagedType.U1)]
        /* System.Boolean */ bool
        /* System.Boolean */ iValue)
        {
            // The bool is declared as U1, a one-byte value, the same as the other bool members of
            // this class.
            Module1.InputParameterSetValue(this.getInputParameter(), iKey, iValue);
        }
        
        public virtual unsafe void
        /* System.Void    */ UnSetValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iKey)
        {
            // This clears the value for a single key; it has no type-specific overloads, unlike
            // SetValue.
            Module1.InputParameterUnSetValue(this.getInputParameter(), iKey);
        }
        
        public virtual unsafe void
        /* System.Void    */ SetValueIfMissing(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iKey, /* System.Boolean */[MarshalAsAttribute(UnmanagedType.U1)]
        /* System.Boolean */ bool
        /* System.Boolean */ iValue)
        {
            // Unlike SetValue, this calls InputParameterSetValueIfMissing, and only a bool
            // overload of it exists in this class.
            Module1.InputParameterSetValueIfMissing(this.getInputParameter(), iKey, iValue);
        }
        
        public virtual unsafe void
        /* System.Void    */ UnSetAdditionalData()
        {
            // This is the counterpart of SetAdditionalData and takes no key.
            Module1.InputParameterUnSetAdditionalData(this.getInputParameter());
        }
        
        public virtual unsafe MProcessingName
        /* ZalviRio.Feature.VWMM.MProcessingName */ GetProcessingName()
        {
            return (Module1.InputParameterGetProcessingName(this.getInputParameter()));
        }
        
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual unsafe bool
        /* System.Boolean */ GetBooleanValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iParameterId)
        {
            // The three typed getters mirror the SetValue overloads; nothing here checks that the
            // getter matches the type stored for the key, so the caller must choose the right one.
            return Module1.InputParameterGetBooleanValue(this.getInputParameter(), iParameterId);
        }
        
        public virtual unsafe int
        /* System.Int32   */ GetIntValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iParameterId)
        {
            return Module1.InputParameterGetIntValue(this.getInputParameter(), iParameterId);
        }
        
        public virtual unsafe double
        /* System.Double  */ GetDoubleValue(/* ZalviRio.Feature.VWMM.MInputParameterId */MInputParameterId
        /* ZalviRio.Feature.VWMM.MInputParameterId */ iParameterId)
        {
            return Module1.InputParameterGetDoubleValue(this.getInputParameter(), iParameterId);
        }
        
        public virtual unsafe void* GetNativePointer()
        {
            // This returns the handle's pointer, which is null after Dispose or releasePtr because
            // both paths in the handle clear it.
            return m_InputParameter.GetNativePointer();
        }
        
        public virtual void releasePtr()
        {
            // This clears only the pointer held by the handle; the native object is neither
            // destroyed nor freed, so whoever held the pointer before must free it.
            m_InputParameter.releasePtr();
        }
        
        public virtual unsafe InputParameter* getInputParameter()
        {
            // Every native call above takes its pointer from here, so once the handle is cleared
            // they all receive null.
            return ((InputParameter*)(this.GetNativePointer()));
        }
        
        public virtual bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                // This is true when the handle's flag is set or its pointer is null, for example
                // after releasePtr.
                return m_InputParameter.IsDisposed();
            }
        }
        
        public static unsafe MInputParameter GcNew(InputParameter* pNative)
        {
            return new MInputParameter(pNative);
        }
        
        public unsafe void Reserved()
        {
        }

        [HandleProcessCorruptedStateExceptionsAttribute()]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path does any work; a call with false leaves the handle alone.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The work sits in a finally after an empty try, so on .NET Framework a thread
                    // abort cannot interrupt it partway.
                    m_InputParameter.Dispose();
                }
            }
        }
        
        public void Dispose()
        {
            // Take this object of teh finalization queue of the GC:
            this.Dispose(true);
            // This runs after the cleanup, so the GC skips finalization for an object that is
            // already disposed.
            GC.SuppressFinalize(this);
        }
    }
}
