/*
 * Asynchronously produces a System.Drawing image snapshot of the bar for a given colorizer.
 */
using System.Drawing;
using System.Threading.Tasks;
using GARSALIA.Core;

namespace UI.Interfaces.Data {
    public interface IColorBar {
        Task<Image> GetSnapshotAs(Colorizer clr);
    }
}
