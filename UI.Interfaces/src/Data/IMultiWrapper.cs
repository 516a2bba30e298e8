/*
 * A factory that turns a reflected property and a thread-safe object list into a refreshable, with
 * the panel supplied through a delegate.
 */
using System.Reflection;
using GARSALIA.Core;

namespace UI.Interfaces.Data {
    public interface IMultiWrapper {
        IRefreshable Factory(IFacade facade, PropertyInfo prop, GarsaliaThreadSafeList<object> data,
                             System.Func<IMultiPanel> panel);
    }
}
