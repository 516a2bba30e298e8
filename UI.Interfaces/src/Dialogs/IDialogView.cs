namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// A view in a dialog
    /// </summary>
    public interface IDialogView
    {
        /// <summary>
        /// Datacontext given by <see cref="IGarsaliaDialogService"/>
        /// </summary>
        object DataContext { get; set; }
    }
}
