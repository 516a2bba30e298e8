/*
 * Loads each path in ImageFiles as a bitmap through IBitmapImageService. For each file that loads,
 * it adds an image-type DrawingAnnotation to DrawingToy, waits for the building change queue and
 * for the annotation's view model, then hands the bitmap to its ImageAnnotationViewModel. A file
 * that fails to load publishes an error toast through the event aggregator, and the loop moves on
 * to the next file. No dirt sweep is requested here.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.Injection.IoC;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingImageFilesCommand : CommandWithCubbyResultsBase
    {
        public DrawingToy DrawingToy { get; set; }
        public List<string> ImageFiles { get; set; }

        public AddDrawingImageFilesCommand(IFacade facade, DrawingToy drawingToy, List<string> imageFiles) : base(facade)
        {
            DrawingToy = drawingToy;
            ImageFiles = imageFiles;
        }

        public override async Task Do()
        {
            foreach (string imageFile in ImageFiles)
            {
                var imageService = GetInstance<IBitmapImageService>();

                var (success, bitmapImage) = await imageService.ToBitmapImage(imageFile);
                if (success)
                {
                    DrawingAnnotation newDrawingItem = new DrawingAnnotation
                    {
                        AnnotationType = (int)AnnotationType.Image
                    };

                    var newCubby = Facade.Building.AddDrawingItemToDrawing(DrawingToy, EnumHelper.GetLocalizationKey(AnnotationType.Image), newDrawingItem);

                    // Queued building changes are awaited before the view model of the new
                    // annotation is looked up.
                    await Facade.WaitForBuildingChangeQueueToCatchUp();
                    // update the new image with the one we created
                    var newImageVm = Facade.WaitForToyToBeWrapped(newDrawingItem) as DrawingAnnotationToyViewModel;
                    var newImageAnnotation = newImageVm?.AnnotationVm as ImageAnnotationViewModel;
                    // The cubby is recorded for undo only when the view model is an
                    // ImageAnnotationViewModel and the image was set; otherwise the item stays in
                    // the drawing with no undo entry.
                    if (newImageAnnotation != null)
                    {
                        newImageAnnotation.SetImage(bitmapImage);
                        AddToUndo(newCubby);
                    }
                }
                else
                {
                    // The failure is reported rather than thrown, so the remaining ImageFiles are
                    // still processed.
                    var toast = new ShowToastPayload(Strings.System_Error, Strings.Unable_to_import_the_selected_file, ToastSeverity.Error);
                    IoC.Current.Container.GetInstance<Prism.Events.IEventAggregator>().GetEvent<ShowToastEvent>().Publish(toast);
                }
            }
        }

        public override string Description
        {
            get => Strings.Add_Drawing_Image;
            set { }
        }
    }
}
