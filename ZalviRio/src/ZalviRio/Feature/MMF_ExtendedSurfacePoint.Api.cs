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
    public unsafe partial class MMF_ExtendedSurfacePoint
    {
        /// <summary>
        /// Gives MMF_ExtendedSurfacePoint its reset, input-data, alignment, update, nominal and
        /// placement members. Each body either passes its interface-qualified name to
        /// Module1.KernelCall or throws NotSupportedException, and no body reads its arguments.
        /// Only Reset, SetNominal and Transform take the KernelCall path; SetNominal then answers
        /// Module1.KernelRefused. No state is shared and no call order is needed. A caller reaching
        /// any other member gets NotSupportedException, whatever the arguments.
        /// </summary>
        public virtual void Reset(bool FullDelete = true)
        {
            // FullDelete is not passed on, so a full reset and a partial reset make the same call
            // with the same name.
            Module1.KernelCall("IMMF_ExtendedSurfacePoint.Reset");
        }

        /// <summary>
        /// Setting, clearing and reading an input slot all throw before iInputDataId is looked at,
        /// so these members never hold an input surface point.
        /// </summary>
        public virtual void SetInputData(MSurfacePointTypeId iInputDataId, IMMF_SurfacePoint iInputData)
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.SetInputData is not wrapped in this build.");
        }

        public virtual void UnSetInputData(MSurfacePointTypeId iInputDataId)
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.UnSetInputData is not wrapped in this build.");
        }

        public virtual IMMF_SurfacePoint GetInputData(MSurfacePointTypeId iInputDataId)
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.GetInputData is not wrapped in this build.");
        }

        public virtual void UndoAlignOnOutputData(MGVectorT<double> UndoAlignement)
        {
            // Throws for every UndoAlignement vector, the zero vector included.
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.UndoAlignOnOutputData is not wrapped in this build.");
        }

        public virtual int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null)
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.UpdateMeasuredFeature is not wrapped in this build.");
        }

        public virtual int UpdateNominalFeature()
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.UpdateNominalFeature is not wrapped in this build.");
        }

        public virtual int ExtractCloud()
        {
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.ExtractCloud is not wrapped in this build.");
        }

        public virtual int SetNominal(IMGFeature iNominalFeature)
        {
            // iNominalFeature is never read, so null is accepted here just like a live feature.
            Module1.KernelCall("IMMF_ExtendedSurfacePoint.SetNominal");
            // The result is always Module1.KernelRefused, whichever feature was given.
            return Module1.KernelRefused;
        }

        public virtual void Translate(MGVectorT<double> VectorToAdd)
        {
            // Translate throws while Transform below calls Module1.KernelCall, so only a move by
            // matrix gets past this class.
            throw new NotSupportedException("IMMF_ExtendedSurfacePoint.Translate is not wrapped in this build.");
        }

        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            // MatToMult is not forwarded; a null matrix makes the same call as a real one.
            Module1.KernelCall("IMMF_ExtendedSurfacePoint.Transform");
        }
    }
}
