/*
 * Holds the set of toys whose color bars one overlay shows, and keeps a UI-bound copy of that set
 * in step. On construction, the overlay seeds its set from the providers stored in the graphic
 * settings and registers itself with the facade's ColorBarManager. SetColorbarVis adds or removes
 * entries in both the local set and the settings set. Each change is mirrored into the observable
 * collection on the dispatcher. Disposal unregisters the overlay from the manager.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Facade;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Settings;
using UI.Injection;

namespace UI.BusinessLogic.Managers
{
    public class ColorBarOverlay : RefreshableVmBase, IColorBarOverlay
    {
        #region Fields

        public IFacade Facade { get; }

        /// <summary>
        /// This is the settings object's own set, not a copy, so adds and removes here change the
        /// stored visibility state for the whole application.
        /// </summary>
        private GarsaliaThreadSafeHashSet<Toy> GetProviders => _graphicSettings.VisibleColorbarProviders;

        #endregion Fields

        #region Properties

        public GarsaliaThreadSafeHashSet<ColorbarVisibilityInfo> VisibleColorbarProviders { get; } = new GarsaliaThreadSafeHashSet<ColorbarVisibilityInfo>();

        /// <summary>
        /// The UI-facing copy; it is only updated by SynchronizeUiCollection, never directly.
        /// </summary>
        public SafeObservableCollection<ColorbarVisibilityInfo> VisibleColorbarProvidersObservable { get; } = new SafeObservableCollection<ColorbarVisibilityInfo>
        {
            NeverOnUiThread = false
        };

        private readonly IGraphicSettings _graphicSettings;
        public bool ShowingAColorBar => VisibleColorbarProviders.Any();

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Requires facade to be the concrete Facade type, because registration with
        /// ColorBarManager casts to it.
        /// </summary>
        public ColorBarOverlay(IFacade facade, IGraphicSettings graphicSettings)
        {
            Facade = facade;
            _graphicSettings = graphicSettings;
            GetProviders.ForEach(provider =>
            {
                VisibleColorbarProviders.Add(new ColorbarVisibilityInfo(provider, facade));
            });

            SynchronizeUiCollection();
            ((UI.BusinessLogic.Facade.Facade)facade).ColorBarManager.AddColorBarOverlayManager(this);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Shows or hides the color bars of the given providers.
        /// </summary>
        /// <param name="colorSettingProviders"></param>
        /// <param name="isVisible"></param>
        /// <remarks>
        /// Adds or removes each <see cref="Toy"/> that provides colorization settings.
        /// </remarks>
        /// <returns>The providers that were removed.</returns>
        public List<Toy> SetColorbarVis(List<Toy> colorSettingProviders, bool isVisible)
        {
            // Collects only toys that this overlay actually stopped showing, so the caller can
            // later restore exactly those.
            var tempRemoved = new List<Toy>();
                foreach (var colorProvider in colorSettingProviders)
                {
                    // Toys whose wrapped view model does not provide colorization settings are
                    // skipped in both directions and never appear in the result.
                    if (Facade.WaitForToyToBeWrapped(colorProvider) is IProvideColorizationSettingsViewModel)
                    {
                        if (isVisible)
                        {
                            var info = new ColorbarVisibilityInfo(colorProvider, Facade);
                            // Entries compare equal by provider toy, so a new info for a toy
                            // already shown is equal to the existing one.
                            VisibleColorbarProviders.Add(info);
                            GetProviders.Add(colorProvider);
                        }
                        else
                        {
                            // Looks up the entry through its provider toy because the set holds
                            // info objects, not toys.
                            var removed = VisibleColorbarProviders.FirstOrDefault(info => info.ColorbarProvider.GetToy() == colorProvider);
                            if (removed != null)
                            {
                                VisibleColorbarProviders.Remove(removed);
                                GetProviders.Remove(colorProvider);

                                tempRemoved.Add(colorProvider);
                                // Disposing releases the info's visibility-event registration on
                                // the provider view model.
                                removed.Dispose();
                            }
                        }
                    }
                }                
            // Runs once after the whole batch, not per toy, even when nothing changed.
            SynchronizeUiCollection();
            return tempRemoved;
           
        }

        /// <summary>
        /// Gets whether the color bar of the given provider is shown.
        /// </summary>
        /// <param name="settingsProvider"></param>
        /// <returns>True if a visible color bar belongs to <paramref name="settingsProvider"/>.</returns>
        public bool IsColorbarVisible(Toy settingsProvider)
        {
            return VisibleColorbarProviders.Any(info => info.ColorbarProvider.GetToy() == settingsProvider);
        }

        private void SynchronizeUiCollection()
        {
            // Runs asynchronously on the dispatcher. The ToList snapshot is taken when the action
            // runs, so changes made before then are included.
            GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
            {
                VisibleColorbarProvidersObservable.Synchronize(VisibleColorbarProviders.ToList());
            }));
            // Raised immediately, which can be before the observable collection has caught up.
            RaisePropertyChanged(nameof(ShowingAColorBar));
        }

        protected override void OnDispose()
        {
            ((UI.BusinessLogic.Facade.Facade)Facade).ColorBarManager.RemoveColorBarOverlayManager(this);
            base.OnDispose();
        }

        #endregion Methods
    }
}
