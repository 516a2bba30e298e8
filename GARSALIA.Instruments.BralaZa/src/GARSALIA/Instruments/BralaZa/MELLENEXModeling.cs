using System.Linq;

using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.BralaZa
{
	// a class that must be derived from to allow earth model visualization
	// in the host graphics system
	internal class MELLENEXModeling : InstrumentModelingAddInViewWrapper
	{
		// a reference to the parent add in
		private BralaZa parent = null;


		/// <summary>
		/// Does nothing; the parent is attached later through SetParent.
		/// </summary>
		public MELLENEXModeling()
		{
		}

		// call this to set the parent reference
		public void SetParent(BralaZa _parent)
		{
			parent = _parent;
		}

        /// <summary>
        /// Return filename associated with glPrimitive data model of instrument
        /// graphic
        /// </summary>
        public override string GetModelFileName()
        {
            return "APITrackerAddIn.lst";
        }
    }
}
