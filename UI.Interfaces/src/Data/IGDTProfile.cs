/*
 * A settable GD&T evaluation method with a call to restore defaults.
 */
using GARSALIA.GDT;

namespace UI.Interfaces.Data {
    public interface IGDTProfile {
        GDTEvaluationMethods GDTEvaluationMethod { get; set; }
        void RestoreDefaults();
    }
}
