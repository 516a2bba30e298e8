/*
 * Two-value choice for alignment; Activate is the first member, so it is the default zero value.
 */
namespace UI.Interfaces.Data {
    public enum ActivateOrDeactivateAlignmentOption {
        Activate,
        Deactivate
    }
}
