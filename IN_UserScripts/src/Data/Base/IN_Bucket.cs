using System.Collections.Generic;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;

namespace IN_UserScripts.Data.Base
{
    /// <summary>
    /// Script wrapper for an input bucket: each added item's toy is put into a new Cubby, and that
    /// Cubby becomes a child of the bucket's toy.
    /// </summary>
    public class IN_Bucket : IN_DataTyped<InputBucketViewModel>
    {
        public IN_Bucket(InputBucketViewModel item) : base(item) { }

        [ScriptableMethod("Add a single item as an input.")]
        public void Add(IN_Data dataItem)
        {
            var toy = ViewModel.Toy;
            // Nothing is added when the bucket has no toy, when the item is null, or when the item
            // has no toy.
            if (toy != null)
            {
                var underlyingToy = dataItem?.Object.GetToy();
                if (underlyingToy != null)
                {
                    var cubby = new Cubby(underlyingToy);
                    toy.AddChild(cubby);
                }
            }
        }

        [ScriptableMethod("Add a collection of items as inputs.")]
        public void AddCollection(IEnumerable<IN_Data> dataItems)
        {
            var toy = ViewModel.Toy;
            if (toy != null)
                foreach (var item in dataItems)
                {
                    var underlyingToy = item?.Object.GetToy();
                    if (underlyingToy != null)
                    {
                        var cubby = new Cubby(underlyingToy);
                        toy.AddChild(cubby);
                    }
                }
        }

        public void Clear()
        {
            var toy = Object?.GetToy() as InputBucket;
        }
    }
}
