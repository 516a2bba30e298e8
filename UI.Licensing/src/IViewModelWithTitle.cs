namespace UI.Licensing
{
    /// <summary>
    /// VMs that will be used in UserInfoView have to have this member,
    /// because title has to be put into some static things in the xaml
    /// and this is the easiest way
    /// </summary>
    public interface IViewModelWithTitle
    {
        /// <summary>
        /// Read by static parts of the XAML, not only through bindings.
        /// </summary>
        string Title { get; }
    }
}
