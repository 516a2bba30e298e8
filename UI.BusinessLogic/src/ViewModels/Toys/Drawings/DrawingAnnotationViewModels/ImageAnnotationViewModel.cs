  /*
   * Keeps an image annotation's picture in two forms: the encoded bytes in _imageData, which are
   * serialized and copied, and a bitmap object in _image, which is built from those bytes by the
   * bitmap service. Setting a new picture stores both forms and resizes the owning
   * DrawingAnnotationToyViewModel so its box matches the image's aspect ratio. A property-panel
   * button produces a position-and-size command that applies the same fit later, so it can be
   * undone. Restore rebuilds the bitmap from the saved bytes.
   */
  using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using Size = UI.Interfaces.UI.Size;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    [Serializable]
    public class ImageAnnotationViewModel : AnnotationBaseViewModel
    {
        /// <summary>
        /// In-memory bitmap that is not written by GetObjectData; after deserialization it stays
        /// null until Restore converts _imageData.
        /// </summary>
        private object _image;
        private byte[] _imageData;
        private ButtonValue _restoreAspectRatio;

        protected ImageAnnotationViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue("Image", out _imageData);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Image", _imageData);
            base.GetObjectData(info, context);
        }

        public ImageAnnotationViewModel(IFacade facade, DrawingAnnotation toy) : base(facade, toy)
        {
        }

        public byte[] ImageData { get { return _imageData; } set { _imageData = value; } }
        /// <summary>
        /// Setting the bitmap also re-encodes it into _imageData, so the two forms stay in step
        /// whenever the picture changes through this setter.
        /// </summary>
        public object Image { get { return _image; } private set { _image = value; _imageData = _bitmapImageService.ToBytes(_image); RaisePropertyChanged(nameof(Image)); } }

        /// <summary>
        /// Resolved from the IoC container once for the class and shared by every instance,
        /// including the static-free instance methods below.
        /// </summary>
        private static readonly IBitmapImageService _bitmapImageService = UI.Injection.IoC.GetInstance<IBitmapImageService>();

        /// <summary>
        /// Once the base class has restored, the bitmap is rebuilt from the saved bytes. If there
        /// are no bytes or the conversion fails, _image keeps its previous value.
        /// </summary>
        public override async void Restore()
        {
            base.Restore();
            if (_imageData != null)
            {
                var converted = await _bitmapImageService.ToBitmapImage(_imageData);
                if (converted.Success)
                {
                    _image = converted.BitmapImage;
                    RaisePropertyChanged(nameof(Image));
                }
            }
        }

        /// <summary>
        /// Converts a System.Drawing image through the bitmap service and hands the result to the
        /// object overload; a failed conversion leaves the annotation unchanged.
        /// </summary>
        public async Task SetImage(Image imageInput)
        {
            var converted = await _bitmapImageService.ToBitmapImage(imageInput);
            if (converted.Success)
            {
                SetImage(converted.BitmapImage);
            }
        }

        /// <summary>
        /// Stores the image, then applies the aspect-ratio fit directly to the toy's view model and
        /// recentres it. This resize does not go through a command.
        /// </summary>
        public void SetImage(object bitmapImage)
        {
            Image = bitmapImage;

            var annotationVm = (DrawingAnnotationToyViewModel) _facade.ViewModelForToy(_annotationToy);
            var size = GetSizeForImageAspectRatio(annotationVm);
            annotationVm.Width = size.Width;
            annotationVm.Height = size.Height;
            annotationVm.CalculatePositionAndSize(HorizontalAlignment.Center, VerticalAlignment.Center, true);
        }

        [Property(Group.None, true, 0, "ButtonNoLabel")]
        public ButtonValue RestoreAspectRatio
        {
            get
            {
                if (_restoreAspectRatio == null)
                {
                    _restoreAspectRatio = new ButtonValue(() => UI.Localization.Strings.Reset_Aspect_Ratio, () => UI.Localization.Strings.Reset_Aspect_Ratio, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    // Calls SavePositionForCommand before computing the new size so the Old*
                    // values hold the current box. The returned command keeps Top, Left and Angle
                    // and changes only width and height.
                    _restoreAspectRatio.OnUserClicked = () =>
                    {
                        var annotationVm = (DrawingAnnotationToyViewModel)_facade.ViewModelForToy(_annotationToy);
                        annotationVm.SavePositionForCommand();
                        var size = GetSizeForImageAspectRatio(annotationVm);
                        return new SetDrawingItemPositionAndSizeCommand(_facade, _annotationToy, annotationVm.Top, annotationVm.Left, size.Width, size.Height, annotationVm.Angle, annotationVm.OldTop, annotationVm.OldLeft, annotationVm.OldWidth, annotationVm.OldHeight, annotationVm.OldAngle);
                    };
                }
                return _restoreAspectRatio;
            }
        }

        /// <summary>
        /// Grows one side of the current box so its ratio matches the image; the other side is
        /// kept, so the box never shrinks. For example, a 200x100 box with a 400x400 image (ratio
        /// 1) gets height 200/1, giving 200x200. A 100x200 box with a 400x200 image (ratio 2) gets
        /// width 200*2, giving 400x200.
        /// </summary>
        private Size GetSizeForImageAspectRatio(DrawingAnnotationToyViewModel annotationVm)
        {
            var size = new Size();
            var imageSize = _bitmapImageService.GetSize(Image);
            var imageAspectRatio = imageSize.Width / imageSize.Height;
            var boundingAspectRatio = annotationVm.Width / annotationVm.Height;
            size.Width = annotationVm.Width;
            size.Height = annotationVm.Height;
            if (boundingAspectRatio > imageAspectRatio) // First Update Height
            {
                size.Height = annotationVm.Width / imageAspectRatio;
            }
            else
            {
                size.Width = annotationVm.Height * imageAspectRatio;
            }

            return size;
        }

        /// <summary>
        /// Copies only the encoded bytes from another image annotation, not the bitmap object, then
        /// defers to base.Set.
        /// </summary>
        public override void Set(AnnotationBaseViewModel source)
        {

            var imageBase = source as ImageAnnotationViewModel;

            if (imageBase != null)
            {
                ImageData = imageBase.ImageData;
            }

            base.Set(source);
        }
    }
}
