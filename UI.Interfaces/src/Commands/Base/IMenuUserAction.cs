namespace UI.Interfaces.Commands.Base
{
    /// <summary>A user action offered in a menu (the facade's UserActions).</summary>
    public interface IMenuUserAction : IUserAction
    {
    }
}
