/*
 * An abstract base for view models of measurable toys. It adds measurement-target menu actions and
 * derives ToleranceState from three facts: whether the toy has a tolerance, whether it has
 * measurements, and whether its computation is valid. Subclasses override HasTolerance and
 * InTolerance, which by default report no tolerance and in tolerance. ProcessorRefresh raises the
 * ToleranceState change so that bindings re-read it after processing.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using Commands;
    using Interfaces.Commands.Base;
    using Interfaces.Data;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
 
    [Serializable]
    public abstract class MeasurementTargetViewModel<T> : ToyViewModel<T>, IMeasurementTargetViewModel
        where T : Toy, IMeasurementTarget
    {
        protected MeasurementTargetViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected MeasurementTargetViewModel(T toy, IFacade facade) : base(toy, facade)
        {
        }

        public virtual bool HasHudAugment => false;

        public override List<IUserAction> GetMenuItems()
        {
            var actions = base.GetMenuItems();

            actions.Add(new SetMeasurementTargetUserAction(this.Facade));
            // Bulk renaming is offered only for point groups, input buckets and point group
            // measurement cycles.
            if (Toy is PointGroupToy || Toy is InputBucket || Toy is PointGroupMeasurementCycle)
            {
                actions.Add(new BulkRenamePointsUserAction(this.Facade));
            }

            return actions;
        }

        public virtual int MeasurementLimit => 0;
        public virtual IToyViewModel ProjectionPlaneVm => null;

        public virtual string MeasurementTypeIconResource => "BlankControlTemplate";

        public virtual MeasurementTargetToleranceState ToleranceState
        {
            get
            {
                bool hasTol = HasTolerance();
                bool hasMeasurements = Toy.GetMeasurementCount() > 0;
                // Only an IComputable toy whose ComputationValid is false counts as insufficient;
                // any other toy gives false.
                bool insufficientMeasurements = (Toy as IComputable)?.ComputationValid == false;
                var inTol = true;
                // InTolerance is called only when a tolerance exists; otherwise inTol stays true
                // and is ignored.
                if (hasTol)
                {
                    inTol = InTolerance();
                }
                return GetToleranceState(hasTol, hasMeasurements, insufficientMeasurements, inTol);
            }
        }

        protected MeasurementTargetToleranceState GetToleranceState(bool hasTol, bool hasMeasurements, bool insufficientMeasurements, bool inTol)
        {
            // Example: with a tolerance, 3 measurements, a valid computation and InTolerance
            // false, the result is OutOfTolerance. No tolerance with 3 measurements gives
            // MeasurementsNoTol, and zero measurements gives Unknown either way.
            if (hasTol)
            {
                if (!hasMeasurements)
                {
                    return MeasurementTargetToleranceState.Unknown;
                }
                else if (insufficientMeasurements)
                {
                    return MeasurementTargetToleranceState.TolInsufficientMeasurements;
                }
                else
                {
                    if (inTol)
                    {
                        return MeasurementTargetToleranceState.InTolerance;
                    }
                    else
                    {
                        return MeasurementTargetToleranceState.OutOfTolerance;
                    }
                }
            }
            else if (hasMeasurements)
            {
                return MeasurementTargetToleranceState.MeasurementsNoTol;
            }
            else
            {
                return MeasurementTargetToleranceState.Unknown;
            }
        }

        protected virtual bool HasTolerance()
        {
            return false;
        }

        protected virtual bool InTolerance()
        {
            return true;
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ToleranceState));
        }
    }
}
