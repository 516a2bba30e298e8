/*
 * Wraps a quick alignment view model for scripts. It exposes the alignment toy itself as an
 * output, its actual and nominal input buckets as parameters, and a method that logs the fit
 * summary. The bucket wrappers are built on first read and cached in fields, so repeated reads
 * return the same IN_Bucket instance.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data
{
    public class IN_QuickAlignment : IN_UserScripts.Data.Base.IN_DataTyped<QuickAlignmentViewModel>
    {
        private IN_Bucket _actualInputBucket, _nominalInputBucket;

        public IN_QuickAlignment(QuickAlignmentViewModel toy) : base(toy)
        {
        }

        [Output("Actual Alignment")]
        public IN_Data Actual
        {
            get
            {
                return ViewModel.Toy.Wrap();
            }
        }
        
        [Parameter("Actual Input Bucket")]
        public IN_Bucket ActualInputBucket
        {
            get
            {
                // If the bucket's view model is not an InputBucketViewModel, nothing is cached.
                // The getter returns null, and the lookup runs again on the next read.
                if (_actualInputBucket == null)
                {
                    var viewModel = ViewModel.Toy.GetActualInputBucket().GetViewModel() as InputBucketViewModel;
                    if (viewModel != null)
                    {
                        _actualInputBucket = new IN_Bucket(viewModel);
                    }
                }
                return _actualInputBucket;
            }
        }

        [Parameter("Nominal Input Bucket")]
        public IN_Bucket NominalInputBucket
        {
            get
            {
                if (_nominalInputBucket == null)
                {
                    // A null nominal bucket short-circuits the null-conditional call. The getter
                    // then returns null and tries again on a later read.
                    var viewModel = ViewModel.Toy.GetNominalInputBucket()?.GetViewModel() as InputBucketViewModel;
                    if (viewModel != null)
                    {
                        _nominalInputBucket = new IN_Bucket(viewModel);
                    }
                }
                return _nominalInputBucket;
            }
        }

        [ScriptableMethod("Prints out the fit summary in the log")]
        public void PrintFitSummary()
        {
            // String interpolation turns a null view model or summary into an empty log line
            // instead of throwing.
            ScriptLogger.Log($"{ViewModel?.FitSummaryAlignmentBindable}");
        }
    }
}
