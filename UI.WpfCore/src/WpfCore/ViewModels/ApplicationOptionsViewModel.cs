/*
 * Backs the application options dialog by exposing each application, culture, colour, tolerance
 * and display setting as a bindable. Each bindable is built on first read; its getter reads, and
 * its change handler writes, the shared OverwriteSettingsProfile singletons directly. The
 * constructor records the starting state of every edited profile and builds the colour and
 * measurement-count lists. PreviewShow, which needs SetFacade to have run, opens an operation
 * grouper and begins edits on the units and GD&T sub-views. OK saves the application settings and
 * closes, and both cancel paths roll back every profile and sub-view and redraw all toys. Restore
 * Defaults resets and saves at once, and Delete All Settings removes settings files and restarts
 * the application.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using IronPython.Runtime.Operations;
using Prism.Commands;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Navigation.ViewModels.Dialog;
using UI.Settings;
using UI.Settings.Base;

namespace UI.WpfCore.ViewModels
{
   /// <summary>
   /// Registered with System.Composition under IApplicationOptionsViewModel, so consumers get it
   /// through that interface; the parameterless constructor marked ImportingConstructor is the one
   /// composition calls.
   /// </summary>
   [Export(typeof(IApplicationOptionsViewModel))]
   public class ApplicationOptionsViewModel : ViewBoss, IApplicationOptionsViewModel
   {
      /// <summary>
      /// Subscription taken in the constructor and disposed in OnDispose, so the aggregator no
      /// longer calls back into this view model after disposal.
      /// </summary>
      private readonly IDisposable _autosaveSettingChangedToken;

      /// <summary>
      /// Returns the shared singleton on every access, so a value written through this view model
      /// changes the live application settings at once. Nothing is buffered here; rolling back
      /// relies on the profile's own OnCancel.
      /// </summary>
      public ApplicationSettings Settings
      {
         get { return OverwriteSettingsProfile<ApplicationSettings>.Instance; }
      }

      /// <summary>
      /// Same shared-singleton access as Settings; the culture selectors below write into this
      /// profile immediately.
      /// </summary>
      public CultureSettings CultureSettings
      {
         get { return OverwriteSettingsProfile<CultureSettings>.Instance; }
      }

      #region Options Buttons

      [Refreshable]
      public UnitsOptionsViewModel CurrentUnitsOptionsVm
      {
         // Created once on first read from the project's units profile and then cached, so Facade
         // must already be set; PreviewShow reads it to call BeginEdit, and DoCancelThings calls
         // CancelEdit on the same instance.
         get { return _currentUnitsOptionsVm ?? (_currentUnitsOptionsVm = new UnitsOptionsViewModel(Facade.Settings.UnitsProfile, true)); }
      }

      [Refreshable]
      public GDTOptionsViewModel CurrentGDTOptionsVm
      {
         // Cached in the same way as the units view, from the project's GD&T profile; its
         // BeginEdit and CancelEdit also pair across PreviewShow and DoCancelThings.
         get { return _currentGdtOptionsVm ?? (_currentGdtOptionsVm = new GDTOptionsViewModel(Facade.Settings.GDTProfile, true)); }
      }

      [Refreshable]
      public SamplingRMSOptions SamplingRMSOptions
      {
         // Built from Facade on first read and cached, so it needs the facade before it is bound.
         get { return _samplingRMSOptions ?? (_samplingRMSOptions = new SamplingRMSOptions(Facade)); }
      }

      [Refreshable]
      public ToastSettingsBindable ToastSettingsBindable
      {
         get { return _toastSettingsBindable ?? (_toastSettingsBindable = new ToastSettingsBindable()); }
      }

      #region Measurement Count Settings

      /// <summary>
      /// One entry for each MeasurementCountLimits.LimitSettings item, in the same order, filled
      /// once in the constructor; limits added to the settings later do not show up here.
      /// </summary>
      public List<MeasurementCountSettingBindable> MeasurementCountSettingBindables { get; }

      #endregion Measurement Count Settings

      #region Initial Color Settings

      /// <summary>
      /// Fixed list of default-colour editors built in the constructor. ProcessorRefresh and
      /// Restore Defaults refresh every entry, while DefaultCadBackfaceColor is kept outside this
      /// list.
      /// </summary>
      public List<ColorBindable> InitialColorBindables { get; }

      #endregion Initial Color Settings

      #endregion Options Buttons

      #region Main Views

      public Options SelectedOption
      {
         get { return _selectedOption; }
         // No equality check: assigning the current page still raises the notification and
         // refreshes AppOptions. A user pick in AppOptions comes back through this setter, which
         // then refreshes the selector so it shows the stored page.
         set
         {
            _selectedOption = value;
            RaisePropertyChanged(nameof(SelectedOption));
            AppOptions.ProcessorRefresh();
         }
      }

      /// <summary>
      /// Checked state of one button in a radio pair over Settings.RoundingMode; with ToEven, 2.5
      /// rounds to 2, and with AwayFromZero it rounds to 3.
      /// </summary>
      public bool RoundNearestEven
      {
         get { return Settings.RoundingMode == MidpointRounding.ToEven; }
         set
         {
            // Only true selects a mode, and false leaves RoundingMode as it was, since the partner
            // button's true write does the switch. Both names are raised so the other button
            // unchecks.
            if (value)
            {
               Settings.RoundingMode = MidpointRounding.ToEven;
            }

            RaisePropertyChanged(nameof(RoundNearestEven));
            RaisePropertyChanged(nameof(RoundAwayFromZero));
         }
      }

      public bool VoxelizeNewClouds
      {
         get { return Settings.VoxelizeNewClouds; }
         set
         {
            // Skipping an equal value avoids a redundant settings write and notification when a
            // binding echoes back the current state.
            if (value == Settings.VoxelizeNewClouds)
            {
               return;
            }

            Settings.VoxelizeNewClouds = value;
            RaisePropertyChanged(nameof(VoxelizeNewClouds));
         }
      }

      public bool RoundAwayFromZero
      {
         get { return Settings.RoundingMode == MidpointRounding.AwayFromZero; }
         set
         {
            // Mirror of RoundNearestEven: a false write is ignored, and both notifications keep
            // the pair in step.
            if (value)
            {
               Settings.RoundingMode = MidpointRounding.AwayFromZero;
            }

            RaisePropertyChanged(nameof(RoundAwayFromZero));
            RaisePropertyChanged(nameof(RoundNearestEven));
         }
      }

      /// <summary>
      /// AutoSaveMinutes reads this in its EnabledCheck, so the minutes field is enabled only while
      /// auto-save is on; the field re-evaluates when it is refreshed, for example by the
      /// constructor's AutosaveOptionChanged handler.
      /// </summary>
      public bool EnableAutoSave
      {
         get { return Settings.EnableAutoSave; }

         set
         {
            if (value != Settings.EnableAutoSave)
            {
               Settings.EnableAutoSave = value;
               RaisePropertyChanged(nameof(EnableAutoSave));
            }
         }
      }

      [Refreshable]
      public SelectableValue<Options> AppOptions
      {
         get
         {
            // Built on first read. The candidates are every value of Options, the shown selection
            // is read back from SelectedOption, and each entry is labelled by translating its
            // localization key.
            if (_appOptions == null)
            {
               _appOptions = new SelectableValue<Options>(
                  false,
                  () => Enum.GetValues(typeof(Options)).Cast<Options>(),
                  () => SelectedOption,
                  () => Strings.Options)
               {
                  OnUserChanged = () =>
                  {
                     SelectedOption = _appOptions.CurrentSelection;
                     // Returns no command object. Every change handler in this class does the same
                     // after writing straight to the target setting.
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _appOptions;
         }
      }

      [Refreshable]
      public SelectableValue<System.Globalization.CultureInfo> Language
      {
         get
         {
            if (_language == null)
            {
               // Offers the localization dictionary's merged cultures and is hidden when
               // CanChooseLanguage is false. Labels use IronPython's capitalize on NativeName,
               // which upper-cases the first character and lower-cases the rest, so "English
               // (United States)" shows as "English (united states)"; a null result falls back to
               // an empty string.
               _language = new SelectableValue<System.Globalization.CultureInfo>(
                  false,
                  () => WpfCore.Localization.Engine.LocalizeDictionary.Instance.MergedAvailableCultures,
                  () => OverwriteSettingsProfile<CultureSettings>.Instance.Current,
                  () => Strings.Language)
               {
                  OnUserChanged = () =>
                  {
                     // Stores the culture's Name, for example "de-DE", rather than the CultureInfo
                     // itself; the shown selection is read back through CultureSettings.Current.
                     OverwriteSettingsProfile<CultureSettings>.Instance.CurrentCulture = _language.CurrentSelection.Name;
                     return null;
                  },
                  NamerFunc = type => type.NativeName.capitalize() ?? "",
                  VisibilityCheck = () => WpfCore.Localization.Engine.LocalizeDictionary.Instance.CanChooseLanguage,
               };
            }

            return _language;
         }
      }

      [Refreshable]
      public SelectableValue<ColorTheme> ColorThemes
      {
         get
         {
            if (_colorThemes == null)
            {
               // Same selector pattern as AppOptions, but bound to ApplicationSettings.ColorTheme,
               // so a theme pick lands in the shared profile as soon as it is made.
               _colorThemes = new SelectableValue<ColorTheme>(
                  false,
                  () => Enum.GetValues(typeof(ColorTheme)).Cast<ColorTheme>(),
                  () => OverwriteSettingsProfile<ApplicationSettings>.Instance.ColorTheme,
                  () => Strings.Theme)
               {
                  OnUserChanged = () =>
                  {
                     OverwriteSettingsProfile<ApplicationSettings>.Instance.ColorTheme = _colorThemes.CurrentSelection;
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _colorThemes;
         }
      }

      [Refreshable]
      public SelectableValue<DecimalSeparators> DecimalSeparators
      {
         get
         {
            if (_decimalSeparators == null)
            {
               // Writes CultureSettings.DecimalSeparator immediately; CultureSettings.OnCancel in
               // DoCancelThings is what takes it back.
               _decimalSeparators = new SelectableValue<DecimalSeparators>(
                  false,
                  () => Enum.GetValues(typeof(DecimalSeparators)).Cast<DecimalSeparators>(),
                  () => OverwriteSettingsProfile<CultureSettings>.Instance.DecimalSeparator,
                  () => Strings.Decimal_Separator)
               {
                  OnUserChanged = () =>
                  {
                     OverwriteSettingsProfile<CultureSettings>.Instance.DecimalSeparator = _decimalSeparators.CurrentSelection;
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _decimalSeparators;
         }
      }

      [Refreshable]
      public SelectableValue<ListSeparators> ListSeparators
      {
         get
         {
            if (_listSeparators == null)
            {
               // Same shape as the decimal separator selector, bound to the list separator of the
               // culture profile.
               _listSeparators = new SelectableValue<ListSeparators>(
                  false,
                  () => Enum.GetValues(typeof(ListSeparators)).Cast<ListSeparators>(),
                  () => OverwriteSettingsProfile<CultureSettings>.Instance.ListSeparator,
                  () => Strings.List_Separator_)
               {
                  OnUserChanged = () =>
                  {
                     OverwriteSettingsProfile<CultureSettings>.Instance.ListSeparator = _listSeparators.CurrentSelection;
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _listSeparators;
         }
      }

      [Refreshable]
      public SelectableValue<DigitGroupingSeparators> DigitGroupingSeparators
      {
         get
         {
            if (_digitGroupingSeparators == null)
            {
               // Same shape again, bound to the digit-grouping separator.
               _digitGroupingSeparators = new SelectableValue<DigitGroupingSeparators>(
                  false,
                  () => Enum.GetValues(typeof(DigitGroupingSeparators)).Cast<DigitGroupingSeparators>(),
                  () => OverwriteSettingsProfile<CultureSettings>.Instance.DigitGroupingSeparator,
                  () => Strings.Digit_Grouping_Separator_)
               {
                  OnUserChanged = () =>
                  {
                     OverwriteSettingsProfile<CultureSettings>.Instance.DigitGroupingSeparator = _digitGroupingSeparators.CurrentSelection;
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _digitGroupingSeparators;
         }
      }

      [Refreshable]
      public SelectableValue<DateFormat> DateFormat
      {
         get
         {
            if (_dateFormat == null)
            {
               // Same shape, bound to the default date format; the candidates are all values of
               // the DateFormat enum.
               _dateFormat = new SelectableValue<DateFormat>(
                  false,
                  () => Enum.GetValues(typeof(DateFormat)).Cast<DateFormat>(),
                  () => OverwriteSettingsProfile<CultureSettings>.Instance.DefaultDateFormat,
                  () => Strings.Date_Format_)
               {
                  OnUserChanged = () =>
                  {
                     OverwriteSettingsProfile<CultureSettings>.Instance.DefaultDateFormat = _dateFormat.CurrentSelection;
                     return null;
                  },
                  NamerFunc = type => type.GetLocalizationKey().Translate()
               };
            }

            return _dateFormat;
         }
      }

      [Refreshable]
      public IntIterator AutoSaveMinutes
      {
         get
         {
            if (_autoSaveMinutes == null)
            {
               // The IntValue limits entry to 1 through 100000 minutes and is enabled only while
               // EnableAutoSave is true.
               var autoSaveMinutes = new IntValue(() => Facade, () => Strings.Minutes)
               {
                  DataSource = () => Settings.AutoSaveMinutes,
                  CommandWhenChanged = value =>
                  {
                     Settings.AutoSaveMinutes = value;
                     return null;
                  },
                  MinValue = 1,
                  MaxValue = 100000,
                  EnabledCheck = () => EnableAutoSave
               };
               // The iterator's setter writes the same setting as CommandWhenChanged, so stepping
               // and typing both reach Settings.AutoSaveMinutes.
               _autoSaveMinutes = new IntIterator(Facade, autoSaveMinutes, value => Settings.AutoSaveMinutes = value);
            }

            return _autoSaveMinutes;
         }
      }

      /// <summary>
      /// Builds a stepper over one double member of the ApplicationSettings singleton, found by
      /// name. propertyValue is invoked again on every read and write, so the lookup is repeated
      /// rather than cached. The member must hold a double, because the unboxing cast throws
      /// InvalidCastException for a float or an int. The step is constant whatever the current
      /// value: with the defaults, the range 0 to 5 holds 1000 steps of 0.005.
      /// </summary>
      private static LengthIterator CreateLengthIterator(Func<IFacade> facade, Func<string> label, Func<IPropFieldEx> propertyValue, double minVal = 0, double maxVal = 5, double stepSize = 0.005)
      {
         var lengthValue = new LengthValue(facade, label)
         {
            DataSource = () => (double)propertyValue().GetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance),
            CommandWhenChanged = value =>
            {
               propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true);
               return null;
            },
            MinValue = minVal,
            MaxValue = maxVal
         };

         // The setter given to the iterator writes the same member as CommandWhenChanged, so both
         // paths update the setting in the same way.
         return new LengthIterator(facade(), lengthValue, value => propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true))
         {
            StepSizeFunction = value => stepSize
         };
      }

      /// <summary>
      /// Same construction as CreateLengthIterator, using the scale value and iterator types; the
      /// defaults and the constant-step rule are identical.
      /// </summary>
      private static ScaleIterator CreateScaleIterator(Func<IFacade> facade, Func<string> label, Func<IPropFieldEx> propertyValue, double minVal = 0, double maxVal = 5, double stepSize = 0.005)
      {
         var scaleValue = new ScaleValue(facade, label)
         {
            DataSource = () => (double)propertyValue().GetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance),
            CommandWhenChanged = value =>
            {
               propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true);
               return null;
            },
            MinValue = minVal,
            MaxValue = maxVal
         };

         return new ScaleIterator(facade(), scaleValue, value => propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true))
         {
            StepSizeFunction = value => stepSize
         };
      }

      /// <summary>
      /// Same construction once more, for values that carry no unit.
      /// </summary>
      private static UnitlessIterator CreateUnitlessIterator(Func<IFacade> facade, Func<string> label, Func<IPropFieldEx> propertyValue, double minVal = 0, double maxVal = 5, double stepSize = 0.005)
      {
         var unitlessValue = new UnitlessValue(facade, label)
         {
            DataSource = () => (double)propertyValue().GetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance),
            CommandWhenChanged = value =>
            {
               propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true);
               return null;
            },
            MinValue = minVal,
            MaxValue = maxVal
         };

         return new UnitlessIterator(facade(), unitlessValue, value => propertyValue().SetValue(OverwriteSettingsProfile<ApplicationSettings>.Instance, value, true))
         {
            StepSizeFunction = value => stepSize
         };
      }

      #region Rendering

      [Refreshable]
      public LengthIterator DimensionLabelTextSize
      {
         get
         {
            // GetPropOrField takes the member name as a plain string, so renaming the
            // ApplicationSettings member breaks this at run time, not at compile time. The range
            // is 0.001 to 100, with steps of 0.01.
            return _dimensionLabelTextSize ?? (_dimensionLabelTextSize = CreateLengthIterator(() => Facade, () => Strings.Dimension_Labels, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("DimensionLabelTextSize"), 0.001, 100, 0.01));
         }
      }

      [Refreshable]
      public ScaleIterator PlaneDisplaySize
      {
         get
         {
            // The range is 0.01 to 100, with steps of 0.1; from 1.0, one step up gives 1.1.
            return _planeDisplaySize ?? (_planeDisplaySize = CreateScaleIterator(() => Facade, () => Strings.Planes_Scale_, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("PlaneDisplaySize"), 0.01, 100, 0.1));
         }
      }

      [Refreshable]
      public LengthIterator FrameDisplaySize
      {
         // The range is 0.05 to 100, with steps of 0.5.
         get { return _frameDisplaySize ?? (_frameDisplaySize = CreateLengthIterator(() => Facade, () => Strings.Frame_Size, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("FrameDisplaySize"), 0.05, 100, 0.5)); }
      }

      [Refreshable]
      public LengthIterator VectorLabelTextSize
      {
         get
         {
            // Narrower than the dimension labels: the range is 0.001 to 5, with the same 0.01
            // step.
            return _vectorLabelTextSize ?? (_vectorLabelTextSize = CreateLengthIterator(() => Facade, () => Strings.Vector_Labels, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("VectorLabelTextSize"), 0.001, 5, 0.01));
         }
      }

      [Refreshable]
      public UnitlessIterator PointLabelTextSize
      {
         get
         {
            // A unitless size from 2 to 50, in half steps; Callouts below uses the same bounds.
            return _pointLabelTextSize ?? (_pointLabelTextSize = CreateUnitlessIterator(() => Facade, () => Strings.Point_Labels, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("PointLabelTextSize"), 2, 50, 0.5));
         }
      }

      [Refreshable]
      public UnitlessIterator CalloutTextSize
      {
         get { return _calloutTextSize ?? (_calloutTextSize = CreateUnitlessIterator(() => Facade, () => Strings.Callouts, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("CalloutTextSize"), 2, 50, 0.5)); }
      }
      #endregion Rendering

      #region FEATURE EXTRACTION SETTINGS

      [Refreshable]
      public LengthIterator FeatureFitTolerance
      {
         get
         {
            // The range is 0 to 5 with steps of 0.05, so the full span is 100 steps.
            return _featureFitTolerance ?? (_featureFitTolerance = CreateLengthIterator(() => Facade, () => Strings.Geometry_Fit, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("FeatureFitTolerance"), 0, 5, 0.05));
         }
      }

      [Refreshable]
      public LengthIterator AlignmentTolerance
      {
         // Uses the helper's default range of 0 to 5 and default step of 0.005.
         get { return _alignmentTolerance ?? (_alignmentTolerance = CreateLengthIterator(() => Facade, () => Strings.Alignment, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("AlignmentTolerance"), 0, 5, 0.005)); }
      }

      [Refreshable]
      public LengthIterator CriteriaToleranceLength
      {
         get
         {
            // double.MaxValue as the maximum leaves the top effectively open, so only the zero
            // floor limits entry.
            return _criteriaToleranceLength ?? (_criteriaToleranceLength = CreateLengthIterator(() => Facade, () => Strings.LengthCriteria, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("CriteriaToleranceLength"), 0, double.MaxValue, 0.005));
         }
      }

      [Refreshable]
      public LengthIterator CriteriaToleranceAngle
      {
         get { return _criteriaToleranceAngle ?? (_criteriaToleranceAngle = CreateLengthIterator(() => Facade, () => Strings.AngleCriteria, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("CriteriaToleranceAngle"), 0, double.MaxValue, 0.005)); }
      }

      [Refreshable]
      public LengthIterator DriftCheckTolerance
      {
         get { return _driftCheckTolerance ?? (_driftCheckTolerance = CreateLengthIterator(() => Facade, () => Strings.Drift_Check, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("DriftCheckTolerance"), 0, 5, 0.005)); }
      }

      [Refreshable]
      public LengthIterator AutoMeasureTolerance
      {
         get { return _autoMeasureTolerance ?? (_autoMeasureTolerance = CreateLengthIterator(() => Facade, () => Strings.Automeasure, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("AutoMeasureTolerance"), 0, 5, 0.005)); }
      }

      [Refreshable]
      public LengthIterator CloudFeatureExtractionTolerance
      {
         get
         {
            return _cloudFeatureExtractionTolerance ?? (_cloudFeatureExtractionTolerance = CreateLengthIterator(() => Facade, () => Strings.CloudFeatureExtraction, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("CloudFeatureExtractionTolerance"), 0, 5, 0.005));
         }
      }

      [Refreshable]
      public ScaleIterator CloudPointSizeMultiplier
      {
         // A scale multiplier with a zero floor, no practical ceiling and steps of 0.5.
         get { return _cloudPointSizeMultiplier ?? (_cloudPointSizeMultiplier = CreateScaleIterator(() => Facade, () => Strings.Cloud_Points_Scale, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("CloudPointSizeMultiplier"), 0, double.MaxValue, 0.5)); }
      }

      [Refreshable]
      public ColorBindable DefaultCadBackfaceColor
      {
         get
         {
            // Built like MakeInitialColorBindable, with a check box that is always false and
            // hidden, but its handler writes the CAD back-face colour and redraws only
            // CadToyViewModel toys.
            if (_defaultCadBackfaceColor == null)
            {
               var colorValue = new ColorValue(false, () => Strings.Dimensions)
               {
                  DataSource = () => Settings.DefaultColors.CadBackFaceColor
               };
               // Assigned after construction because the handler reads colorValue.BuildingValue;
               // C# does not let a local be referenced inside its own object initializer.
               colorValue.OnUserChanged = () =>
               {
                  Settings.DefaultColors.CadBackFaceColor = colorValue.BuildingValue;
                  var toys = Facade.AllToyViewModelsOfType<CadToyViewModel>();
                  Facade.RequestGraphicsUpdateForObjects(toys);
                  return null;
               };
               _defaultCadBackfaceColor = new ColorBindable(colorValue, new BoolValue(() => string.Empty) { DataSource = () => false, VisibilityCheck = () => false });
            }

            return _defaultCadBackfaceColor;
         }
      }

      [Refreshable]
      public LengthValue SewingTolerance
      {
         get
         {
            return _sewingTolerance ?? (_sewingTolerance = new LengthValue(() => Facade, () => Strings.Sewing_Tolerance)
            {
               DataSource = () => Settings.SewingTolerance,
               OnUserChanged = () =>
               {
                  // Reads the backing field rather than a local, which is legal in the initializer
                  // and is set by the time a user edit fires. No MinValue or MaxValue is set,
                  // unlike the iterator-based tolerances.
                  Settings.SewingTolerance = _sewingTolerance.BuildingValue;
                  return null;
               }
            });
         }
      }

      [Refreshable]
      public LengthIterator GeomExtractTolerance
      {
         // The settings member edited here is named GeomExtractMaxTol, not after this property; it
         // steps up from 0 by 0.0025.
         get { return _geomExtractTolerance ?? (_geomExtractTolerance = CreateLengthIterator(() => Facade, () => Strings.Max_Tolerance, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("GeomExtractMaxTol"), 0, double.MaxValue, 0.0025)); }
      }

      [Refreshable]
      public LengthIterator AutoFeatureJumpTolerance
      {
         // Steps by 0.25 from a zero floor.
         get { return _autoFeatureJumpTolerance ?? (_autoFeatureJumpTolerance = CreateLengthIterator(() => Facade, () => Strings.Tolerance, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("AutoFeatureJumpTolerance"), 0, double.MaxValue, 0.25)); }
      }

      [Refreshable]
      public LengthIterator DefaultVoxelSize
      {
         // Edits the settings member named VoxelSize, with a floor of 0.001 and steps of 0.01.
         get { return _defaultVoxelSize ?? (_defaultVoxelSize = CreateLengthIterator(() => Facade, () => Strings.Tolerance, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("VoxelSize"), 0.0010, double.MaxValue, 0.01)); }
      }

      [Refreshable]
      public BoolValue VoxelizeScanPasses
      {
         get
         {
            if (_voxelizeScanPasses == null)
            {
               _voxelizeScanPasses = new BoolValue(() => Strings.Voxelize_Scan_Passes)
               {
                  DataSource = () => Settings.VoxelizeScanPasses,
                  OnUserChanged = () =>
                  {
                     // After writing the flag, it refreshes ScanPassVoxelSize, whose EnabledCheck
                     // reads this BuildingValue; without the refresh, the size field would keep
                     // its earlier enabled state.
                     Settings.VoxelizeScanPasses = _voxelizeScanPasses.BuildingValue;
                     ScanPassVoxelSize.ProcessorRefresh();
                     return null;
                  },
               };
            }

            return _voxelizeScanPasses;
         }
      }

      [Refreshable]
      public LengthIterator ScanPassVoxelSize
      {
         get
         {
            if (_scanPassVoxelSize == null)
            {
               _scanPassVoxelSize = CreateLengthIterator(() => Facade, () => Strings.Size, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("ScanPassVoxelSize"), 0.0001, double.MaxValue, 0.01);
               // The enabled check is attached after creation because CreateLengthIterator takes
               // no parameter for it; the lambda builds VoxelizeScanPasses lazily if that value
               // has not been read yet.
               _scanPassVoxelSize.DisplayProperty.EnabledCheck = () => VoxelizeScanPasses.BuildingValue;
            }

            return _scanPassVoxelSize;
         }
      }

      [Refreshable]
      public LengthIterator QuantizeToNearest
      {
         // Steps by 0.125 from zero, so three steps up give 0.375.
         get { return _quantizeToNearest ?? (_quantizeToNearest = CreateLengthIterator(() => Facade, () => Strings.When_creating_nominal_features_from_measured__round_values_to_the_nearest, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.GetPropOrField("QuantizeToNearest"), 0, double.MaxValue, 0.125)); }
      }

      /// <summary>
      /// Walks from Facade through the main graphics view model and pane to GPUName with no null
      /// checks, so it needs the facade and a graphics pane when it is read.
      /// </summary>
      public string GPU { get { return Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.GPUName; } }
      #endregion FEATURE EXTRACTION SETTINGS

      #region Tables

      [Refreshable]
      public IntValue MaxRowsPerTable
      {
         get
         {
            // Entry is limited to 10 through 1000 rows, and the label is left empty.
            return _maxRowsPerTable ?? (_maxRowsPerTable = new IntValue(() => Facade, () => String.Empty)
            {
               DataSource = () => Settings.MaxRowsPerTable,
               OnUserChanged = () =>
               {
                  Settings.MaxRowsPerTable = _maxRowsPerTable.BuildingValue;
                  return null;
               },
               MinValue = 10,
               MaxValue = 1000,
            });
         }
      }

      #endregion Tables

      #endregion VIEWS

      #region Methods

      /// <summary>
      /// Shared by both cancel paths. Each profile whose ResetInitialState ran in the constructor
      /// gets its OnCancel here, and the two sub-views get the CancelEdit that matches
      /// PreviewShow's BeginEdit.
      /// </summary>
      private void DoCancelThings()
      {
         // Rollback Changes on Settings

         Settings.OnCancel();

         // The default colours live in their own object, so they need their own rollback before
         // toys are redrawn with the restored values.
         Settings.DefaultColors.OnCancel();

         //Forces GraphicsPaneViewModel to refresh with changed settings
         var refreshToys = Facade.AllToyViewModelsOfType<IToyViewModel>();
         Facade.RequestGraphicsUpdateForObjects(refreshToys);

         // Cultural Options
         CultureSettings.OnCancel();

         //GD&T Options
         OverwriteSettingsProfile<GDTSettings>.Instance.OnCancel();

         // Each measurement-count limit rolls back on its own, matching the ResetInitialState call
         // made on each limit in the constructor.
         Settings.MeasurementCountLimits.LimitSettings.ForEach(c => c.OnCancel());

         // Both sub-views were created from Facade's profiles, so the facade must still be set
         // when cancelling.
         CurrentUnitsOptionsVm.CancelEdit();
         CurrentGDTOptionsVm.CancelEdit();
      }

      #endregion Methods

      #region Commands

      public ICommand OnCancel
      {
         get
         {
            // A new DelegateCommand is built each time the property is read; it rolls back and
            // then closes the window.
            return new DelegateCommand(delegate
            {
               DoCancelThings();
               ForceClose();
            });
         }
      }

      public override void OnUserCanceled()
      {
         // Handles cancellation that arrives through the base view's own path instead of the
         // OnCancel command; rollback runs before the base handling.
         DoCancelThings();
         base.OnUserCanceled();
      }

      public ICommand OnRestoreDefaults
      {
         get
         {
            return new DelegateCommand(delegate
            {
               // Resets every profile the dialog edits, then refreshes the colour list and this
               // view model so that the shown values match. It then redraws all toys and saves the
               // application settings straight away, and the dialog stays open.
               Settings.LoadDefaults();
               OverwriteSettingsProfile<GDTSettings>.Instance.RestoreDefaults();
               CultureSettings.LoadDefaults();
               Facade.Settings.UnitsProfile.RestoreDefaults();
               Facade.Settings.GDTProfile.RestoreDefaults();

               InitialColorBindables.ForEach(b => Facade.RequestRefresh(b));
               ProcessorRefresh();

               var refreshToys = Facade.AllToyViewModelsOfType<IToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(refreshToys);

               ApplicationSettings.Save();
            });
         }
      }

      public ICommand OnDeleteAllSettings
      {
         get
         {
            return new DelegateCommand(async () =>
            {
               // The message box service is resolved when the command runs. Yes is the default
               // button, with y and n as shortcuts, and any answer other than Yes does nothing.
               var result = Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox
               {
                  Title = Strings.Delete_All_Settings,
                  Header = Strings.Confirm_Delete_All_Settings,
                  Message = Strings.App_Will_Restart,
                  IconResource = "ExclamationIcon",
                  MiddleButton = DialogButton.Yes,
                  RightButton = DialogButton.No,
                  DefaultButton = DialogButton.Yes,
                  MiddleButtonShortcut = 'y',
                  RightButtonShortcut = 'n',
               });

               if (result == DialogButton.Yes)
               {
                  var saveOrDiscardResult = await UnsavedChangesHelper.ShowDialog(Facade);

                  // A false result from the unsaved-changes dialog aborts before any file is
                  // touched.
                  if (!saveOrDiscardResult)
                  {
                     return;
                  }

                  await DeleteSettingsFiles();

                  var currentProcess = Process.GetCurrentProcess();
                  // Starts the application's resource assembly as a new process, passing this
                  // process's id as its only argument, and then closes the current instance.
                  Process.Start(new ProcessStartInfo(System.Windows.Application.ResourceAssembly.Location, currentProcess.Id.ToString()));

                  new CloseApplicationCommand().CloseTheApp();
               }
            });
         }
      }

      /// <summary>
      /// Deletes every file in the settings folder the settings are saved to whose name contains
      /// "Settings". Subfolders are not searched, and a missing folder is not an error. Any file
      /// that cannot be deleted throws and stops the rest of the loop, and nothing in this method
      /// catches it.
      /// </summary>
      private static async System.Threading.Tasks.Task DeleteSettingsFiles()
      {
         var settingsPath = GARSALIA.Core.Globals.SettingsFilePath;
         if (!Directory.Exists(settingsPath))
         {
            return;
         }

         // The pattern matches "Settings" anywhere in the file name, so ApplicationSettings.xml
         // and GDTSettings.bak would both be deleted.
         var settingsFiles = Directory
            .GetFiles(settingsPath, "*Settings*")
            .ToList();

         settingsFiles.ForEach(File.Delete);
      }

      public ICommand OnOk
      {
         get
         {
            // ApplicationSettings.Save is the only save call here, and no rollback runs before the
            // window closes.
            return new DelegateCommand(delegate
            {
               ApplicationSettings.Save();
               ForceClose();
            });
         }
      }

      #endregion Commands

      #region ViewBoss

      public override string Title => Strings.Application_Settings;

      public override bool Closing()
      {
         // The grouper exists only after PreviewShow has run, hence the null-conditional call;
         // every close that reaches Closing accepts it, whichever button caused it.
         _operationGrouper?.Accept(false, false);
         return base.Closing();
      }

      #endregion ViewBoss

      /// <summary>
      /// The project the options dialog works against, handed over before Show.
      /// </summary>
      public void SetFacade(IFacade facade) => Facade = facade;

      /// <summary>
      /// Runs before SetFacade can be called, so Facade is used here only inside lambdas that
      /// execute later.
      /// </summary>
      [ImportingConstructor]
      public ApplicationOptionsViewModel() : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true)
      {
         // Any AutosaveOptionChanged publication asks the facade to refresh the minutes stepper so
         // that its value and enabled state follow the settings; the payload is ignored.
         _autosaveSettingChangedToken = Aggregator.GetEvent<AutosaveOptionChanged>().Subscribe(value =>
         {
            Facade.RequestRefresh(AutoSaveMinutes);
         });

         // Each ResetInitialState call here has a matching OnCancel call in DoCancelThings.
         Settings.ResetInitialState();
         Settings.DefaultColors.ResetInitialState();

         //Form the set of initial colors settings to be available for reset
         InitialColorBindables = new List<ColorBindable>
         {
            MakeInitialColorBindable(() => Strings.Angular_Dimension, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.AngularDimensionColor, newColor =>
            {
               // Each entry writes one default colour and then redraws only toys of the matching
               // view-model type.
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.AngularDimensionColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<AngularDimensionToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.CAD, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CadToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CadToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<CadToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.GeneralSurfaces, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CadFeatureToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CadFeatureToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<CADFeatureToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Circle, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CircleToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CircleToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<CircleToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Cloud, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CloudToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CloudToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<CloudToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Cone, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.ConeToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.ConeToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<ConeToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Cylinder, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CylinderToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CylinderToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<CylinderToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Ellipse, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.EllipseToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.EllipseToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<EllipseToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Frame, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.FrameToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.FrameToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<FrameToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Linear_Dimension, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.LinearDimensionColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.LinearDimensionColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<LinearDimensionToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Line, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.LineToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.LineToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<LineToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Mesh, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.MeshToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.MeshToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<MeshToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Paraboloid, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.ParaboloidToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.ParaboloidToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<ParaboloidToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Plane, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PlaneToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PlaneToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<PlaneToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Point, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<PointToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Point_Group, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointGroupToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointGroupToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<PointToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Slot, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.SlotToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.SlotToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<SlotToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Sphere, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.SphereToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.SphereToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<SphereToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
            MakeInitialColorBindable(() => Strings.Torus, () => OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.TorusToyColor, newColor =>
            {
               OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.TorusToyColor = newColor;
               var toys = Facade.AllToyViewModelsOfType<TorusToyViewModel>();
               Facade.RequestGraphicsUpdateForObjects(toys);

               return null;
            }),
         };

         // Culture, GD&T and each measurement-count limit get the same starting-state capture as
         // the application settings above.
         CultureSettings.ResetInitialState();
         OverwriteSettingsProfile<GDTSettings>.Instance.ResetInitialState();
         Settings.MeasurementCountLimits.LimitSettings.ForEach(c => c.ResetInitialState());

         MeasurementCountSettingBindables = new List<MeasurementCountSettingBindable>();

         // Filled after the limits have recorded their initial state, one bindable for each limit,
         // in list order.
         Settings.MeasurementCountLimits.LimitSettings.ForEach(l => MeasurementCountSettingBindables.Add(new MeasurementCountSettingBindable(l)));
      }

      /// <summary>
      /// Pairs a colour editor with a check box that is always false and never visible, the form
      /// ColorBindable takes here. The caller's handler receives the colour being built, so each
      /// caller only decides where to store it and which toys to redraw.
      /// </summary>
      private ColorBindable MakeInitialColorBindable(Func<string> labelFunc, Func<Color> dataSource, Func<Color, ICommandBase> onUserChanged)
      {
         var colorValue = new ColorValue(false, labelFunc)
         {
            DataSource = dataSource
         };
         // Assigned after the initializer because the lambda needs colorValue itself.
         colorValue.OnUserChanged = () => onUserChanged(colorValue.BuildingValue);

         var colorCheckBox = new BoolValue(() => string.Empty)
         {
            DataSource = () => false,
            VisibilityCheck = () => false
         };

         return new ColorBindable(colorValue, colorCheckBox);
      }

      protected override void OnDispose()
      {
         // Releases the event subscription before base disposal.
         _autosaveSettingChangedToken.Dispose();
         base.OnDispose();
      }

      protected override Action PreviewShow
      {
         get
         {
            return () =>
            {
               // A new grouper is created on every show, replacing any earlier one; it is built
               // from Facade, so SetFacade must come first.
               _operationGrouper = new OperationGrouper(Facade, Strings.Application_Settings);
               CurrentUnitsOptionsVm.BeginEdit();
               CurrentGDTOptionsVm.BeginEdit();
            };
         }
      }

      /// <summary>
      /// Runs the base refresh first, then queues a refresh through Facade.RequestRefresh for each
      /// entry of both lists. The rounding pair is raised by hand because both values are computed
      /// from Settings.RoundingMode and have no cached bindable to refresh.
      /// </summary>
      public override void ProcessorRefresh()
      {
         base.ProcessorRefresh();

         MeasurementCountSettingBindables.ForEach(m => Facade.RequestRefresh(m));
         InitialColorBindables.ForEach(s => Facade.RequestRefresh(s));

         RaisePropertyChanged(nameof(RoundNearestEven));
         RaisePropertyChanged(nameof(RoundAwayFromZero));
      }

      #region --PRIVATE FIELDS

      /// <summary>
      /// Most fields below back the lazily created bindables above, and each stays null until its
      /// property is first read.
      /// </summary>
      private LengthIterator _criteriaToleranceLength;
      private LengthIterator _criteriaToleranceAngle;
      private ScaleIterator _cloudPointSizeMultiplier;
      private UnitlessIterator _calloutTextSize;
      private LengthValue _sewingTolerance;
      private LengthIterator _geomExtractTolerance;
      private LengthIterator _autoFeatureJumpTolerance;
      private LengthIterator _defaultVoxelSize;
      private LengthIterator _scanPassVoxelSize;
      private LengthIterator _quantizeToNearest;
      private LengthIterator _alignmentTolerance;
      private LengthIterator _featureFitTolerance;
      private LengthIterator _dimensionLabelTextSize;
      private ScaleIterator _planeDisplaySize;
      private LengthIterator _frameDisplaySize;
      private LengthIterator _vectorLabelTextSize;
      private UnitlessIterator _pointLabelTextSize;
      /// <summary>
      /// Holds default(Options) until the selector or code assigns a page.
      /// </summary>
      private Options _selectedOption;
      private LengthIterator _driftCheckTolerance;
      private LengthIterator _autoMeasureTolerance;
      private IntIterator _autoSaveMinutes;
      private LengthIterator _cloudFeatureExtractionTolerance;
      private SelectableValue<Options> _appOptions;
      private SelectableValue<ColorTheme> _colorThemes;
      private SelectableValue<DecimalSeparators> _decimalSeparators;
      private SelectableValue<ListSeparators> _listSeparators;
      private SelectableValue<System.Globalization.CultureInfo> _language;
      private SelectableValue<DigitGroupingSeparators> _digitGroupingSeparators;
      private SelectableValue<DateFormat> _dateFormat;
      private SamplingRMSOptions _samplingRMSOptions;
      /// <summary>
      /// Null until PreviewShow runs; Closing accepts it when it is present.
      /// </summary>
      private OperationGrouper _operationGrouper;
      private UnitsOptionsViewModel _currentUnitsOptionsVm;
      private GDTOptionsViewModel _currentGdtOptionsVm;

      private ToastSettingsBindable _toastSettingsBindable;
      private IntValue _maxRowsPerTable;
      private ColorBindable _defaultCadBackfaceColor;
      private BoolValue _voxelizeScanPasses;

      #endregion --PRIVATE FIELDS
   }
}
