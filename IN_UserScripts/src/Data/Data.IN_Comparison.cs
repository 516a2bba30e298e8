/*
 * Script wrapper for a comparison toy view model, exposing its measured and reference input
 * buckets and its vector group.
 */
using IN_UserScripts.Data.Base;
using GARSALIA;
using GARSALIA.Data.Framework;

using UI.BusinessLogic;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;

namespace IN_UserScripts.Data
{
    public class IN_Comparison : IN_DataTyped<ComparisonToyViewModel>
    {
        public IN_Comparison(ComparisonToyViewModel toyVM) : base(toyVM)
        {
        }

        private IN_VectorGroup _vectorGroup;

        /// <summary>
        /// Each read builds a new IN_Bucket, or returns null when the bucket is missing or its view
        /// model is not an InputBucketViewModel.
        /// </summary>
        [Parameter("Measured Bucket")]
        public IN_Bucket MeasuredBucket => ViewModel.Toy.GetInputBucket()?.GetViewModel() is InputBucketViewModel vm ? new IN_Bucket(vm) : null;
        [Parameter("Reference Bucket")]
        public IN_Bucket ReferenceBucket => ViewModel.Toy.GetReferenceBucket()?.GetViewModel() is InputBucketViewModel vm ? new IN_Bucket(vm) : null;

        /// <summary>
        /// Allows to access the vector group for this object
        /// </summary>
        [Output("Vector Group.")]
        public IN_VectorGroup VectorGroup
        {
            get
            {
                if (_vectorGroup == null)
                {
                    // Looks up prescribed child 31. The wrapper is cached once found, and a miss
                    // leaves the field null so the lookup repeats on the next read.
                    if ((ViewModel.Toy.GetPrescribedChildsToy(31).GetViewModel() as VectorGroupToyViewModel) is VectorGroupToyViewModel vectorGroup)
                        _vectorGroup = new IN_VectorGroup(vectorGroup);
                }

                return _vectorGroup;
            }
        }
    }
}
