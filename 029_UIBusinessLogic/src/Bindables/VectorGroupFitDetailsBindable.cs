using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public partial class VectorGroupFitDetailsBindable : FitDetailsBindable<VectorGroupToy, ErrorItem>
    {
        /// <summary>
        /// Validity is left to the base, which marks IsToyValid abstract.
        /// </summary>
        public VectorGroupFitDetailsBindable(IFacade facade, VectorGroupToy toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        {
        }

        public override ErrorSet ErrorSet => _toy.LastErrorSet;
    }
}
