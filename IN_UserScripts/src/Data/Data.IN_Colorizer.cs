/*
 * Wraps a ColorizerBindable for scripts via IN_Object, adding no members of its own.
 */
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Bindables;

namespace IN_UserScripts.Data
{
    public class IN_Colorizer : IN_Object<ColorizerBindable>
    {
        public IN_Colorizer(ColorizerBindable colorizer) : base(colorizer)
        {
        }
    }
    
}
