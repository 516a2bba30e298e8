/*
 * Calculates a thermal-expansion scale factor for an instrument and applies it. The user picks a
 * material, whose coefficient comes from a fixed table or a custom value, plus reference and
 * measurement temperatures. The factor is 1 − CTE × (actual − reference). Edits are returned as
 * SetPropertyOrFieldCommand objects that write the backing fields by name, and the callback given
 * to the OperationGrouper refreshes the scale factor and CTE displays. OnApply sets the instrument
 * scale through the grouper, copies the inputs into the instrument's CalculatorSetting and accepts
 * the group, while OnCancel restores the previous setting and cancels the grouped changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public class ScaleCTEViewModel : ViewBoss
    {
        public override string Title => Strings.Scale_Factor_Calculator;

        private InstrumentToyViewModel _vm;
        /// <summary>
        /// Captured before the constructor may replace a null setting, so it can be null; OnCancel
        /// writes it back unchanged.
        /// </summary>
        private readonly ScaleCalculatorSetting _previousScaleSetting;
        private readonly OperationGrouper _operationGrouper;

        /// <summary>
        /// These defaults apply only when the instrument has no stored calculator setting.
        /// </summary>
        private Materials _selectedMaterial = Materials.SteelAlloyA36;
        private double _referenceTemperature = 68;
        private double _actualTemperature = 68;
        /// <summary>
        /// Used only when the selected material is Custom; table materials take their coefficient
        /// from MaterialsCTE.
        /// </summary>
        private double _customCte = 0.000001;

        public ScaleCTEViewModel(IFacade facade, InstrumentToyViewModel vm) : base(new WindowParameters(null, true), null,
                true, facade: facade)
        {
            _vm = vm;
            _previousScaleSetting = vm.CalculatorSetting;
            // The callback notifies both the facade and bound views for the two derived displays,
            // since both are computed from fields that grouped commands change.
            _operationGrouper = new OperationGrouper(Facade, Strings.Set_Instrument_Scale, true, () =>
            {
                Facade?.RequestRefresh(ScaleFactorDisplay);
                Facade?.RequestRefresh(SelectedMaterialCTE);
                RaisePropertyChanged(nameof(ScaleFactorDisplay));
                RaisePropertyChanged(nameof(SelectedMaterialCTE));
            });
            // An existing setting seeds every input; otherwise a new ScaleCalculatorSetting is
            // attached to vm so OnApply has an object to write into.
            if (vm.CalculatorSetting != null)
            {
                _selectedMaterial = vm.CalculatorSetting.CTEMaterial;
                _referenceTemperature = vm.CalculatorSetting.ReferenceTemperature;
                _actualTemperature = vm.CalculatorSetting.ActualTemperature;
                _customCte = vm.CalculatorSetting.CustomCte;
            }
            else
                vm.CalculatorSetting = new ScaleCalculatorSetting();
        }

        private SelectableValue<Materials> _materialsDisplay;

        public SelectableValue<Materials> MaterialsDisplayDisplay
        {
            get
            {
                if (_materialsDisplay == null)
                {
                    // Lists every Materials value, so each non-Custom value must have an entry in
                    // MaterialsCTE, or the lookups in SelectedMaterialCTE and CalculateScaleFactor
                    // throw KeyNotFoundException.
                    var materialTypes = Enum.GetValues(typeof(Materials)).OfType<Materials>().ToList();
                    _materialsDisplay = new SelectableValue<Materials>(false,
                        () => materialTypes, () => _selectedMaterial,
                        () => Strings.Material)
                    {
                        OnUserChanged = () =>
                            new SetPropertyOrFieldCommand(Facade, this, nameof(_selectedMaterial), _materialsDisplay.BuildingValue),
                        NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate()
                    };
                }
                return _materialsDisplay;
            }
        }

        private TemperatureValue _referenceTemperatureDisplay;

        public TemperatureValue ReferenceTemperatureDisplay
        {
            get
            {
                if (_referenceTemperatureDisplay == null)
                {
                    _referenceTemperatureDisplay = new TemperatureValue(() => Facade, () => Strings.Reference_Temperature)
                    {
                        DataSource = () => _referenceTemperature,
                        CommandWhenChanged = value =>
                            new SetPropertyOrFieldCommand(Facade, this, nameof(_referenceTemperature), _referenceTemperatureDisplay.BuildingValue)
                    };
                }
                return _referenceTemperatureDisplay;
            }
        }

        private TemperatureValue _actualTemperatureDisplay;

        public TemperatureValue ActualTemperatureDisplay
        {
            get
            {
                if (_actualTemperatureDisplay == null)
                {
                    _actualTemperatureDisplay = new TemperatureValue(() => Facade, () => Strings.Measurement_Temperature)
                    {
                        DataSource = () => _actualTemperature,
                        CommandWhenChanged = value =>
                            new SetPropertyOrFieldCommand(Facade, this, nameof(_actualTemperature), _actualTemperatureDisplay.BuildingValue)
                    };
                }
                return _actualTemperatureDisplay;
            }
        }

        private UnitlessValue _scaleFactorDisplay;

        public UnitlessValue ScaleFactorDisplay
        {
            get
            {
                if (_scaleFactorDisplay == null)
                {
                    // DataSource is the CalculateScaleFactor method itself, so the factor is
                    // recomputed from the current fields each time the display reads it.
                    _scaleFactorDisplay = new UnitlessValue(() => Facade, () => Strings.Calculated_Scale,
                        lengthPrecision: -1)
                    {
                        DataSource = CalculateScaleFactor
                    };
                }
                return _scaleFactorDisplay;
            }
        }

        private UnitlessValue _selectedMaterialCTE;

        /// <summary>
        /// Coefficients of linear expansion keyed by material, treated by SelectedMaterialCTE as
        /// per degree of the building temperature unit. Every lookup in this class resolves Custom
        /// to _customCte instead.
        /// </summary>
        private static readonly Dictionary<Materials, double> MaterialsCTE = new Dictionary<Materials, double>()
        {
            {Materials.Custom, 0},
            {Materials.AluminumAlloy356Pt0, 0.0000119},
            {Materials.AluminumAlloy1100, 0.0000131},
            {Materials.AluminumAlloy2011, 0.0000128},
            {Materials.AluminumAlloy2024, 0.0000127},
            {Materials.AluminumAlloy5086, 0.0000132},
            {Materials.AluminumAlloy6061, 0.0000131},
            {Materials.AluminumAlloy7075, 0.000013},
            {Materials.CastAluminum, 0.0000133},
            {Materials.CastIron, 0.0000067},
            {Materials.Concrete, 0.0000055},
            {Materials.CopperC11000, 0.0000094},
            {Materials.CopperC17200, 0.0000093},
            {Materials.CopperC22000, 0.0000102},
            {Materials.CopperC23000, 0.0000104},
            {Materials.CopperC26000, 0.0000111},
            {Materials.CopperC27000, 0.0000113},
            {Materials.CopperC36000, 0.0000114},
            {Materials.CopperC51000, 0.0000099},
            {Materials.CopperC62300, 0.000009},
            {Materials.CopperC71500, 0.000009},
            {Materials.CopperC93200, 0.00001},
            {Materials.Fiberglass, 0.000007},
            {Materials.Glass, 0.0000044},
            {Materials.Granite, 0.000004},
            {Materials.GraphiteAeroCarbonFiber, 0.0000005},
            {Materials.GraphiteCommCarbonFiber, 0.0000015},
            {Materials.Inconel625, 0.0000071},
            {Materials.Inconel718, 0.0000072},
            {Materials.Invar, 0.000001},
            {Materials.Kirksite, 0.0000154},
            {Materials.Kovar, 0.0000028},
            {Materials.MagnesiumAlloyAz31B, 0.0000144},
            {Materials.MonelAlloy, 0.0000077},
            {Materials.Nickel200, 0.0000074},
            {Materials.Nylon, 0.000045},
            {Materials.PhosphorBronzeColdRolled, 0.0000099},
            {Materials.PhosphorBronzeSpringTemper, 0.0000102},
            {Materials.Polystyrene, 0.00004},
            {Materials.Ren350Blue, 0.0000417},
            {Materials.Ren450Brown, 0.000036},
            {Materials.Ren460Brown, 0.0000299},
            {Materials.Ren470LtGray, 0.0000227},
            {Materials.Ren540LtGray, 0.000023},
            {Materials.Ren550Cream, 0.0000275},
            {Materials.Ren560White, 0.0000159},
            {Materials.Rubber, 0.00009},
            {Materials.StainlessAlloy304, 0.0000096},
            {Materials.StainlessAlloy316, 0.0000088},
            {Materials.StainlessAlloy405, 0.000006},
            {Materials.StainlessAlloy440A, 0.0000057},
            {Materials.StainlessAlloy177Ph, 0.0000061},
            {Materials.SteelAlloyA36, 0.0000065},
            {Materials.SteelAlloy1020, 0.0000065},
            {Materials.SteelAlloy1040, 0.0000063},
            {Materials.SteelAlloy4140, 0.0000068},
            {Materials.SteelAlloy4340, 0.0000068},
            {Materials.Timber, 0.0000021},
            {Materials.TitaniumAlloyPure, 0.0000048},
            {Materials.TitaniumAlloyTi5Al25Sn, 0.0000052},
            {Materials.TitaniumAlloyTi6Al4V, 0.0000048},
            {Materials.TitaniumAlloyTi8Mn, 0.000006},
            {Materials.YellowBrass, 0.0000113},
            {Materials.ZerodurEc2, 0.00000005},
            {Materials.Zinc, 0.000015},
        };


        public UnitlessValue SelectedMaterialCTE
        {
            get
            {
                if (_selectedMaterialCTE == null)
                {
                    _selectedMaterialCTE = new UnitlessValue(() => Facade, () => Strings.Cte_, lengthPrecision: 8)
                    {
                        EnabledCheck = () => _selectedMaterial == Materials.Custom,
                        DataSource = () =>
                        {
                            var cte = _selectedMaterial == Materials.Custom ? _customCte : MaterialsCTE[_selectedMaterial];
                            var temperatureUnit = Facade.Building.Converter.BuildingUnits.TemperatureUnits;
                            var displayUnit = Facade.Settings.UnitsProfile.TemperatureUnits;
                            // bufferTemp is the size of one display degree in building degrees,
                            // and subtracting the converted zero removes the offset between
                            // scales. With display Celsius and building Fahrenheit it is 33.8 − 32
                            // = 1.8, so a stored 0.0000065 is shown as 0.0000117.
                            var bufferTemp = UnitOfTemperature.Convert(1, displayUnit, temperatureUnit) - UnitOfTemperature.Convert(0, displayUnit, temperatureUnit);
                            return cte * bufferTemp;
                        },
                        MinValue = 1E-09,
                        MaxValue = 0.01,
                        OnUserChanged = () =>
                        {
                            var temperatureUnit = Facade.Building.Converter.BuildingUnits.TemperatureUnits;
                            var displayUnit = Facade.Settings.UnitsProfile.TemperatureUnits;
                            // The inverse of the DataSource conversion: one building degree in
                            // display degrees, 1/1.8 in that example, turns 0.0000117 entered per
                            // display degree back into 0.0000065 before it is stored in
                            // _customCte.
                            var bufferTemp = UnitOfTemperature.Convert(1, temperatureUnit, displayUnit) - UnitOfTemperature.Convert(0, temperatureUnit, displayUnit);
                            return new SetPropertyOrFieldCommand(Facade, this, nameof(_customCte),
                                _selectedMaterialCTE.BuildingValue * bufferTemp);
                        }
                    };
                }

                return _selectedMaterialCTE;
            }
        }

        /// <summary>
        /// Unit label for the CTE field, built from the display temperature unit's localized name;
        /// OnCultureChanged re-raises it.
        /// </summary>
        public string TemperatureUnit => "1/°" + EnumHelper.GetLocalizationKey(Facade.Settings.UnitsProfile.TemperatureUnits, true).Translate();

        public System.Windows.Input.ICommand OnApply => new DelegateCommand(async () =>
        {
            // The scale comes from the factor display's BuildingValue at the time of the click,
            // applied to this instrument's toy only.
            var command = new SetInstrumentScaleCommand(Facade, _vm.Toy.YieldList(), _scaleFactorDisplay.BuildingValue);
            await _operationGrouper.Do(command);
            // The settings are written after the grouped command runs. CustomCte is overwritten
            // only for Custom, so a stored custom value survives choosing a table material.
            _vm.CalculatorSetting.CTEMaterial = _selectedMaterial;
            _vm.CalculatorSetting.ReferenceTemperature = _referenceTemperature;
            _vm.CalculatorSetting.ActualTemperature = _actualTemperature;
            if (_selectedMaterial == Materials.Custom)
                _vm.CalculatorSetting.CustomCte = _customCte;
            // Accept commits the grouped changes before the window closes.
            await _operationGrouper.Accept();
            ForceClose();
        });

        private double? CalculateScaleFactor()
        {
            var currentCte = _selectedMaterial == Materials.Custom ? _customCte : MaterialsCTE[_selectedMaterial];
            // For example, SteelAlloyA36 (0.0000065) with reference 68 and actual 78 gives 1 −
            // 0.0000065 × 10 = 0.999935. An actual temperature below the reference gives a factor
            // above 1, equal temperatures give exactly 1, and this path never returns null.
            return 1 - currentCte * (_actualTemperature - _referenceTemperature);
        }

        public System.Windows.Input.ICommand OnCancel => new DelegateCommand(async () =>
        {
            // Restores the setting object captured at construction, which may be null, before the
            // grouped changes are undone.
            _vm.CalculatorSetting = _previousScaleSetting;
            await _operationGrouper.CancelChanges();
            ForceClose();
        });

        public override bool Closing()
        {
            // Releases the strong reference created by the OnApply command.
            _vm = null;

            return base.Closing();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // Force to update temperature unit.
            RaisePropertyChanged(nameof(TemperatureUnit));
        }
    }
}
