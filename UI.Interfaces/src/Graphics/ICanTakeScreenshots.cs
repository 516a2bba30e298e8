using System.Drawing;

using System.Threading.Tasks;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// Implement to indicate a graphic pane can create a screenshot on request.
    /// </summary>
    public interface ICanTakeScreenshots
    {
        /// <summary>
        /// Initiate a screenshot process for the viewport.
        /// </summary>
        /// <returns>The Task managing the request.</returns>
        Task<Image> TakeScreenshot();
    }
}
