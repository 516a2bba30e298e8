namespace UI.Licensing
{
    /// <summary>
    /// The activation wizard's pages, which ActivationShellViewModel imports and shows one at a time
    /// as its CurrentView; each page gives the title of its view-model.
    /// </summary>
    public interface IUserInfoView : IViewWithTitle
    {
    }

    public interface IManualActivationView : IViewWithTitle
    {
    }

    public interface IActivationSuccessfulView : IViewWithTitle
    {
    }
}
