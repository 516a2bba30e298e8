/*
 * Models a dimension tied to one feature plus a 2D screen location. When it is loaded from data,
 * the feature is registered with the converter for later resolution and the location is copied at
 * once. Convert writes both back with the feature as an id, and OnPropertyChanged resolves
 * incoming keys to features.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Reporting.Dimensions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Reporting.Dimensions
{
	[TypeMapping(typeof(FennoVan.Core.Data.Reporting.Dimensions.FeatureDimension))]
	public class FeatureDimension : Dimension
	{
		private readonly DependencyProperty _feature;
		/// <summary>
		/// Starts at Vector2D.Zero, so a fresh dimension has a defined location without any data.
		/// </summary>
		private Vector2D _screenLocation = Vector2D.Zero;

		internal FeatureDimension(IModelManager modelManager)
			: base(modelManager)
		{
			_feature = new DependencyProperty(this, "Feature", true);
		}

		/// <summary>
		/// The feature is resolved later through the converter, because it may not have been loaded
		/// yet. ScreenLocation is read directly from the data.
		/// </summary>
		internal FeatureDimension(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			_feature = new DependencyProperty(this, "Feature", true);

			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.FeatureDimension;
			if (dimension == null) return;

			converter.RegisterReference(_feature, dimension.Feature);
			// A null ScreenLocation in the data falls back to Vector2D.Zero, the same value a
			// fresh instance starts with.
			_screenLocation = dimension.ScreenLocation ?? Vector2D.Zero;
		}

		public Feature Feature
		{
			get { return _feature.Get<Feature>(); }
			set { _feature.SetAndNotify(value); }
		}

		public Vector2D ScreenLocation
		{
			get { return _screenLocation; }
			set { Set(ref _screenLocation, value); }
		}

		public override string DefaultName => "Feature Dimension";

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
		{
			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.FeatureDimension;
			if (dimension != null)
			{
				dimension.ScreenLocation = ScreenLocation;
				// A missing feature is written as a null id.
				dimension.Feature = Feature?.Id;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "Feature":
					Feature refFeature;
					// If the key does not resolve, the current feature is kept.
					if (ModelManager.TryResolve(newValue as BfKey, out refFeature))
						_feature.Set(refFeature);
					break;
				case "ScreenLocation":
					// The cast throws if newValue is another type, and the field is set directly
					// without calling Set.
					_screenLocation = (Vector2D)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
