/*
 * Lets the user build an import format as an ordered list of ImportField values and store it in
 * the import settings. Every field starts in AvailableFields, and the add and remove commands move
 * ImportFieldValue instances between AvailableFields and UsedFields. Ignored is copied rather than
 * moved, so it can appear any number of times. Each move asks the Facade for a refresh. Save turns
 * UsedFields into a list of values, rejects it if an identical ordered list is already stored, and
 * otherwise appends and saves it before closing. InstrumentItem is a separate display wrapper that
 * pairs an instrument view model with a fallback name.
 */
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Composition;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Import;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Navigation.ViewModels
{
    /// <summary>
    /// Display wrapper for one instrument choice: it either wraps an instrument view model or, when
    /// the toy is null, carries only a name.
    /// </summary>
    public class InstrumentItem
    {
        private readonly BusinessLogic.ViewModels.Toys.InstrumentToyViewModelBase _instrument;
        private readonly string _name;
        public InstrumentItem(BusinessLogic.ViewModels.Toys.InstrumentToyViewModelBase toy, string name = null)
        {
            _name = name;
            _instrument = toy;
        }

        /// <summary>
        /// Uses the instrument's bindable name when an instrument is wrapped, and falls back to the
        /// given name only when the wrapped instrument is null.
        /// </summary>
        public string Description => _instrument?.Name.BindableText ?? _name;

        /// <summary>
        /// Null when no instrument is wrapped.
        /// </summary>
        public Instrument Toy => _instrument?.Toy;
    }


    [Export]
    public class ImportFormatEditorViewModel : ViewBoss
    {
        public ImportFormatEditorViewModel() : base(new WindowParameters())
        {
            // One entry per ImportField enum value, Ignored included, so the editor starts with
            // every field available and none used.
            AvailableFields = new ObservableCollection<ImportFieldValue>(((ImportField[])Enum.GetValues(typeof(ImportField))).Select((ImportField i) =>
            {
                return new ImportFieldValue(i);

            }));
            UsedFields = new ObservableCollection<ImportFieldValue>();
        }

        public ObservableCollection<ImportFieldValue> AvailableFields { get; set; }
        public ObservableCollection<ImportFieldValue> UsedFields { get; set; }
        public ICommand OnAddToUsedFields => new DelegateCommand<IList>(fields =>
                                            {
                                                // Copies the selection first so the loop runs over a
                                                // fixed snapshot while AvailableFields is being
                                                // changed.
                                                foreach (var i in fields.OfType<ImportFieldValue>().ToList())
                                                {
                                                    // Ignored is never moved: a new instance is added
                                                    // each time and the original stays available, so a
                                                    // format can skip several columns, e.g. [A, Ignored,
                                                    // Ignored, B].
                                                    if (i.Value == ImportField.Ignored)
                                                    {
                                                        UsedFields.Add(new ImportFieldValue(ImportField.Ignored));
                                                    }
                                                    else
                                                    {
                                                        // Other fields are moved, so each can appear in a
                                                        // format at most once.
                                                        UsedFields.Add(i);
                                                        AvailableFields.Remove(i);
                                                    }
                                                }

                                                Facade.RequestRefresh(this);

                                            });

        public ICommand OnRemoveFromUsedFields => new DelegateCommand<IEnumerable>(fields =>
                                                {
                                                    foreach (var i in fields.OfType<ImportFieldValue>().ToList())
                                                    {
                                                        // Removal matches by instance, because
                                                        // ImportFieldValue does not override equality.
                                                        // Ignored copies are simply dropped, because the
                                                        // original Ignored entry never left AvailableFields.
                                                        UsedFields.Remove(i);
                                                        if (i.Value != ImportField.Ignored)
                                                        {
                                                            // Returned fields go to the end of AvailableFields,
                                                            // so the initial enum order is not restored.
                                                            AvailableFields.Add(i);
                                                        }
                                                    }

                                                    Facade.RequestRefresh(this);

                                                });

        public ICommand OnRemoveOneFromUsedFields => new DelegateCommand<ImportFieldValue>(@field =>
                                                    {
                                                        // A null parameter does nothing and triggers no
                                                        // refresh.
                                                        if (@field != null)
                                                        {
                                                            UsedFields.Remove(@field);
                                                            if (@field.Value != ImportField.Ignored)
                                                            {
                                                                AvailableFields.Add(@field);
                                                            }

                                                            Facade.RequestRefresh(this);
                                                        }
                                                    });

        

        public ICommand OnSave => new DelegateCommand(() =>
                                  {
                                      // With no used fields nothing is stored, but the editor
                                      // still closes below.
                                      if (UsedFields.Any())
                                      {
                                          // A format is just the ordered field values, so position
                                          // matters.
                                          var newFormat = UsedFields.Select(u => u.Value).ToList();

                                          if (ImportSettings.Instance.ImportFormats.Any(f => SameFormat(f, newFormat)))
                                          {
                                              IoC.Current.Container.GetInstance<UI.Interfaces.IGarsaliaMessageBoxService>()
                                                 .ShowError(Strings.Duplicate_Format, Strings.Duplicate_Format, Strings.This_import_format_already_exists_);
                                              // On a duplicate the editor stays open, so the user
                                              // can change the order or the fields.
                                              return;
                                          }
                                          ImportSettings.Instance.ImportFormats.Add(newFormat);
                                          // The format is added to the shared settings instance
                                          // first; Save then persists it.
                                          ImportSettings.Save();
                                      }

                                      ForceClose();

                                  });

        

        public ICommand OnCancel => new DelegateCommand(() =>
                                {
                                    ForceClose();
                                });

        /// <summary>
        /// Order-sensitive equality: the counts must match and the values must be equal at each
        /// index. So [A, B] and [B, A] differ, while two [A, Ignored, B] lists match.
        /// </summary>
        private bool SameFormat(List<ImportField> list1, List<ImportField> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }
            else
            {
                for (int f = 0; f < list1.Count; f++)
                {
                    if (list1[f] != list2[f])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

    }

    /// <summary>
    /// Mutable wrapper around one ImportField, used as a list item. Identity, not value, decides
    /// which entry a collection removes.
    /// </summary>
    public class ImportFieldValue
    {
        public ImportFieldValue(ImportField value)
        {
            Value = value;
        }

        public ImportField Value { get; set; }
        /// <summary>
        /// Looked up and translated on every read, so it follows the current culture.
        /// </summary>
        public string Description => BusinessLogic.Helpers.EnumHelper.GetLocalizationKey(Value).Translate();

    }
}
