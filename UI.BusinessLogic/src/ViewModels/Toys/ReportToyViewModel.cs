/*
 * View model for a whole report. It offers two buttons that show and save the report, a bindable
 * of the report's sections, and extra context-menu actions. Each button and the bindable are
 * created on the first read and cached in their fields. The show button passes the toy as a
 * one-item sequence and its handler returns null, while the save button returns whatever
 * SaveReportForToys returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Localization;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class ReportToyViewModel : ToyViewModel<ReportToy>, IReportToyViewModel

    {
        protected ReportToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        
        public ReportToyViewModel(ReportToy toy, IFacade facade) : 
            base(toy, facade, VisibilityState.Visible)
        {
        }

        public override string IconResource =>
            "ReportToyIcon";        

        #region ShowReport 

        private ButtonValue _showReport;
        /// <summary>
        /// After showing the report, the click handler returns null, so no command result is passed
        /// back to the caller.
        /// </summary>
        [Property(hide: true, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
        public ButtonValue ShowReport => _showReport ?? (_showReport = new ButtonValue(
                null, () => Strings.Show_Report, DisplayPropertyTooltip.None, HorizontalAlignment.Center)
            {
                OnUserClicked = () =>
                {
                    ShowReportUserAction.ShowReportForToys(Toy.Yield());
                    return null;
                }
            });
        #endregion
        
        #region SaveReport 
        
        private ButtonValue _saveReport;
        /// <summary>
        /// The toy itself, not a sequence, is passed to SaveReportForToys, and that call's result
        /// becomes the click result.
        /// </summary>
        [Property(hide: true, PreferedTemplate = "ButtonNoLabel", Intersectable = false, Order = 20)]
        public ButtonValue SaveReport => _saveReport ?? (_saveReport = new ButtonValue(
                null, () => Strings.Save_Report, DisplayPropertyTooltip.None, HorizontalAlignment.Center)
            {
                OnUserClicked = () => ShowReportUserAction.SaveReportForToys(Toy)
            });
        #endregion
        
        

        private ReportSectionsBindable _reportSections;
        /// <summary>
        /// Built on the first read over this toy and facade, then reused.
        /// </summary>
        [Property(template: "ReportSectionsTemplate", intersectable: false, order: 30)]
        public ReportSectionsBindable ReportSectionsBindable =>
            _reportSections ?? (_reportSections = new ReportSectionsBindable(Toy, Facade));

        public override List<IUserAction> GetMenuItems()
        {
            // The three report actions are appended after the base items, so the base menu order
            // comes first. New action objects are built on every call.
            var menuItems = base.GetMenuItems();
            menuItems.Add(new ShowReportUserAction{ Facade = Facade });
            menuItems.Add(new AddPlayReportUserAction(Facade));
            menuItems.Add(new AddPlaySaveReportUserAction(Facade));
            return menuItems;
        }
    }
}
