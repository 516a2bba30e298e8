namespace UI.BusinessLogic.DispProps2.Abstract
{
    /// <summary>
    /// An interface that allows revalidation.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Revalidates this instance.
        /// 
        /// This will run verification again, which is generally expensive.
        /// </summary>
        void Revalidate();
    }
}
