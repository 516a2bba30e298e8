using System;

namespace UI.Interfaces.Commands.Base
{
    /// <summary>A user action that subscribes to application events while it lives, so it is disposed.</summary>
    public interface ISubscribingUserAction : IUserAction, IDisposable
    {
    }
}
