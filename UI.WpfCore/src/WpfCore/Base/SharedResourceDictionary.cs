using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace UI.WpfCore.Base
{
    /// <summary>
    /// In the <see cref="T:ResourceDictionary"/> designer-time environment, every instance of MergedDictionaries property
    /// is initialized to contain a default ResourceDictionary. Not sure why.
    /// This class clears that initialization every time it is declared in XAML.
    /// </summary>
    public class DesignTimeResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this collection exists when the
        /// reflection below installs it.
        /// </summary>
        private readonly ObservableCollection<ResourceDictionary> _noopMergedDictionaries =
            new NoopObservableCollection<ResourceDictionary>();

        /// <summary>
        /// Hide the ResourceDictionary._mergedDictionaries field by inserting our own fake ObservableCollection
        /// (the keyword <c>new</c> ssys "hide" not "replace", which is why reflection is used).
        /// Then MergedDictionaries will use our fake collection.
        /// </summary>
        public DesignTimeResourceDictionary()
        {
            // replace the Merged Dictionaries with our own empty collection
            FieldInfo field = typeof(ResourceDictionary).GetField("_mergedDictionaries",
                BindingFlags.NonPublic | BindingFlags.Instance);
            // If the private field is not found, the default merged dictionaries are kept.
            if (field != null)
            {
                field.SetValue(this, _noopMergedDictionaries);
            }
        }

        private class NoopObservableCollection<T> : ObservableCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
                // At runtime every insert is dropped, so merged dictionaries declared on this type
                // are ignored outside the designer.
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    base.InsertItem(index, item);
                }
            }
        }
    }

    /// <summary>
    /// Loads each Source Uri once and shares the loaded dictionary with every later instance that
    /// uses the same Uri.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// The static cache is shared by all instances and keyed by Uri.
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri _sourceUri;

        public new Uri Source
        {
            get
            {
                // Returns the Uri that was requested, not base.Source, which a cached instance
                // never sets.
                return _sourceUri;
            }
            set
            {
                _sourceUri = value;

                // A null Uri makes ContainsKey throw ArgumentNullException.
                if (!_sharedDictionaries.ContainsKey(value))
                {
                    base.Source = value;
                    // The first instance for a Uri loads the resources itself and becomes the
                    // shared copy.
                    _sharedDictionaries.Add(value, this);
                }
                else
                {
                    // Later instances merge the shared copy instead of parsing the Uri again.
                    this.MergedDictionaries.Add(_sharedDictionaries[value]);
                }
            }
        }
    }
}
