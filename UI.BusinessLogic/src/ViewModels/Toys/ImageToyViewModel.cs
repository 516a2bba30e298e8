/*
 * Shows an image toy's picture and a button that saves it to disk. The button is built on first
 * read and kept for later reads. It is shown only while the toy holds an image, and a click calls
 * SaveImageToyImage. That method gets a save-file service from the injector, asks the user for a
 * path, and writes the image in a format chosen from the file extension.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using Microsoft.Win32;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Instruments;
using GARSALIA.Licensing;
using UI.Localization;
using Strings = UI.Localization.Strings;
using GARSALIA.Logging;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class ImageToyViewModel : ToyViewModel<ImageToy>
	{
		#region SERIALIZATION

		protected ImageToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		#endregion SERIALIZATION

		public ImageToyViewModel(ImageToy toy, IFacade facade) : base(toy, facade, VisibilityState.Visible)
		{
		}

		public override string IconResource
		{
			get
			{
				return "ScreenshotIcon";
			}
		}

		#region Inner Image

		[Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "ImageTemplate", Intersectable = false, Order = 10)]
		public Image InnerImage => Toy.TheImage;

		#endregion Inner Image

		#region Save Image Button

		private ButtonValue _saveImage;

		[Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "ButtonNoLabel", Intersectable = false, Order = 10)]
		public ButtonValue SaveImage
		{
			get
			{
				if (_saveImage == null)
				{
					// Created once and cached in _saveImage, so every read returns the same
					// button. The label delegate supplies the localized save text each time it is
					// asked. The click handler returns null after saving.
					_saveImage = new ButtonValue(
						() => null,
						() => Strings.Save_Image,
						DisplayPropertyTooltip.None,
						HorizontalAlignment.Center
					)
					{
						VisibilityCheck = () => Toy.TheImage != null,
						OnUserClicked = () =>
						{
							SaveImageToyImage();

							return null;
						}
					};
				}

				return _saveImage;
			}
		}

		public void SaveImageToyImage()
		{
			if (Toy.TheImage != null)
			{
				var fileService = Injector.GetInstance<ISaveFileService>();
				fileService.Filter = "Images|*.png;*.bmp;*.jpg";

				// PNG is the fallback format: any extension other than .bmp or .jpg saves as PNG.
				// For example, "photo.jpeg" or a name with no extension is written as PNG data
				// while keeping the name the user typed.
				var imageFormat = System.Drawing.Imaging.ImageFormat.Png;
				// ShowDialog returns a nullable bool, so a cancelled or null result skips saving
				// entirely.
				if (fileService.ShowDialog() == true)
				{
					// The null-conditional guards a null extension result. Lower-casing lets
					// "PIC.JPG" match the ".jpg" case.
					switch (System.IO.Path.GetExtension(fileService.FileName)?.ToLowerInvariant())
					{
						case ".bmp":
							imageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
							break;

						case ".jpg":
							imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
							break;
					}

					Toy.TheImage.Save(fileService.FileName, imageFormat);
				}
			}
		}

		#endregion Save Image Button

	}
}
