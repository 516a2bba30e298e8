/*
 * Script wrapper around a cubby view model, which is the place an item sits in the tree rather
 * than the item itself.
 */
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data.Base
{
    public class IN_DataLocation : IN_Object<ICubbyViewModel> , IDataObject
    {
        public IN_DataLocation(ICubbyViewModel item)
        {
            Object = item;
        }

        [Parameter("The name of this item.")]
        public string Name
        {
            // The name is read from the cubby's toy but written through the toy view model, while
            // Path comes from the cubby.
            get => Object?.Cubby.GetToy().Name;
            set {
                if (Object == null) return;
                if (Object != null)
                    Object.ToyViewModel.Name.BindableText = value;
            }
        }

        [Output("The path of this item in the tree.")]
        public string Path => Object?.Cubby.GetPath();

        public override string ToString()
        {
            return Path ?? "<unknown item: " + GetType().Name + ">";
        }
    }
}
