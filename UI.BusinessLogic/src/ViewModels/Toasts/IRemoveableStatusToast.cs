/*
 * Exposes only an integer status type id for a removable toast.
 */
namespace UI.BusinessLogic.ViewModels.Toasts
{
    public interface IRemoveableStatusToast
    {
        int StatusTypeId { get; }
    }
}
