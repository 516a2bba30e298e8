/*
 * Script wrapper around a toy view model, whose name and tree path are read from the underlying
 * toy.
 */
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data.Base
{
    /// <summary>
    /// A scriptable object that is a wrapper around an <see cref="IToyViewModel"/>.
    /// </summary>
    public class IN_Data : IN_Object<IToyViewModel>, IDataObject
    {
        public IN_Data(IToyViewModel item)
        {
            Object = item;
        }

        [Parameter("The name of this item.")]
        public string Name
        {
            get => Object?.GetToy().Name;
            set
            {
                // With no wrapped view model, the new name is dropped without notice.
                if (Object != null) Object.Name.BindableText = value;
            }
        }

        [Output("The path of this item in the tree.")]
        public string Path => Object?.GetToy().GetPath();

        public override string ToString()
        {
            // Without a path, the text names the runtime type, for example "<unknown item:
            // IN_Bucket>".
            return Path ?? "<unknown item: " + GetType().Name + ">";
        }
    }
}
