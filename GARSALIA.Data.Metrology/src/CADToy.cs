/*
 * Wraps a CAD model as a physical toy that can serve as a projection target. Its validity is
 * derived from the model's analysis-prep state, both at construction and after deserialization.
 * Single-point projection goes through ProjectPointUsingMultiple, and batch projection uses a
 * ProjectionBundle built around this one toy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CADToy :
        PhysicalToy,
        IProjectionTarget,
        IPostDeserialize
    {
        private CADModel model;
        private NTransform transform = new NTransform();

        /// <summary>
        /// The model must be non-null, because its prep state is read straight away; Valid is true
        /// only for AnalysisPrepState.Success.
        /// </summary>
        public CADToy(CADModel model)
        {
            this.Model = model;
            Valid = model.PrepForAnalysisState == CADModel.AnalysisPrepState.Success;
        }

        /// <summary>
        /// For cloning
        /// </summary>
        public override void Set(Toy source)
        {
            // Copies only base state; Model and Transform are not taken from the source here.
            base.Set(source);
        }

        public CADModel Model
        {
            get => model;
            set => model = value;
        }

        public override NTransform Transform
        {
            get => transform;
            set => transform = value;
        }

        public override void Dispose()
        {
            // Disposes the model before the base, so a shared model is disposed for every toy that
            // holds it.
            model.Dispose();
            base.Dispose();
        }

        //-------

        public override string DescriptiveName => Strings.CAD_Model;

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return this.ProjectPointUsingMultiple(measuredPt);
        }

        public override IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts,
            CancellationTokenSource cancelToken = null)
        {
            // A bundle holding just this toy, so batch projection reuses the multi-target path.
            var bundler = new ProjectionBundle(new[]{this});
            return bundler.ProjectPoints(measuredPts, cancelToken);
        }

        /// <summary>
        /// Restores a default transform if none was stored and recomputes Valid from the model's
        /// current prep state.
        /// </summary>
        public void PostDeserialize()
        {
            if (this.Transform == null)
            {
                this.Transform = new NTransform();
            }
            Valid = Model.PrepForAnalysisState == CADModel.AnalysisPrepState.Success;
        }

    }
}
