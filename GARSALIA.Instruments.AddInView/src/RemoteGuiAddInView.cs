using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Lets the host ask the add-in to bring up its own UI.
    /// </summary>
    [AddInBase]
    public abstract class RemoteGuiAddInView
    {
        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }
        
        /// <summary>
        /// Let the instrument know that the host wants the main instrument UI.
        /// </summary>
        /// <returns></returns>
        public abstract bool ActivateMainGui();
    }
}
