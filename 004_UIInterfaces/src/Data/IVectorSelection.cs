using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace UI.Interfaces.Data {
    /// <summary>
    /// Index-based selection over a Lines toy; ReduceToBestVector narrows it down.
    /// </summary>
    public interface IVectorSelection : IIndexBasedComponentSelection {
        Lines LinesToy { get; }
        void ReduceToBestVector();
    }
}
