/*
 * Provides an abstract base for script wrappers over measurement target view models. The toy type
 * must be both a Toy and an IMeasurementTarget.
 */
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;


namespace IN_UserScripts.Data
{
    public abstract class IN_MeasurementTarget<TToyType> : IN_UserScripts.Data.Base.IN_DataTyped<MeasurementTargetViewModel<TToyType>> where TToyType : Toy, IMeasurementTarget
    {
        public IN_MeasurementTarget(MeasurementTargetViewModel<TToyType> toy) : base(toy)
        {
          
        }
    }
}
