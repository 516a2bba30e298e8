/*
 * View model for a drawing page. It keeps the page name, orientation, size, drawing type and
 * default flag, serializes them with a schema number, and turns the page size into the canvas and
 * margin values the editor binds to. The canvas is three pages wide and three pages high, with one
 * page of working space on each side. Wheel, step and percentage zoom all go through
 * DisplayFactor, which clamps the value and pushes it to every drawing item.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using System.Collections.Generic;
using GARSALIA.Logging;
using UI.Injection;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
   [Serializable]
   public class DrawingToyViewModel : ToyViewModel<DrawingToy>
   {
      public DrawingToyViewModel(SerializationInfo info, StreamingContext context)
    : base(info, context)
      {
         OptionsContainer = new ContainerDetail {IsExpanded = true};

         _pageHeight = 816;
         _pageWidth = 1056;
         _pageOrientation = PageOrientation.Portrait;
         _pageName = PaperKind.Letter.ToString();
         _displayFactor = 1.0;
         _zoomSteps = new List<double> { 0.1, 0.25, 0.3333, .5, 0.6667, 1, 2.0, 3.0, 4.0 };

         info.GetValue("PageName", out _pageName);
         info.GetValue("PageOrientation", out _pageOrientation);
         info.GetValue("PageHeight", out _pageHeight);
         info.GetValue("PageWidth", out _pageWidth);
         info.GetValue("DrawingType", out _drawingType);
         info.GetValue("Default", out _default);
         
         object pageNameObj;
        
         // When PageName came back null, a PageSize entry, if present, supplies the name through
         // its string form.
         if (_pageName == null && info.GetValue("PageSize", out pageNameObj)) // some old versions used PageSize instead of PageName
            _pageName = pageNameObj.ToString();
         info.GetValue("Schema", out _schema);
      }

      [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         info.AddValue("PageName", _pageName);
         info.AddValue("PageOrientation", _pageOrientation);
         info.AddValue("PageHeight", _pageHeight);
         info.AddValue("PageWidth", _pageWidth);
         info.AddValue("DrawingType", _drawingType);
         info.AddValue("Default", _default);
         info.AddValue("Schema", _schema);
         // Entries are looked up by name, so the order here need not match the reading
         // constructor, but the keys must.
         base.GetObjectData(info, context);
      }

      public override void Restore()
      {
         base.Restore();
         // A drawing that has a content region is always treated as a page template.
         if (DrawingType != DrawingType.PageTemplate && ContentRegion != null)
         {
            DrawingType = DrawingType.PageTemplate;
         }

         // A stored schema below the current value of 1 hides the drawing; the stored value is
         // then raised to 1, so the next save carries the current schema.
         if (_schema < Schema)
         {
            //Older Project Restore Error
            VisibilityState = VisibilityState.Hidden;
         }

         _schema = Schema;
      }

      [Container(Group.DrawingOptions, Group.None, MappingConstants.DefaultPriority, null, false, Order = 50)]
      public ContainerDetail OptionsContainer { get; } = new ContainerDetail { IsExpanded = true };

      #region Member Variables

      private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DrawingToyViewModel");

      private const int Schema = 1;
      private int _schema;

      #endregion

      #region Props

      private double _pageHeight = 816;
      private double _pageWidth = 1056;
      /// <summary>
      /// Resolved from the container when the type is first initialized, so the container must be
      /// set up before this class is used.
      /// </summary>
      private static readonly IThicknessService _thicknessService = IoC.GetInstance<IThicknessService>();

      private PageOrientation _pageOrientation = PageOrientation.Portrait;

      private string _pageName = PaperKind.Letter.ToString();

      private double _displayFactor = 1.0;
      private readonly List<double> _zoomSteps = new List<double> { 0.1, 0.25, 0.3333, .5, 0.6667, 1, 2.0, 3.0, 4.0 };

        private ButtonValue _editDrawing;
        #endregion

        #region Ctor

        public DrawingToyViewModel(DrawingToy toy, IFacade facade)
      : base(toy, facade, VisibilityState.Hidden)
      {
         // New drawings start at the current schema, so Restore leaves them visible.
         _schema = Schema;
      }
      #endregion

      [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
      public ButtonValue EditDrawing
      {
          get
          {
              if (_editDrawing == null)
              {
                  _editDrawing = new ButtonValue(null, () => Strings.Edit, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                  // The click starts the edit action without awaiting it and returns no command,
                  // so nothing enters the undo history.
                  _editDrawing.OnUserClicked = () =>
                  {
                      var editDrawingUserAction = new EditDrawingUserAction(Toy);
                      editDrawingUserAction.ExecuteAsync();
                      return null;
                  }; 
              }
              return _editDrawing;
          }
      }


      #region Member Methods

      

      /// <summary>
      /// Picks the first child that is an annotation of the content-region type; children that are
      /// not annotations map to null and are skipped, and with no match the result is null.
      /// </summary>
      public DrawingContentRegionViewModel ContentRegion => Facade.ViewModelForToy(Toy.Children.Select(c => c.GetToy() as DrawingAnnotation).FirstOrDefault(t => t?.AnnotationType == (int)AnnotationType.ContentRegion)) as DrawingContentRegionViewModel;

      public object GetPageMarginFromContentRegion(Size pageSize)
      {
         if (ContentRegion != null)
         {
            // Offsets are measured from the page origin, which sits one page into the canvas.
            // Example: page width 1056, region Left 1101 and width 966 give left 1101 - 1056 = 45
            // and right 1056 - 966 - 45 = 45.
            var left = ContentRegion.Left - WorkingSpace.Left;
            var top = ContentRegion.Top - WorkingSpace.Top;
            var right = pageSize.Width - ContentRegion.Width - left;
            var bottom = pageSize.Height - ContentRegion.Height - top;
            return _thicknessService.Generate(left, top, right, bottom);
         }

         return _thicknessService.Empty();
      }

      public double PageHeight
      {
         get { return _pageHeight; }
         set
         {
            _pageHeight = value;
            RaisePropertyChanged(nameof(PageHeight));
            // CanvasHeight derives from PageHeight, so it is announced too; WorkingSpace and the
            // margins are not, which is why UpdatePageSizeAndOrientation raises them.
            RaisePropertyChanged(nameof(CanvasHeight));
         }
      }

      /// <summary>
      /// Example: a page height of 816 gives a canvas 2448 high, leaving one page height above and
      /// below the page.
      /// </summary>
      public double CanvasHeight => PageHeight * 3;

      public double PageWidth
      {
         get { return _pageWidth; }
         set
         {
            _pageWidth = value;
            RaisePropertyChanged(nameof(PageWidth));
            RaisePropertyChanged(nameof(CanvasWidth));
         }
      }

      public double CanvasWidth => PageWidth * 3;

      public PageOrientation PageOrientation
      {
         get { return _pageOrientation; }
         set
         {
            _pageOrientation = value;
            RaisePropertyChanged(nameof(PageOrientation));
         }
      }

      public string PageName
      {
         get { return _pageName; }
         set
         {
            _pageName = value;
            RaisePropertyChanged(nameof(PageName));
         }
      }

      public List<DrawingItemBaseToyViewModel> DrawingItems
      {
         get
         {
            // Rebuilt on every call from the toy's children; children whose view model is not a
            // drawing item are left out.
            return Toy.GetChildren().Select(t => t.GetToy().GetViewModel(Facade) as DrawingItemBaseToyViewModel).Where(t => t != null).ToList();
         }
      }

      private DrawingType _drawingType;
      public DrawingType DrawingType
      {
         get
         {
            return _drawingType;
         }
         set
         {
            if (value != _drawingType)
            {
               _drawingType = value;
               RaisePropertyChanged(nameof(DrawingType));
            }
         }
      }

      private bool _default;
      public bool Default
      {
         get
         {
            return _default;
         }
         set
         {
            if (value != _default)
            {
               _default = value;
               RaisePropertyChanged(nameof(Default));
            }
         }
      }

      public bool ReadOnly { get; set; }

      /// <summary>
      /// Places the page in the middle of the canvas, inset by one page size on every side.
      /// </summary>
      public Thickness WorkingSpace => new Thickness(PageWidth, PageHeight, PageWidth, PageHeight);

      /// <summary>
      /// Read-only display pulls the canvas in by one page size on each side so only the page
      /// shows, and drops the working margin; editable display keeps the full canvas and insets the
      /// work area by WorkingSpace.
      /// </summary>
      public object RawMargin => ReadOnly ? _thicknessService.Generate(-PageWidth, -PageHeight, -PageWidth, -PageHeight) : _thicknessService.Empty();

      public object WorkingMargin => ReadOnly ? _thicknessService.Empty() : _thicknessService.Generate(WorkingSpace);

      /// <summary>
      /// Figures are drawn edge to edge; other drawings get a 45 unit page margin.
      /// </summary>
      public object PageMargin => _thicknessService.Generate(DrawingType == DrawingType.Figure ? 0d : 45d);

      public PercentageValue ZoomValue
      {
         get
         {
            if (_zoomValue == null)
            {
               // The editor works in percent: 150 sets a DisplayFactor of 1.5, and the 10 and 400
               // limits match the 0.1 to 4.0 clamp.
               _zoomValue = new PercentageValue(() => Facade, () => Strings.AdjustZoom, DisplayPropertyTooltip.None, true, true)
               {
                  DataSource = () => _displayFactor * 100.0,
                  MinValue = ZoomMin,
                  MaxValue = ZoomMax,
                  CommandWhenChanged = newValue =>
                  {
                     DisplayFactor = newValue / 100.0;
                     return null;
                  }
               };
            }

            return _zoomValue;
         }
      }

      private PercentageValue _zoomValue;
      private const double ZoomMax = 400.0;
      private const double ZoomMin = 10.0;

      public double DisplayFactor
      {
         // Read-only drawings always report 1.0, whatever zoom is stored.
         get => ReadOnly ? 1.0 : _displayFactor;
         set
         {
            // A value within tolerance of the stored factor is dropped before clamping, so no
            // events or item updates happen.
            if (value.IsEqualWithinTolerance(_displayFactor))
            {
               return;
            }

            _displayFactor = value.Clamp(.1, 4.0);
            RaisePropertyChanged(nameof(DisplayFactor));
            // The zoom editor is refreshed so its percentage follows changes made by the wheel or
            // step zoom.
            Facade.RequestRefresh(ZoomValue);
            foreach (var drawingItem in DrawingItems)
            {
               // Items get the getter's value, which is 1.0 when ReadOnly.
               drawingItem.DisplayFactor = DisplayFactor;
            }
         }
      }

      public void MouseWheelZoom(bool zoomIn)
      {
         // Each notch scales by 1.1 or its inverse: 1.0 becomes 1.1 on zoom in and about 0.909 on
         // zoom out, and the setter clamps the result.
         DisplayFactor = DisplayFactor * (zoomIn ? 1.1 : 1 / 1.1);
      }

      public void StepZoom(bool zoomIn)
      {
         // Zoom in takes the first step above the current factor, and zoom out the last step below
         // it. Example: at 1.1, zoom in goes to 2.0 and zoom out to 1; at 4.0, zoom in finds no
         // step and nothing changes.
         var zoomIndex = zoomIn ? _zoomSteps.FindIndex(stepScale => stepScale > DisplayFactor) : _zoomSteps.FindLastIndex(stepScale => stepScale < DisplayFactor);
         if (zoomIndex != -1)
         {
            DisplayFactor = _zoomSteps[zoomIndex];
         }
      }

      public void UpdatePageSizeAndOrientation(string pageName, PageOrientation pageOrientation, double width, double height, bool resetContentRegion = true)
      {
         PageName = pageName;
         PageOrientation = pageOrientation;
         PageWidth = width;
         PageHeight = height;
         if (resetContentRegion)
         {
            ContentRegion?.ResetPosition();
         }

         // WorkingSpace and both margins derive from the page size and raise no event of their
         // own, so they are announced once here after the four setters have run.
         RaisePropertyChanged(nameof(WorkingSpace));
         RaisePropertyChanged(nameof(RawMargin));
         RaisePropertyChanged(nameof(WorkingMargin));
      }

      public Size GetPageMediaSize()
      {
         var size = UI.Settings.PageLayoutSettings.GetSizeWithCorrectOrientation(new Size(PageWidth, PageHeight), PageOrientation);
         return new Size(size.Width, size.Height);
      }

      public void MoveMany(List<DrawingItemBaseToyViewModel> thingsToMove)
      {
         if (thingsToMove.Any())
         {
            var cmds = new List<ICommandBase>();
            foreach (var thing in thingsToMove)
            {
                // Each command carries both the new and the old position, size and angle, so it
                // can be undone.
                cmds.Add(new SetDrawingItemPositionAndSizeCommand(Facade, thing.GetToy() as DrawingItemBase, thing.Top, thing.Left, thing.Width, thing.Height, thing.Angle, thing.OldTop, thing.OldLeft, thing.OldWidth, thing.OldHeight, thing.OldAngle));
            }

            // Wrapping the moves in one MultiCommand makes the whole move a single step; with one
            // item, its own description is reused, otherwise the Move_Many text is used.
            var cmd = new MultiCommand(Facade, cmds, cmds.Count == 1 ? cmds[0].Description : Strings.Move_Many);
            cmd.Run();
         }
      }

      public override string IconResource
      {
         get
         {
            switch (DrawingType)
            {
               case DrawingType.Drawing:
                  return "DrawingIcon";
               case DrawingType.PageTemplate:
                  return "PageLayoutTreeIcon";
               case DrawingType.TitlePage:
                  return "TitlePageTreeIcon";
               case DrawingType.Figure:
                  return "FigureIcon";
               default:
                  return "UndefinedIcon";
            }
         }
      }

      public override List<IUserAction> GetMenuItems() 
      {
         var result = base.GetMenuItems();
         // Adds the same edit action the EditDrawing button runs, after the base entries.
         result.Add(new EditDrawingUserAction(Toy));
         return result;
      }
      private class EditDrawingUserAction : UserAction
      {
         private DrawingToy _drawingToy;
         public EditDrawingUserAction(DrawingToy toy)
         {
            _drawingToy = toy;
         }

         protected async override System.Threading.Tasks.Task OnExecute()
         {
            // The drawing manager is resolved when the action executes, not when the action is
            // created.
            Injector.GetInstance<IDrawingManager>().ShowEditor(_drawingToy);
         }

         public override string MenuTitle => Strings.Edit;

         public override int Priority => 1;
      }
      #endregion
   }
}
