/*
 * A component selection that also carries settable CAD model information for the picked component.
 */
using GARSALIA.GraphicsPanes;

namespace UI.Interfaces.Data {
    public interface ICadComponentSelection : IComponentSelection {
        SelectedObCADModelInfo ComponentInfo { get; set; }
    }
}
