/*
 * Script wrapper for a ConstructionToyViewModel; its Actual, Nominal and Colorizer members come
 * from IN_ConstructionBase.
 */
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;

namespace IN_UserScripts.Data
{
    public class IN_Construction : IN_ConstructionBase<ConstructionToyViewModel>
    {
         public IN_Construction(ConstructionToyViewModel toy) : base(toy)
        {
        }
    }
}
