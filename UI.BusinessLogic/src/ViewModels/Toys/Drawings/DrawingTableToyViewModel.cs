/*
 * Keeps a drawing's table item in step with the report data it shows. RegisterForDataRefresh
 * subscribes to Refresh events from the reported item's view model and from the report options
 * view model. Either event marks NeedsRedraw and asks the facade to refresh the drawing view
 * model, and an options change also refreshes this one. UnregisterForDataRefresh releases both
 * subscriptions, and MakeCopy pairs a copied view model with a new table toy.
 */
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
   [Serializable]
   public class DrawingTableToyViewModel : DrawingItemWithToyViewModel
   {
      protected DrawingTableToyViewModel(SerializationInfo info, StreamingContext context)
    : base(info, context)
      { }

      [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         base.GetObjectData(info, context);
      }

      public override string IconResource => "DrawingIcon";

      public DrawingTableToyViewModel(DrawingTable toy, IFacade facade)
         : base(toy, facade)
      {
         // New tables start at 300 by 200; the copy constructor leaves sizing to Set instead.
         Width = 300;
         Height = 200;
      }

      public DrawingTableToyViewModel(DrawingTable toy, IFacade facade, DrawingTableToyViewModel source)
         : base(toy, facade)
      {
         Set(source);
      }

      public bool NeedsRedraw { get; set; }

      IDisposable _dataRefreshToken;
      IDisposable _optionsRefreshToken;

      public DrawingTable TypedToy => Toy as DrawingTable;

      [Drillable(Group.None)]
      public ReportItemOptionsToyViewModel ReportItemOptionsVm
         => Facade.ViewModelForToy((TypedToy?.GetItemsToy() as ReportItemToy)?.GetReportOptions()) as ReportItemOptionsToyViewModel;

      public void RegisterForDataRefresh()
      {
         // Holding either token means a registration already exists, so calling this twice adds no
         // duplicate handlers.
         if (_dataRefreshToken != null || _optionsRefreshToken != null)
            return;

         // The drawing view model is looked up once here and captured by both handlers.
         var drawVM = GetDrawingToyViewModel();
         var vm = Facade.ViewModelForToy((TypedToy.GetItemsToy() as ReportItemToy)?.GetItemToReport());
         if (vm != null)
         {
            _dataRefreshToken = vm.EventManager.Register(ToyVmEvent.Refresh, () =>
            {
               NeedsRedraw = true;
               Facade.RequestRefresh(drawVM);
            });
         }

          
         var optionsVm = Facade.ViewModelForToy((TypedToy.GetItemsToy() as ReportItemToy)?.GetReportOptions());
         if (optionsVm != null)
         {
            _optionsRefreshToken = optionsVm.EventManager.Register(ToyVmEvent.Refresh, () =>
            {
               NeedsRedraw = true;
               Facade.RequestRefresh(drawVM);
               Facade.RequestRefresh(this);
            });
         }
      }

      public void UnregisterForDataRefresh()
      {
         _dataRefreshToken?.Dispose();
         _optionsRefreshToken?.Dispose();
         // Clearing the tokens lets a later RegisterForDataRefresh subscribe again.
         _dataRefreshToken = null;
         _optionsRefreshToken = null;
      }

      public override DrawingItemCopyContainer MakeCopy()
      {
         var container = new DrawingItemCopyContainer { ViewModel = new DrawingTableToyViewModel(TypedToy, Facade, this) };
         var drawingTable = new DrawingTable();
         drawingTable.Name = Toy.Name;
         // The new toy takes the source table's name and its items toy, so the copy reports on the
         // same item.
         drawingTable.SetItemsToy(TypedToy.GetItemsToy());
         container.Toy = drawingTable;
         return container;
      }

      /// <summary>
      /// The aspect ratio stays locked, and assignments are ignored.
      /// </summary>
      public override bool LockAspectRatio { get => true; set { } }
   }
}
