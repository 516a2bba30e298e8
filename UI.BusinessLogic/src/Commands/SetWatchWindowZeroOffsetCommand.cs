/*
 * Undoable command that sets the zero offset of one watch window component (X, Y, Z, Mag, R or
 * Theta) on the window's view model. Do reads and stores the current offset, then writes the new
 * one. Undo writes the stored value back, and Redo writes the new value again without re-reading.
 * Two private switches map the component to the matching view model property for reading and
 * writing, and the Description switch maps it to localized text. Each path ends with a
 * cosmetic-change notice on the watch window and no dirt sweep.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Changes the offset change of a single component for a watch window
    /// </summary>
    public class SetWatchWindowZeroOffsetCommand : CommandBase
    {
        private readonly WatchWindowToy _toyToUpdate;
        /// <summary>
        /// Nullable and written as given, so a null offset is stored on the view model as null.
        /// </summary>
        private readonly double? _newOffset;
        private readonly WatchWindowComponent _component;
        /// <summary>
        /// Captured only in Do; Redo leaves it alone, so every Undo restores the value seen by the
        /// first Do.
        /// </summary>
        private double? _oldOffset;

        /// <param name="newOffset">The double value for the new offset</param>
        /// <param name="component">The component of the watch window (x, y, z, mag, r, theta) to update</param>
        public SetWatchWindowZeroOffsetCommand(IFacade facade, WatchWindowToy wwToUpdate, double? newOffset, WatchWindowComponent component)
            : base(facade)
        {
            _toyToUpdate = wwToUpdate;
            _newOffset = newOffset;
            _component = component;
        }

        public override async Task Do()
        {
            // Each call waits for the toy's view model and casts it to WatchWindowToyViewModel,
            // where the offset properties are read and written.
            var toyVm = (WatchWindowToyViewModel)Facade.WaitForToyToBeWrapped(_toyToUpdate);
            _oldOffset = GetComponentOffsetValue(toyVm, _component);
            SetComponentOffsetValue(toyVm, _component, _newOffset);
            Facade.Building.OnToyCosmeticChange(_toyToUpdate);
        }

        public override async Task Undo()
        {
            var toyVm = (WatchWindowToyViewModel)Facade.WaitForToyToBeWrapped(_toyToUpdate);
            SetComponentOffsetValue(toyVm, _component, _oldOffset);
            Facade.Building.OnToyCosmeticChange(_toyToUpdate);
        }

        public override async Task Redo()
        {
            var toyVm = (WatchWindowToyViewModel)Facade.WaitForToyToBeWrapped(_toyToUpdate);
            SetComponentOffsetValue(toyVm, _component, _newOffset);
            Facade.Building.OnToyCosmeticChange(_toyToUpdate);
        }

        public override string Description
        {
            get
            {
                string componentText;
                switch (_component)
                {
                    case WatchWindowComponent.X:
                        componentText = Strings.X;
                        break;
                    case WatchWindowComponent.Y:
                        componentText = Strings.Y;
                        break;
                    case WatchWindowComponent.Z:
                        componentText = Strings.Z;
                        break;
                    case WatchWindowComponent.Mag:
                        componentText = Strings.Mag;
                        break;
                    case WatchWindowComponent.R:
                        componentText = Strings.r;
                        break;
                    case WatchWindowComponent.Theta:
                        componentText = Strings.theta;
                        break;
                    default:
                        componentText = string.Empty;
                        break;
                }
                // An unmatched component leaves empty text, so the description is the format with
                // an empty slot.
                return string.Format(Strings.Zero__0__Component, componentText);
            }
            set { }
        }

        /// <summary>
        /// Must cover the same six components as SetComponentOffsetValue and Description; adding a
        /// component means adding a case to all three switches.
        /// </summary>
        private double? GetComponentOffsetValue(WatchWindowToyViewModel wwVm, WatchWindowComponent component)
        {
            switch (component)
            {
                case WatchWindowComponent.X:
                    return wwVm.OffsetX;
                case WatchWindowComponent.Y:
                    return wwVm.OffsetY;
                case WatchWindowComponent.Z:
                    return wwVm.OffsetZ;
                case WatchWindowComponent.Mag:
                    return wwVm.OffsetMag;
                case WatchWindowComponent.R:
                    return wwVm.OffsetR;
                case WatchWindowComponent.Theta:
                    return wwVm.OffsetTheta;
                default:
                    // An unmatched component marks the command failed with an
                    // InvalidOperationException and returns 0.0, which Do then stores as the old
                    // offset.
                    LastResult = false;
                    LastException = new InvalidOperationException("Attempted to set a zeroing offset with an invalid component!");
                    return 0.0;
            }
        }

        /// <summary>
        /// For example, component Theta with value 1.5 sets OffsetTheta to 1.5 and leaves the other
        /// five offsets untouched.
        /// </summary>
        private void SetComponentOffsetValue(WatchWindowToyViewModel wwVm, WatchWindowComponent component, double? newValue)
        {
            switch (component)
            {
                case WatchWindowComponent.X:
                    wwVm.OffsetX = newValue;
                    break;
                case WatchWindowComponent.Y:
                    wwVm.OffsetY = newValue;
                    break;
                case WatchWindowComponent.Z:
                    wwVm.OffsetZ = newValue;
                    break;
                case WatchWindowComponent.Mag:
                    wwVm.OffsetMag = newValue;
                    break;
                case WatchWindowComponent.R:
                    wwVm.OffsetR = newValue;
                    break;
                case WatchWindowComponent.Theta:
                    wwVm.OffsetTheta = newValue;
                    break;
                default:
                    // The unmatched case writes nothing and only flags the failure, so Undo of
                    // such a command also changes no offset.
                    LastResult = false;
                    LastException = new InvalidOperationException("Attempted to set a zeroing offset with an invalid component!");
                    break;
            }
        }
    }
}
