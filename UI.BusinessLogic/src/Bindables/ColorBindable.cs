/*
 * Pairs a supplied colour value with a flag for using the empty colour, exposing both as
 * intersectable, read-only properties of equal order for binding.
 */
using System.ComponentModel.DataAnnotations;
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
	public class ColorBindable : RefreshableVmBase
  {
	  public ColorBindable(ColorValue colorValue, BoolValue useEmptyColorValue)
	  {
		  UseEmptyColor = useEmptyColorValue;
		  Color = colorValue;
    }



	  [Property(Intersectable = true, Order = 10)]
	  public BoolValue UseEmptyColor { get; }
	  [Property(Intersectable = true, Order = 10)]
	  public ColorValue Color { get; }
  }
}
