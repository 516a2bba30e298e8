/*
 * Two-value choice; Freeze is the first member, so it is the default zero value.
 */
namespace UI.Interfaces.Data {
    public enum FreezeOrThawOption {
        Freeze,
        Thaw
    }
}
