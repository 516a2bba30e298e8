/*
 * Builds one editable wrapper that stands for the same property across several selected items.
 * Factory takes the property's runtime type from the first item's value, or its declared type when
 * there is none, and picks a multi-value class for it. Most value types go through GetInstance,
 * which reads the property from every item and builds the matching multi type by reflection.
 * Selectable and collection values, buttons and a few composite bindables each have their own
 * path. A null result means no combined wrapper could be built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Composition;
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Data.Framework;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
  /// <summary>
  /// Exported as a shared part, so the container hands out one instance, and its interface method
  /// only forwards to the static Factory.
  /// </summary>
  [Export(typeof(IMultiWrapper))]
  [Shared]
  public class MultiWrapper : RefreshableVmBase, IMultiWrapper
  {
    /// <summary>
    /// The first item's runtime value type wins over prop.PropertyType. For example, a property
    /// declared as ITextValue whose first value is a TextValue takes the TextValue case. Empty data
    /// or a null first value falls back to the declared type.
    /// </summary>
    public static IRefreshable Factory(IFacade facade, PropertyInfo prop, GarsaliaThreadSafeList<object> data, 
      Func<IMultiPanel> panel)
    {
      IRefreshable wrapper = null;

      Type propType = null;

      if (data.Any())
      {
        var valType = prop.GetValue(data[0])?.GetType();
        if (valType != null)
          propType = valType;
      }

      if (propType == null)
        propType = prop.PropertyType;

      switch (propType)
      {
        case Type type when type == typeof(BoolValue):
          return GetInstance<BoolValue, MultiBoolValue>(facade, prop, data, panel);

        case Type type when type == typeof(ColorValue):
          return GetInstance<ColorValue, MultiColorValue>(facade, prop, data, panel);

        case Type type when type == typeof(LengthValue):
          return GetInstance<LengthValue, MultiLengthValue>(facade, prop, data, panel);

        case Type type when type == typeof(IntValue):
          return GetInstance<IntValue, MultiIntValue>(facade, prop, data, panel);

        // Any ITextValue implementation lands here, but GetInstance casts each value to TextValue,
        // so an implementation that is not a TextValue yields null.
        case Type type when type == typeof(TextValue) || typeof(ITextValue).IsAssignableFrom(type):
          return GetInstance<TextValue, MultiTextValue>(facade, prop, data, panel);

        case Type type when type == typeof(CoordinateValue):
          return GetInstance<CoordinateValue, MultiCoordinateValue>(facade, prop, data, panel);

        case Type type when type == typeof(TransformValue):
          return GetInstance<TransformValue, MultiTransformValue>(facade, prop, data, panel);

        case Type type when type == typeof(ProjectedAnglesValue):
          return GetInstance<ProjectedAnglesValue, MultiProjectedAnglesValue>(facade, prop, data, panel);

        case Type type when type == typeof(UnitVectorValue):
          return GetInstance<UnitVectorValue, MultiUnitVectorValue>(facade, prop, data, panel);
      }

      // Matched by a substring of the type name, so any type whose name contains it comes here.
      // The wrapper is dropped when it collected no values.
      if (propType.Name.Contains("SelectableValue"))
      {
        var mulSelValue = new MultiSelectableValue(facade, data, prop, panel);
        if (mulSelValue.Values.Any())
          return (mulSelValue);
        else return null;
      }
      if (propType.Name.Contains("CollectionValue"))
      {
        var mulCollValue = new MultiCollectionValue(prop, data, panel);
        if (mulCollValue.Values.Any())
          return (mulCollValue);
        else
          return null;
      }
      // These exact-type cases are reached only after the name checks above, so a type whose name
      // contains SelectableValue or CollectionValue never gets this far.
      switch (propType)
      {
        case Type type when type == typeof(AngleValue):
          return GetInstance<AngleValue, MultiAngleValue>(facade, prop, data, panel);

        case Type type when type == typeof(PercentageValue):
          return GetInstance<PercentageValue, MultiPercentageValue>(facade, prop, data, panel);

        case Type type when type == typeof(UlongValue):
          return GetInstance<UlongValue, MultiUlongValue>(facade, prop, data, panel);

        case Type type when type == typeof(FreeVectorValue):
          return GetInstance<FreeVectorValue, MultiFreeVectorValue>(facade, prop, data, panel);

        case Type type when type == typeof(LengthVectorValue):
          return GetInstance<LengthVectorValue, MultiLengthVectorValue>(facade, prop, data, panel);

        case Type type when type == typeof(AngleVectorValue):
          return GetInstance<AngleVectorValue, MultiAngleVectorValue>(facade, prop, data, panel);

        case Type type when type == typeof(ScaleValue):
          return GetInstance<ScaleValue, MultiScaleValue>(facade, prop, data, panel);

        case Type type when type == typeof(UnitlessValue):
          return GetInstance<UnitlessValue, MultiUnitlessValue>(facade, prop, data, panel);

        case Type type when type == typeof(LengthIterator):
          return GetInstance<LengthIterator, MultiLengthIterator>(facade, prop, data, panel);

        case Type type when type == typeof(ScaleIterator):
          return GetInstance<ScaleIterator, MultiScaleIterator>(facade, prop, data, panel);

        case Type type when type == typeof(UnitlessIterator):
          return GetInstance<UnitlessIterator, MultiUnitlessIterator>(facade, prop, data, panel);

        case Type type when type == typeof(IntIterator):
          return GetInstance<IntIterator, MultiIntIterator>(facade, prop, data, panel);
      }
      // ButtonValue and its subclasses go to GetMultiButton. Every other type falls to
      // GetMultiBindable, which returns null for types it does not know.
      if (typeof(ButtonValue).IsAssignableFrom(propType))
      {
        wrapper = GetMultiButton(facade, prop, data, panel);
      }
      else
      {
        wrapper = GetMultiBindable(facade, prop, data, panel);
      }
      return wrapper;
    }

    /// <summary>
    /// Each item's value is cast to TCastable, and a single null or mismatched value voids the
    /// whole result. For example, three items holding LengthValue, LengthValue and null give null.
    /// TMultiType must have a constructor taking the facade, the value list, the data and the
    /// panel, in that order, for Activator to build it.
    /// </summary>
    private static TMultiType GetInstance<TCastable, TMultiType>(IFacade facade, PropertyInfo prop,
        IEnumerable<object> data, Func<IMultiPanel> panel)
      where TCastable : class
      where TMultiType : class
    {
      // Reuses the incoming sequence when it is already a list, so it is not copied.
      var list = data as IList<object> ?? data.ToList();
      if (!list.Any())
        return null;

      var values = new List<TCastable>();

      list.ForEach(vmb => values.Add(MultiValueHelper.GetPropertyValue(prop, vmb) as TCastable));

      if (values.Any(v => v == null))
        return null;
      TMultiType ret =
        Activator.CreateInstance(typeof(TMultiType), facade, values, data, panel) as TMultiType;
      return ret;
    }

    private static ButtonValue GetMultiButton(IFacade facade, PropertyInfo prop, GarsaliaThreadSafeList<object> data, Func<IMultiPanel> panel)
    {
      if (data == null) return null;
      if (data.Count == 0) return null;

      // The toggle variants are chosen from the declared property type, not from the runtime type
      // that Factory used.
      var hasToggle = prop.PropertyType == typeof(ToggleButtonValue);
      var hasPromptToggle = prop.PropertyType == typeof(PromptToggleButtonValue);

      // check to make sure all data have the correct prop and its not null
      if (data.Any(v => !(MultiValueHelper.GetPropertyValue(prop, v) is ButtonValue)))
        return null;

      if (hasToggle)
        return GetInstance<ToggleButtonValue, MultiToggleButtonValue>(facade, prop, data, panel);

      if (hasPromptToggle)
        return GetInstance<PromptToggleButtonValue, MultiPromptToggleButtonValue>(facade, prop, data, panel);

      // The criteria button is built directly from the toys of all items. Cast throws if any item
      // is not an IToyViewModel.
      if (prop.PropertyType == typeof(MultiCriteriaButtonValue))
      {
        var toys = data.Cast<IToyViewModel>().Select(t => t.GetToy());
        return new MultiCriteriaButtonValue(facade, toys, null, () => Strings.Criteria, DisplayPropertyTooltip.None,
          HorizontalAlignment.Center);
      }
      // Button types not named above still end here, because their values pass the ButtonValue
      // cast.
      return GetInstance<ButtonValue, MultiButtonValue>(facade, prop, data, panel);
    }

    /// <summary>
    /// Picks a branch from the first item's value only. Each branch then combines the same property
    /// from all items.
    /// </summary>
    private static IRefreshable GetMultiBindable(IFacade facade, PropertyInfo prop, GarsaliaThreadSafeList<object> data,
        Func<IMultiPanel> panel)
    {
      if (data == null) return null;
      if (data.Count == 0) return null;
      var bindable = MultiValueHelper.GetPropertyValue(prop, data[0]);
      if (bindable == null) return null;

      if (bindable is PromptInputsWrapper)
      {
        // Applies only when every item implements IHaveInputBucketControl and all toys share one
        // exact runtime type. The first item then builds the wrapper for all the toys; otherwise
        // the method falls through to null.
        if (data.All(d => d is IHaveInputBucketControl))
        {
          var dataFilter = data.OfType<IHaveInputBucketControl>().ToList();
          var toyList = dataFilter.Select(t => t.GetToy()).ToList();
          var first = toyList.FirstOrDefault();
          if (toyList.Any() && toyList.All(t => t.GetType() == first?.GetType()))
            return dataFilter.First().GetPromptInputsWrapper(toyList);

        }
      }
      else if(bindable is ActionInputsWrapper)
      {
        // Recovers the property name by looking for a property whose value is the same reference
        // as bindable, then throws if none is found.
        string propName = data.SelectMany(d => d.GetProperties().Where(p => p.GetValue(d) == bindable))
          .FirstOrDefault()?.Name;
        if (propName == null) throw new InvalidOperationException("Error finding prop name! Something is broken..");

        var inputWrappers = data.Select(d => d.FindValue(propName) as ActionInputsWrapper).ToList();
        if (inputWrappers.Count != data.Count)
          return null;
        // Merges the distinct buckets of all items into the first item's own wrapper and returns
        // that instance, so the first item's wrapper is changed. For example, {A,B} and {B,C}
        // become {A,B,C}.
        var inputBuckets = inputWrappers.SelectMany(i => i.InputBuckets).Distinct().ToList();
        var first = inputWrappers.First();
        first.InputBuckets = inputBuckets;
        return first;
      }
      else if (bindable is ColorizerBindable)
      {
        // Only items that are ToleranceSettingsBindable add settings providers. The lambda reads
        // the first such item's Colorizer each time it is called.
        if (data.All(d => d != null))
        {
          var tolSettingsBindable = data.OfType<ToleranceSettingsBindable>();

          var viewModels = tolSettingsBindable.SelectMany(d => d.ColorizerBindable.SettingsProviders).ToList();

          if (viewModels.Any())
            return new ColorizerBindable(facade, viewModels, () => { return tolSettingsBindable.First().Colorizer; });
        }
      }
      else if (bindable is ColorBindable)
      {
        // Uses the same reference-based name lookup, then pairs a MultiColorValue over every
        // item's Color with a MultiBoolValue over every item's UseEmptyColor. Null is passed for
        // the data argument.
        string propName = data.SelectMany(d => d.GetProperties().Where(p => p.GetValue(d) == bindable))
          .FirstOrDefault()?.Name;
        if (propName == null) throw new InvalidOperationException("Error finding prop name! Something is broken..");
        var colorBindables = data.Select(d => d.FindValue(propName) as ColorBindable).ToList();
        var colors = colorBindables.Select(c => c.Color);
        var useEmptyColor = colorBindables.Select(c => c.UseEmptyColor);
        return new ColorBindable(new MultiColorValue(facade, colors, null, panel),
            new MultiBoolValue(facade, useEmptyColor, null, panel));

      }

      // Reached for any other bindable type, or when a branch's conditions were not met.
      return null;
    }

    IRefreshable IMultiWrapper.Factory(IFacade facade, PropertyInfo prop, GarsaliaThreadSafeList<object> data, Func<IMultiPanel> panel)
    {
      return Factory(facade,prop,data,panel);
    }
  }
}
