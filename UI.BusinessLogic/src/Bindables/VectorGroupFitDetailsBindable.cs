/*
 * Shows fit details for a vector group toy, with the shared base taking its error list and
 * validity straight from that toy.
 */
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public partial class VectorGroupFitDetailsBindable : FitDetailsBindable<VectorGroupToy, ErrorItem>
    {
        public VectorGroupFitDetailsBindable(IFacade facade, VectorGroupToy toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        {
        }

        /// <summary>
        /// Read on every access, so the base's error lists follow the toy's latest error set on
        /// each refresh.
        /// </summary>
        public override ErrorSet ErrorSet => _toy.LastErrorSet;

        public override bool IsToyValid => _toy.Valid;
    }
}
