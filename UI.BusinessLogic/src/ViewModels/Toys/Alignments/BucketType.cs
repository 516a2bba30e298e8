/*
 * Two bucket kinds, Actual and Reference, with default values 0 and 1.
 */
namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    public enum BucketType
    {
        Actual, Reference
    }
}
