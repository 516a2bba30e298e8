/*
 * Tracks the live color bar overlays and hides or restores the color bars of a set of toys across
 * all of them. RemoveToysToColorBarOverlays hides the toys in every overlay and records which
 * overlay actually dropped which toy. Feeding that record to AddToysToColorBarOverlays later shows
 * those toys again in the overlays that are still registered. Both passes hold the list's own lock
 * while iterating.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.Data.Data;

namespace UI.BusinessLogic.Managers
{
    public class ColorBarManager
    {
        /// <summary>
        /// Overlays add themselves here when constructed and remove themselves when disposed.
        /// </summary>
        private GarsaliaThreadSafeList<ColorBarOverlay> ActiveColorBarOverlays { get; } = new GarsaliaThreadSafeList<ColorBarOverlay>();
        #region Colorbar Overlays

        public void AddColorBarOverlayManager(ColorBarOverlay colorBarOverlay)
        {
            ActiveColorBarOverlays.Add(colorBarOverlay);
        }

        public void RemoveColorBarOverlayManager(ColorBarOverlay colorBarOverlay)
        {
            ActiveColorBarOverlays.Remove(colorBarOverlay);
        }

        /// <summary>
        /// Each registered overlay gets an entry, even when it removed nothing; in that case its
        /// list is empty.
        /// </summary>
        public Dictionary<IColorBarOverlay, List<Toy>> RemoveToysToColorBarOverlays(List<Toy> toysBeingRemoved)
        {
            var removedToys = new Dictionary<IColorBarOverlay, List<Toy>>();
            lock (ActiveColorBarOverlays.GetLockObject())
            {
                foreach (var singleColorBar in ActiveColorBarOverlays)
                {
                    var removedToySet = singleColorBar.SetColorbarVis(toysBeingRemoved, false);
                    removedToys.Add(singleColorBar, removedToySet);
                }
            }

            return removedToys;
        }

        /// <summary>
        /// Expects the dictionary returned by RemoveToysToColorBarOverlays. Overlays registered
        /// since then have no entry, and overlays unregistered since then are not visited, so
        /// neither of them changes.
        /// </summary>
        public void AddToysToColorBarOverlays(Dictionary<IColorBarOverlay, List<Toy>> toysBeingAdded)
        {
            lock (ActiveColorBarOverlays.GetLockObject())
            {
                foreach (var singleColorBar in ActiveColorBarOverlays)
                {
                    toysBeingAdded.TryGetValue(singleColorBar, out var addedToySet);
                    if (addedToySet != null && addedToySet.Any())
                    {
                        singleColorBar.SetColorbarVis(addedToySet, true);
                    }
                }
            }
        }

        #endregion
    }
}
