/*
 * Two DeltaBindable subclasses turn a delta vector, obtained from a callback, into a display
 * vector through the building's converter. The facade, the delta getter, the tolerance predicate
 * and the optional fit flag all go straight to the base class. The subclasses differ only in the
 * converter method they call and in the display type they produce.
 */
using System;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Formats the delta of a pose between input and adjust, and provides an indication
    /// as to whether the deltas are outside of tolerance.
    /// </summary>
    public class DeltaLengthVectorBindable : DeltaBindable<NVector>
    {
        public DeltaLengthVectorBindable(IFacade facade, Func<NFreeVector> getDelta, Func<double, bool> isOutsideTolerance,
            Func<bool?> usedInFit = null)
            : base(facade, getDelta, isOutsideTolerance, usedInFit)
        {
        }

        public override DisplayVectorBase<NVector> DeltaDisplay
        {
            get
            {
                // The delta is fetched and converted only on the first read. Later reads return
                // the cached _deltaDisplay, even if _getDelta would now give a different vector,
                // until that field is reset.
                return _deltaDisplay ?? (_deltaDisplay = _facade.Building.Converter.ToDisplayLengthVector(_getDelta()));
            }
        }
    }
    
    /// <see cref="DeltaBindable{T}" />
    public class DeltaFreeVectorBindable : DeltaBindable<NFreeVector>
    {
        public DeltaFreeVectorBindable(IFacade facade, Func<NFreeVector> getDelta, Func<double, bool> isOutsideTolerance,
            Func<bool?> usedInFit = null)
            : base(facade, getDelta, isOutsideTolerance, usedInFit)
        {
        }

        public override DisplayVectorBase<NFreeVector> DeltaDisplay
        {
            get
            {
                // Caches the same way as the length variant, but converts with ToDisplay instead
                // of ToDisplayLengthVector.
                return _deltaDisplay ?? (_deltaDisplay = _facade.Building.Converter.ToDisplay(_getDelta()));
            }
        }
    }
}
