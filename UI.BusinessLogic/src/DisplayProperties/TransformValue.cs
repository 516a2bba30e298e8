/*
 * Backs a six-field editor for a transform: three translation entries (X, Y, Z) and three rotation
 * entries (rX, rY, rZ), numbered 1 to 6 in the property names. Each field has its own focus flag,
 * invalid flag, rejected-text slot and mixed-values flag, while DisplayValue and the error message
 * InvalidValueText are shared by all six. A BindableText setter parses the entry and passes it to
 * CheckForValidEntry, which builds a whole new transform with only that component replaced. The
 * setter then runs the ValidChange callback and calls UpdateValue only if every step passes; any
 * failure keeps the typed text and flags the field instead. OnRefresh pulls the current transform
 * from DataSource, and assigning DisplayValue makes all six texts re-read.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.CAD;
using System;
using GARSALIA.Geometry;
using JetBrains.Annotations;

namespace UI.BusinessLogic.DisplayProperties
{
    public class TransformValue : VectorValue<NTransform, DisplayTransform>
    {
        /// <summary>
        /// Last rejected entry for each field. That field's BindableText getter echoes it back
        /// while the field's invalid flag is set, so the user can correct what they typed. It is
        /// cleared whenever that field's focus changes.
        /// </summary>
        protected string _proposedValue1;
        protected string _proposedValue2;
        protected string _proposedValue3;
        protected string _proposedValue4;
        protected string _proposedValue5;
        protected string _proposedValue6;
        /// <summary>
        /// Focus flags for each field; field 1's flag backs the overridden HasFocus.
        /// </summary>
        private bool _hasFocus1;
        private bool _hasFocus2;
        private bool _hasFocus3;
        private bool _hasFocus4;
        private bool _hasFocus5;
        private bool _hasFocus6;
        /// <summary>
        /// Invalid flags for fields 2 to 6 only; field 1 uses the inherited DisplayValueIsInvalid.
        /// </summary>
        private bool _isInvalidValue2;
        private bool _isInvalidValue3;
        private bool _isInvalidValue4;
        private bool _isInvalidValue5;
        private bool _isInvalidValue6;

        /// <summary>
        /// showRotation is only stored in ShowRotation; every other argument is passed to the base
        /// constructor unchanged.
        /// </summary>
        public TransformValue([NotNull] Func<IFacade> facade, [NotNull] Func<string> label, [NotNull] DisplayPropertyTooltip tooltip,
            bool showRotation, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
            ShowRotation = showRotation;
        }

        #region Value entry fields

        public override bool HasFocus
        {
            get { return _hasFocus1; }

            set
            {
                // Setting the same value again does nothing, so repeated focus events don't wipe a
                // pending error.
                if (_hasFocus1 == value) { return; }

                // A focus change throws away any rejected text and clears this field's error along
                // with the shared InvalidValueText, so the field falls back to the stored value.
                // Raising BindableText makes the view switch between the raw value shown while
                // editing and the formatted value shown otherwise.
                _hasFocus1 = value;
                _proposedValue1 = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus");
                RaisePropertyChanged("BindableText");
            }
        }

        /// <summary>
        /// Focus for the Y translation field, reset as in HasFocus. Because InvalidValueText is
        /// shared, this also clears a message that another field may have set.
        /// </summary>
        public bool HasFocus2
        {
            get { return _hasFocus2; }

            set
            {
                if (_hasFocus2 == value) { return; }

                _hasFocus2 = value;
                _proposedValue2 = null;
                DisplayValueIsInvalid2 = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus2");
                RaisePropertyChanged("BindableText2");
            }
        }

        /// <summary>
        /// Focus for the Z translation field, reset as in HasFocus.
        /// </summary>
        public bool HasFocus3
        {
            get { return _hasFocus3; }

            set
            {
                if (_hasFocus3 == value) { return; }

                _hasFocus3 = value;
                _proposedValue3 = null;
                DisplayValueIsInvalid3 = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus3");
                RaisePropertyChanged("BindableText3");
            }
        }

        /// <summary>
        /// Focus for the rX rotation field, with the same reset as the translation fields.
        /// </summary>
        public bool HasFocus4
        {
            get { return _hasFocus4; }

            set
            {
                if (value == _hasFocus4) { return; }

                _hasFocus4 = value;
                _proposedValue4 = null;
                DisplayValueIsInvalid4 = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus4");
                RaisePropertyChanged("BindableText4");
            }
        }

        /// <summary>
        /// Focus for the rY rotation field, with the same reset.
        /// </summary>
        public bool HasFocus5
        {
            get { return _hasFocus5; }

            set
            {
                if (value == _hasFocus5) { return; }

                _hasFocus5 = value;
                _proposedValue5 = null;
                DisplayValueIsInvalid5 = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus5");
                RaisePropertyChanged("BindableText5");
            }
        }

        /// <summary>
        /// Focus for the rZ rotation field, with the same reset.
        /// </summary>
        public bool HasFocus6
        {
            get { return _hasFocus6; }

            set
            {
                if (value == _hasFocus6) { return; }

                _hasFocus6 = value;
                _proposedValue6 = null;
                DisplayValueIsInvalid6 = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus6");
                RaisePropertyChanged("BindableText6");
            }
        }

        /// <summary>
        /// Invalid flag for the Y field. It notifies only on a real change, and each BindableText
        /// getter reads its own flag to decide whether to echo the rejected text.
        /// </summary>
        public bool DisplayValueIsInvalid2
        {
            get { return _isInvalidValue2; }
            set
            {
                if (value != _isInvalidValue2)
                {
                    _isInvalidValue2 = value;
                    RaisePropertyChanged("DisplayValueIsInvalid2");
                }
            }
        }

        /// <summary>
        /// Invalid flag for the Z field, with the same change-only notification.
        /// </summary>
        public bool DisplayValueIsInvalid3
        {
            get { return _isInvalidValue3; }
            set
            {
                if (value != _isInvalidValue3)
                {
                    _isInvalidValue3 = value;
                    RaisePropertyChanged("DisplayValueIsInvalid3");
                }
            }
        }

        /// <summary>
        /// Invalid flag for the rX field. CheckForValidEntry reads all six flags together.
        /// </summary>
        public bool DisplayValueIsInvalid4
        {
            get { return _isInvalidValue4; }
            set
            {
                if (value != _isInvalidValue4)
                {
                    _isInvalidValue4 = value;
                    RaisePropertyChanged("DisplayValueIsInvalid4");
                }
            }
        }

        public bool DisplayValueIsInvalid5
        {
            get { return _isInvalidValue5; }
            set
            {
                if (value != _isInvalidValue5)
                {
                    _isInvalidValue5 = value;
                    RaisePropertyChanged("DisplayValueIsInvalid5");
                }
            }
        }

        public bool DisplayValueIsInvalid6
        {
            get { return _isInvalidValue6; }
            set
            {
                if (value != _isInvalidValue6)
                {
                    _isInvalidValue6 = value;
                    RaisePropertyChanged("DisplayValueIsInvalid6");
                }
            }
        }

        #endregion //Value entry fields

        /// <summary>
        /// Null when there is no display transform or it holds no inner value; otherwise the
        /// display transform is converted back through Converter.
        /// </summary>
        public override NTransform BuildingValue => DisplayValue?.Value != null ? Converter.ToBuilding(DisplayValue) : null;

        public override DisplayTransform DisplayValue
        {
            get { return _displayValue; }
            protected set
            {
                // A new transform can change any component, so all six texts are re-raised, not
                // just the field being edited.
                _displayValue = value;
                RaisePropertyChanged("BindableText");
                RaisePropertyChanged("BindableText2");
                RaisePropertyChanged("BindableText3");
                RaisePropertyChanged("BindableText4");
                RaisePropertyChanged("BindableText5");
                RaisePropertyChanged("BindableText6");
            }
        }

        /// <summary>
        /// Mixed-values flags for fields 2 to 6; field 1 uses the inherited
        /// RepresentsDifferentValues. They are plain auto-properties and raise no change
        /// notification themselves.
        /// </summary>
        public bool RepresentsDifferentValues2 { get; set; }

        /// <summary>
        /// Shows MultipleWatermark while the selection differs in this component, otherwise the
        /// shared null text.
        /// </summary>
        public virtual string WatermarkText2 => RepresentsDifferentValues2 ? MultipleWatermark : DisplayTypeBase.NullText;

        public bool RepresentsDifferentValues3 { get; set; }

        public virtual string WatermarkText3 => RepresentsDifferentValues3 ? MultipleWatermark : DisplayTypeBase.NullText;

        public bool RepresentsDifferentValues4 { get; set; }

        public virtual string WatermarkText4 => RepresentsDifferentValues4 ? MultipleWatermark : DisplayTypeBase.NullText;

        public bool RepresentsDifferentValues5 { get; set; }

        public virtual string WatermarkText5 => RepresentsDifferentValues5 ? MultipleWatermark : DisplayTypeBase.NullText;

        public bool RepresentsDifferentValues6 { get; set; }

        public virtual string WatermarkText6 => RepresentsDifferentValues6 ? MultipleWatermark : DisplayTypeBase.NullText;

        public override string BindableText
        {
            get
            {
                // The getter checks in a fixed order: mixed values first, then a rejected entry,
                // then the stored value. A rejected entry therefore never replaces the
                // multiple-values text.
                if (RepresentsDifferentValues)
                {
                    return HasFocus ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid)
                {
                    return _proposedValue1;
                }

                // While focused, the field shows the raw translation so the user edits the full
                // number. Unfocused, it shows the formatted DisplayValueX; both give null-safe
                // results when there is no transform.
                return HasFocus ? RawValueString(DisplayValue?.Value?.GetTranslationX()) : DisplayValue?.DisplayValueX;
            }

            set
            {
                // The entry is parsed as a length expression under the current units profile. On
                // failure, errorMessage becomes the shown message.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Length, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                // The X component is changed, and the angle component is None because this is a
                // translation edit.
                var newDisplayValue = CheckForValidEntry(entryAsDouble.Value, true, GARSALIA.Core.NVector.Component.X, GARSALIA.Core.NAngleVector.Component.None);

                // Null means the entry matches the stored X and no field is flagged, so nothing is
                // updated or run.
                if (newDisplayValue == null) { return; }

                var newBuildingValue = Converter.ToBuilding(newDisplayValue);
                // The caller's ValidChange hook sees the whole new transform. Any non-null text
                // rejects it, and the typed text stays on screen.
                InvalidValueText = ValidChange?.Invoke(newBuildingValue);
                if (InvalidValueText != null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                // The flag is cleared before UpdateValue so the getter stops echoing the rejected
                // text once the new value lands.
                UpdateValue(newDisplayValue, newBuildingValue);
            }
        }

        public override string BindableText2
        {
            get
            {
                if (RepresentsDifferentValues2)
                {
                    return HasFocus2 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid2)
                {
                    return _proposedValue2;
                }

                return HasFocus2 ? RawValueString(DisplayValue?.Value?.GetTranslationY()) : DisplayValue?.DisplayValueY;
            }

            set
            {
                // Same path as the BindableText setter, for the Y component.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Length, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(entryAsDouble.Value, true, GARSALIA.Core.NVector.Component.Y, GARSALIA.Core.NAngleVector.Component.None);

                if (newDisplayValue == null) { return; }

                var newBuildingValue = Converter.ToBuilding(newDisplayValue);
                InvalidValueText = ValidChange?.Invoke(newBuildingValue);
                if (InvalidValueText != null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    return;
                }

                DisplayValueIsInvalid2 = false;
                UpdateValue(newDisplayValue, newBuildingValue);
            }
        }

        public override string BindableText3
        {
            get
            {
                if (RepresentsDifferentValues3)
                {
                    return HasFocus3 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid3)
                {
                    return _proposedValue3;
                }

                return HasFocus3 ? RawValueString(DisplayValue?.Value?.GetTranslationZ()) : DisplayValue?.DisplayValueZ;
            }

            set
            {
                // Same path as the BindableText setter, for the Z component.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Length, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(entryAsDouble.Value, true, GARSALIA.Core.NVector.Component.Z, GARSALIA.Core.NAngleVector.Component.None);

                if (newDisplayValue == null) { return; }

                var newBuildingValue = Converter.ToBuilding(newDisplayValue);
                InvalidValueText = ValidChange?.Invoke(newBuildingValue);
                if (InvalidValueText != null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    return;
                }

                DisplayValueIsInvalid3 = false;
                UpdateValue(newDisplayValue, newBuildingValue);
            }
        }

        public virtual string BindableText4
        {
            get
            {
                if (RepresentsDifferentValues4)
                {
                    return HasFocus4 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid4)
                {
                    return _proposedValue4;
                }

                // The raw angle comes from the stored rX converted to display angle units. The
                // unfocused text comes from DisplayValueFixedAngleRx, which is given the
                // Converter.
                return HasFocus4 ? RawValueString(Converter.ToDisplayAngle(DisplayValue?.Value?.GetRotation().rX).Value) : DisplayValue?.DisplayValueFixedAngleRx(Converter);
            }

            set
            {
                // Rotation entries are parsed as angle expressions rather than lengths.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Angle, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue4 = value;
                    DisplayValueIsInvalid4 = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                // The parsed angle is turned into building units first. CheckForValidEntry then
                // writes and compares that converted angle against the stored rotation, unlike the
                // translation setters, which pass the parsed number directly.
                var newBuildingValue = Converter.ToBuilding(new DisplayAngle(entryAsDouble.Value, DisplayFormatter));
                var newDisplayValue = CheckForValidEntry(newBuildingValue, false, GARSALIA.Core.NVector.Component.None, GARSALIA.Core.NAngleVector.Component.RX);

                if (newDisplayValue == null) { return; }

                // The accepted display transform is converted again so that ValidChange and
                // UpdateValue receive the same building value.
                var newInternalValue = Converter.ToBuilding(newDisplayValue);
                InvalidValueText = ValidChange?.Invoke(newInternalValue);
                if (InvalidValueText != null)
                {
                    _proposedValue4 = value;
                    DisplayValueIsInvalid4 = true;
                    return;
                }

                DisplayValueIsInvalid4 = false;
                UpdateValue(newDisplayValue, newInternalValue);
            }
        }

        public virtual string BindableText5
        {
            get
            {
                if (RepresentsDifferentValues5)
                {
                    return HasFocus5 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid5)
                {
                    return _proposedValue5;
                }

                return HasFocus5 ? RawValueString(Converter.ToDisplayAngle(DisplayValue?.Value?.GetRotation().rY).Value) : DisplayValue?.DisplayValueFixedAngleRy(Converter);
            }

            set
            {
                // Same path as the BindableText4 setter, for rY.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Angle, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue5 = value;
                    DisplayValueIsInvalid5 = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                var newBuildingValue = Converter.ToBuilding(new DisplayAngle(entryAsDouble.Value, DisplayFormatter));
                var newDisplayValue = CheckForValidEntry(newBuildingValue, false, GARSALIA.Core.NVector.Component.None, GARSALIA.Core.NAngleVector.Component.RY);

                if (newDisplayValue == null) { return; }

                var newInternalValue = Converter.ToBuilding(newDisplayValue);
                InvalidValueText = ValidChange?.Invoke(newInternalValue);
                if (InvalidValueText != null)
                {
                    _proposedValue5 = value;
                    DisplayValueIsInvalid5 = true;
                    return;
                }

                DisplayValueIsInvalid5 = false;
                UpdateValue(newDisplayValue, newInternalValue);
            }
        }

        public virtual string BindableText6
        {
            get
            {
                if (RepresentsDifferentValues6)
                {
                    return HasFocus6 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid6)
                {
                    return _proposedValue6;
                }

                return HasFocus6 ? RawValueString(Converter.ToDisplayAngle(DisplayValue?.Value?.GetRotation().rZ).Value) : DisplayValue?.DisplayValueFixedAngleRz(Converter);
            }

            set
            {
                // Same path as the BindableText4 setter, for rZ.
                var entryAsDouble = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Angle, DisplayFormatter.UnitsProfile);
                if (!entryAsDouble.HasValue)
                {
                    _proposedValue6 = value;
                    DisplayValueIsInvalid6 = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                var newBuildingValue = Converter.ToBuilding(new DisplayAngle(entryAsDouble.Value, DisplayFormatter));
                var newDisplayValue = CheckForValidEntry(newBuildingValue, false, GARSALIA.Core.NVector.Component.None, GARSALIA.Core.NAngleVector.Component.RZ);

                if (newDisplayValue == null) { return; }

                var newInternalValue = Converter.ToBuilding(newDisplayValue);
                InvalidValueText = ValidChange?.Invoke(newInternalValue);
                if (InvalidValueText != null)
                {
                    _proposedValue6 = value;
                    DisplayValueIsInvalid6 = true;
                    return;
                }

                DisplayValueIsInvalid6 = false;
                UpdateValue(newDisplayValue, newInternalValue);
            }
        }

        /// <summary>
        /// Set once by the constructor; only this class and its subclasses can change it.
        /// </summary>
        public bool ShowRotation { get; protected set; }

        protected override void OnRefresh()
        {
            // The transform from DataSource goes through Converter, and assigning DisplayValue
            // raises all six texts.
            var relativeValue = DataSource();
            DisplayValue = Converter.ToDisplay(relativeValue);
            // The editor is read-only when there is no transform to show or the property was
            // created read-only.
            IsReadOnly = relativeValue == null || _trueReadOnly;

            base.OnRefresh();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();

            // After the base handling, the three angle texts are re-raised so they are formatted
            // again.
            RaisePropertyChanged("BindableText4");
            RaisePropertyChanged("BindableText5");
            RaisePropertyChanged("BindableText6");
        }
        
        /// <summary>
        /// Builds the transform that would result from changing one component, or returns null when
        /// the entry changes nothing. It reads DisplayValue.Value directly, so a transform must
        /// already be shown. Exactly one of transComponent and angComponent is used, chosen by
        /// isTranslationChange. Passing None for the chosen one throws ArgumentException.
        /// </summary>
        public DisplayTransform CheckForValidEntry(double parsedValue, bool isTranslationChange, GARSALIA.Core.NVector.Component transComponent, GARSALIA.Core.NAngleVector.Component angComponent)
        {
            double currentActualValue;

            GARSALIA.Core.NTransform newBuildingValue;

            // For a translation edit, a new transform is built from the current three angles, and
            // then the translation is set with one component replaced.
            if(isTranslationChange)
            {
                var newTranslation = DisplayValue.Value.GetTranslation();
                newTranslation.SetComponent(transComponent, parsedValue);
                var currentRot = DisplayValue.Value.GetRotation();
                newBuildingValue = new GARSALIA.Core.NTransform(currentRot.rX, currentRot.rY, currentRot.rZ);
                newBuildingValue.SetTranslation(newTranslation);

                // The current value of the edited component is fetched for the no-change test
                // below. A mixed field compares against NaN rather than any one stored number.
                switch (transComponent)
                {
                    case GARSALIA.Core.NVector.Component.X:
                        currentActualValue = RepresentsDifferentValues ? double.NaN : DisplayValue.Value.GetTranslationX();
                        break;

                    case GARSALIA.Core.NVector.Component.Y:
                        currentActualValue = RepresentsDifferentValues2 ? double.NaN : DisplayValue.Value.GetTranslationY();
                        break;

                    case GARSALIA.Core.NVector.Component.Z:
                        currentActualValue = RepresentsDifferentValues3 ? double.NaN : DisplayValue.Value.GetTranslationZ();
                        break;
                    default:
                        throw new ArgumentException();
                }
            }
            else
            {
                //angle changes
                var newRotation = DisplayValue.Value.GetRotation();
                // For an angle edit, one angle is replaced and the current translation is copied
                // onto the new transform.
                newRotation.SetComponent(angComponent, parsedValue);
                var currentTrans = DisplayValue.Value.GetTranslation();
                newBuildingValue = new GARSALIA.Core.NTransform(newRotation.rX, newRotation.rY, newRotation.rZ);
                newBuildingValue.SetTranslation(currentTrans);

                switch (angComponent)
                {
                    case GARSALIA.Core.NAngleVector.Component.RX:
                        currentActualValue = RepresentsDifferentValues4 ? double.NaN : DisplayValue.Value.GetRotation().rX;
                        break;

                    case GARSALIA.Core.NAngleVector.Component.RY:
                        currentActualValue = RepresentsDifferentValues5 ? double.NaN : DisplayValue.Value.GetRotation().rY;
                        break;

                    case GARSALIA.Core.NAngleVector.Component.RZ:
                        currentActualValue = RepresentsDifferentValues6 ? double.NaN : DisplayValue.Value.GetRotation().rZ;
                        break;
                    default:
                        throw new ArgumentException();
                }
            }

            // Example: with translation (1, 2, 3), typing 2 in the Y field returns null, while
            // typing 5 builds (1, 5, 3). If any field is flagged invalid, even an equal entry
            // produces a result, so retyping the stored value clears an error.
            if (!DisplayValueIsInvalid && !DisplayValueIsInvalid2 && !DisplayValueIsInvalid3 && !DisplayValueIsInvalid4 && !DisplayValueIsInvalid5 && !DisplayValueIsInvalid6 && parsedValue.IsEqualWithinTolerance(currentActualValue, 1e-14))
            {
                return null; // unchanged, user just pressed tab, or exited with valid data
            }

            //create a new displaytransform with this value
            var result = new DisplayTransform(newBuildingValue, DisplayFormatter);

            // The new display transform uses the current DisplayFormatter.
            return result;

        }
    }
}
