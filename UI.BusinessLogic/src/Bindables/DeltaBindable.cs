/*
 * Exposes the X, Y, Z and magnitude of a delta vector as four DeltaWrapper objects, each built on
 * first read and kept for the object's life. Each wrapper receives lambdas for the display value,
 * its display string, the raw delta component, a tolerance test and the used-in-fit flag, so it
 * reads current state on every call. Subclasses supply DeltaDisplay, and the raw values come from
 * the getDelta delegate. Tolerance is never reported for a delta that is not used in the fit.
 * ProcessorRefresh clears the cached display field before the base refresh runs.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
namespace UI.BusinessLogic.Bindables
{
    public abstract class DeltaBindable<TVector> : RefreshableVmBase where TVector : NVector
    {
        protected readonly IFacade _facade;
        protected readonly Func<TVector> _getDelta;
        private readonly Func<double, bool> _isOutsideTolerance;
        /// <summary>
        /// Optional; when left null, UsedInFit treats the delta as used.
        /// </summary>
        private readonly Func<bool?> _usedInFit;
        /// <summary>
        /// Protected so subclasses can keep their display here; this class only resets it to null
        /// in ProcessorRefresh.
        /// </summary>
        protected DisplayVectorBase<TVector> _deltaDisplay;
        private DeltaWrapper _deltaX;
        private DeltaWrapper _deltaY;
        private DeltaWrapper _deltaZ;
        private DeltaWrapper _deltaMag;

        public DeltaBindable(IFacade facade, Func<TVector> getDelta, Func<double, bool> isOutsideTolerance, Func<bool?> usedInFit = null)
        {
            this._facade = facade;
            this._getDelta = getDelta;
            this._isOutsideTolerance = isOutsideTolerance;
            this._usedInFit = usedInFit;
        }

        /// <summary>
        /// These display readers yield null when DeltaDisplay has no vector, and the magnitude one
        /// uses the vector's Length.
        /// </summary>
        private double? GetDisplayX => this.DeltaDisplay.Value?.X;

        private double? GetDisplayY => this.DeltaDisplay.Value?.Y;

        private double? GetDisplayZ => this.DeltaDisplay.Value?.Z;

        private double? GetDisplayMag => this.DeltaDisplay.Value?.Length();

        private string GetDisplayXString => this.DeltaDisplay.DisplayValueX;

        private string GetDisplayYString => this.DeltaDisplay.DisplayValueY;

        private string GetDisplayZString => this.DeltaDisplay.DisplayValueZ;

        private string GetDisplayMagString => this.DeltaDisplay.DisplayValueMag;

        public abstract DisplayVectorBase<TVector> DeltaDisplay { get; }

        /// <summary>
        /// Both a missing delegate and a null result count as used: no delegate gives true, and a
        /// delegate returning null also gives true.
        /// </summary>
        public bool UsedInFit => this._usedInFit?.Invoke() ?? true;

        /// <summary>
        /// Reports a value as out of tolerance only while the delta is in the fit, so excluded
        /// deltas are never flagged whatever their size.
        /// </summary>
        private bool OutsideTolerance(double displayComponentValue)
        {
            if (!this.UsedInFit)
                return false;
            return this._isOutsideTolerance(displayComponentValue);
        }

        [Refreshable]
        public DeltaWrapper DeltaX
        {
            get
            {
                // The raw component is re-read from _getDelta on each call, and the
                // null-conditional gives null when no delta is available.
                return this._deltaX ?? (this._deltaX = new DeltaWrapper(() => this.GetDisplayX, () => this.GetDisplayXString, () => this._getDelta()?.X, this.OutsideTolerance, () => this.UsedInFit));
            }
        }

        [Refreshable]
        public DeltaWrapper DeltaY
        {
            get
            {
                return this._deltaY ?? (this._deltaY = new DeltaWrapper(() => this.GetDisplayY, () => this.GetDisplayYString, () => this._getDelta()?.Y, this.OutsideTolerance, () => this.UsedInFit));
            }
        }

        [Refreshable]
        public DeltaWrapper DeltaZ
        {
            get
            {
                return this._deltaZ ?? (this._deltaZ = new DeltaWrapper(() => this.GetDisplayZ, () => this.GetDisplayZString, () => this._getDelta()?.Z, this.OutsideTolerance, () => this.UsedInFit));
            }
        }

        [Refreshable]
        public DeltaWrapper DeltaMag
        {
            get
            {
                // Unlike the axis wrappers, the raw magnitude is the Length of the whole delta
                // vector, not a single component.
                return this._deltaMag ?? (this._deltaMag = new DeltaWrapper(() => this.GetDisplayMag, () => this.GetDisplayMagString, () => this._getDelta()?.Length(), this.OutsideTolerance, () => this.UsedInFit));
            }
        }

        public override void ProcessorRefresh()
        {
            // Reset before the base refresh so anything that refresh reads does not see the
            // previous display object.
            this._deltaDisplay = null;
            base.ProcessorRefresh();
        }
    }
}
