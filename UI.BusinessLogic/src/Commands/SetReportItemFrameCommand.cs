using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to set the frame for a report item
    /// </summary>
    public class SetReportItemFrameCommand : CommandBase
    {
        #region Properties

        /// <summary>
        /// The new frame that the all the items will be point toward.
        /// </summary>
        public FrameToy NewFrame { get; set; }

        /// <summary>
        /// The report items that will point to a new frame.
        /// </summary>
        public List<ReportItemToy> ReportItems { get; set; }

        /// <summary>
        /// A dictionary which maps the old FrameToys to each report item.
        /// </summary>
        private Dictionary<ReportItemToy, FrameToy> _oldFrameToys;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance of the SetReportItemFrameCommand class. 
        /// </summary>
        /// <param name="facade">The facade</param>
        /// <param name="reportItems">A group of report items that will be pointed toward a new frame.</param>
        /// <param name="frame">The frame that the report items will be pointed toward</param>
        public SetReportItemFrameCommand(IFacade facade, List<ReportItemToy> reportItems, FrameToy frame) : base(facade)
        {
            NewFrame = frame;
            ReportItems = reportItems;
        }

        #endregion
        public override async Task Do()
        {
            // Rebuilt on every Do, so Undo restores the frames seen at the most recent Do.
            _oldFrameToys = new Dictionary<ReportItemToy, FrameToy>();

            foreach (var toysTemplateItem in ReportItems)
            {
                // A duplicate report item in the list makes Add throw.
                _oldFrameToys.Add(toysTemplateItem, toysTemplateItem.GetFrameOfReference());
                toysTemplateItem.SetFrameOfReference(NewFrame);
            }

            RefreshVms();
        }

        public override async Task Undo()
        {
            foreach (var toysTemplateItem in ReportItems)
            {
                // Undo has no separate Redo override here, so redo relies on the base class, which
                // presumably runs Do again.
                toysTemplateItem.SetFrameOfReference(_oldFrameToys[toysTemplateItem]);
            }

            RefreshVms();
        }

        public override string Description
        {
            get
            {
                return Strings.SetReportingFrame;
            }
            set
            {
                //Purposely left empty
            }
        }

        private void RefreshVms()
        {
            RequestDirtSweep();
            foreach (var toysTemplateItem in ReportItems)
            {
                // The wrapper for each item's report options is refreshed, since that is what
                // displays the frame.
                var toyVm = Facade.WaitForToyToBeWrapped(toysTemplateItem.GetReportOptions());
                Facade.RequestRefresh(toyVm);
            }
        }
    }
}
