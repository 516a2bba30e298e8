/*
 * Script wrapper for an alignment toy view model, exposing the alignment itself, its last fit
 * results and its actual and nominal input buckets. The bucket wrappers are created lazily and
 * kept in fields once built, while the fit-result wrapper is rebuilt on each read.
 */
using IN_UserScripts.Actions;
using IN_UserScripts.Data.Base;
using GARSALIA;
using UI.BusinessLogic;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data
{
    public class IN_Alignment : IN_DataTyped<AlignmentToyViewModel>
    {
        private IN_Bucket _actualInputBucket;
        private IN_Bucket _nominalInputBucket;

        public IN_Alignment(AlignmentToyViewModel toyVm) : base(toyVm) { }
        
        /// <summary>
        /// The alignment itself as a script data object.
        /// </summary>
        [Output("Actual Alignment")]
        public IN_Data Actual => ViewModel.Toy.Wrap();
        
        [Output("Fit Results")]
        public IN_FitResults FitResults
        {
            get
            {
                // Returns null when the toy has no LastFitResults; otherwise it wraps them in a
                // new IN_FitResults on each access.
                IN_FitResults output = null;
                GARSALIA.Fitting.FitResults results = null;
                results = ViewModel.Toy.LastFitResults;
                if(results!=null)
                    output = new IN_FitResults(results);
                return output;
            }
        }

        [Parameter("Actual Input Bucket")]
        public IN_Bucket ActualInputBucket
        {
            get
            {
                // Built once on the first successful read. If the bucket's view model is not an
                // InputBucketViewModel, the field stays null and the lookup repeats on the next
                // read.
                if (_actualInputBucket == null)
                    if (ViewModel.Toy.GetActualInputBucket(true).GetViewModel() is InputBucketViewModel vm)
                        _actualInputBucket = new IN_Bucket(vm);
                return _actualInputBucket;
            }
        }

        [Parameter("Nominal Input Bucket")]
        public IN_Bucket NominalInputBucket
        {
            get
            {
                if (_nominalInputBucket == null)
                    if (ViewModel.Toy.GetNominalInputBucket()?.GetViewModel() is InputBucketViewModel vm)
                        _nominalInputBucket = new IN_Bucket(vm);
                return _nominalInputBucket;
            }
        }
    }
}
