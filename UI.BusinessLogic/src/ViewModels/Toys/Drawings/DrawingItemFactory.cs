/*
 * Creates the drawing items that represent a given model toy inside a drawing and returns the
 * cubbies the building created for them. An image becomes an image annotation whose picture is set
 * once its view model is wrapped. A nested drawing produces nothing. Any other toy gets a table
 * with a report item only when a report provider exists for its type. The returned list may be
 * empty.
 */
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    public static class DrawingItemFactory
    {
        public static List<Cubby> CreateDrawingItemForToy(MetrologyBuildingToy toyToWrap, DrawingToy drawingToy, IFacade facade)
        {
            var cubbysMade = new List<Cubby>();
            switch (toyToWrap)
            {
                case ImageToy iToy:
                    var annotationToy = new DrawingAnnotation {AnnotationType = 4};

                    cubbysMade.Add(facade.Building.AddDrawingItemToDrawing(drawingToy, toyToWrap.Name, annotationToy));
                    // The view model does not exist yet, so the image is applied in a callback
                    // once the annotation is wrapped.
                    facade.OnToyWrapped(annotationToy, vm => ((vm as DrawingAnnotationToyViewModel)?.AnnotationVm
                        as ImageAnnotationViewModel)?.SetImage(iToy.TheImage));
                    break;
                case DrawingToy _:
                    //WARNING: DRAWINGS-IN-DRAWINGS! BAD!!!!!!
                    break;
                default:
	            {
	                // The provider is only checked for null; toys without one get no table.
	                var vm = IoC.Current.Container.GetInstance<IReportProviderFactory>().GetNewProviderFromObjectType(toyToWrap, facade);
	                if (vm != null)
	                {
	                    var downTable = new DrawingTable();
	                    cubbysMade.Add(facade.Building.AddDrawingItemToDrawing(drawingToy, toyToWrap.Name + "-" + Strings.DrawingTable + "1", downTable));

	                    // The report item is attached to the table before its children are created
	                    // and its reported toy is set.
	                    var itemsToy = new ReportItemToy{Name = toyToWrap.Name + "-" + Strings.Report_Item + "1"};
	                    downTable.SetItemsToy(itemsToy);
	                    itemsToy.MakeRequiredChildren();
	                    itemsToy.SetItemToReport(toyToWrap);

	                }

	                break;
	            }
            }

            return cubbysMade;
        }
    }
}
