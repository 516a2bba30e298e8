using System.Collections.Generic;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Prism.Events;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic
{
    /// <summary>
    /// An event that will kill all visible toasts. 
    /// </summary>
    public class KillToastEvent : PubSubEvent<object>
    {
    }


    /// <summary>
    /// An event to fire when the human changes whether they want to be prompted for the 
    /// override 'acknowledgements' that help us ship the product. 
    /// </summary>
    public class OverridePromptChanged : PubSubEvent<object>
    {
    }

    /// <summary>
    /// An event to fire when renaming a toy
    /// </summary>
    public class ToyRenamedEvent : PubSubEvent<Toy>
    {
    }

    /// <summary>
    /// An event to fire when the user saves a project.
    /// </summary>
    public class SavedProjectEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// An event to fire when the main window is activated or deactivated.
    /// </summary>
    public class MainWindowActivatedEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// An event to fire when the product license has been verified.
    /// </summary>
    public class ProductLicenseVerifiedEvent : PubSubEvent<object>
    {
    }



    /// <summary>
    /// An event to fire when done loading the splash screen. 
    /// </summary>
    public class CloseSplashScreenEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// An event to tell tools that teh main window is visible.
    /// </summary>
    public class MainWindowVisibleEvent : PubSubEvent<object>
    {
    }


    /// <summary>
    /// Used in <seealso cref="InstrumentConnectedEvent"/> to pass data from the subscriber to the publisher.
    /// </summary>
    public class InstrumentConnectedPayload
    {
        /// <summary>
        /// Set by the publisher to the instrument tree node that should be checked or unchecked.
        /// </summary>
        public IInstrumentToyViewModel InstrumentToyVm { get; set; }

        /// <summary>
        /// True asks for the instrument to be connected, false asks for it to be disconnected.
        /// </summary>
        public bool Connected { set; get; }
    }

    /// <summary>
    /// An event used to request an <see cref="IInstrument"/> be connected or disconnected. Essentially
    /// "check" or "uncheck" the instrument in the data tree.
    /// </summary>
    public class InstrumentConnectedEvent : PubSubEvent<InstrumentConnectedPayload>
    {
    }

    /// <summary>
    /// An event that is fired when a new instrument is added to a building.
    /// </summary>
    public class InstrumentAddedEvent : PubSubEvent<Instrument>
    {
    }

    /// <summary>
    /// An event that fires when a drop down item on an instrument is selected to remove the given instrument
    /// from the data tree.
    /// </summary>
    public class RemoveFromInstrumentsDisplayEvent : PubSubEvent<IInstrumentToyViewModel>
    {

    }

    /// <summary>
    /// An event that fires when an instrument requests to have its drop down item changed.
    /// </summary>
    public class BecomeHudModel : PubSubEvent<IInstrumentToyViewModel>
    {

    }


    /// <summary>
    /// Fire this event to open the scripting log window
    /// </summary>
    public class OpenScriptingLogEvent : PubSubEvent<IFacade>
    {

    }

    /// <summary>
    /// Event that is fired when the visibility of a pane is changed
    /// </summary>
    public class PaneVisibilityChangedEvent : PubSubEvent<object>
    {

    }


    /// <summary>
    /// Event that is fired when the MainWindowViewModel receives a window.PreviewKeyDown event.
    /// </summary>
    public class PreviewKeyDown : PubSubEvent<Key>
    {

    }


    /// <summary>
    /// Event that is fired when the MainWindowViewModel receives a window.PreviewKeyUp event.
    /// </summary>
    public class PreviewKeyUp : PubSubEvent<Key>
    {

    }


    /// <summary>
    /// Used to turn on or off polygon select mode.
    /// </summary>
    public class PolySelectMode : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Used to cancel an active polygon select operation.
    /// </summary>
    public class PolySelectModeCancel : PubSubEvent<object>
    {

    }



    /// <summary>
    /// Fires when the application has finished adding a point and wants
    /// to signal the poly select criteria to update.
    /// </summary>
    public class PolySelectPointAdded : PubSubEvent<object>
    {

    }


    /// <summary>
    /// Fires when the app has finished its poly select operation, just after
    /// the mouse down event but before the mouse up.
    /// </summary>
    public class PolySelectCompleted : PubSubEvent<object>
    {

    }


    /// <summary>
    /// Fires when the user enters or exits translate selection mode where the user selects individual toys to translate.
    /// </summary>
    public class TranslateSelectMode : PubSubEvent<bool>
    {

    }


    /// <summary>
    /// Fires when the user enters or exits rotate selction mode where the user selects an individual toy to rotate.
    /// </summary>
    public class RotateSelectMode : PubSubEvent<bool>
    {

    }


    /// <summary>
    /// Event that is fired to turn the HOOPS HUD display on or off.
    /// </summary>
    public class HoopsToggleHudDisplay : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event that is fired when somebody clicks a toolbar button where they would like
    /// the opportunity to dump graphics debug information from HOOPS.
    /// </summary>
    public class HoopsRequestForDump : PubSubEvent<object>
    {

    }


    /// <summary>
    /// Payload for <see cref="FacadeSelectionChanged"/>
    /// </summary>
    public class FacadeSelectionPayload
    {

        /// <summary>
        /// If this property is true, the added and removed properties must be ignored
        /// since all items are deselected. 
        /// </summary>
        public bool ClearAll { get; set; }


        /// <summary>
        /// The data tree nodes that have been added to the facade's selection.
        /// </summary>
        public List<IDataTreeNode> Added { get; set; }


        /// <summary>
        /// The data tree nodes that have been removed from the facade's selection.
        /// </summary>
        public List<IDataTreeNode> Removed { get; set; }
    }




    /// <summary>
    /// Event that is fired when the ViewModel wants to change the data source 
    /// to view the fit details. It passes in the fit details.
    /// </summary>
    public class OnFacadeOpenReportErrorSet : PubSubEvent<IFitDetailsBindable>
    {

    }


    /// <summary>
    /// Event that is fired when the ViewModel wants to close the error report.
    /// It passes in the fit that it wants to close. 
    /// </summary>
    public class OnFacadeCloseReportErrorSet : PubSubEvent<IFitDetailsBindable>
    {

    }

    /// <summary>
    /// An event that states the <see cref=" WindowStateChanged"/> enum and whether it
    /// indicates the window is going to state or coming out of the state.
    /// </summary>
    public class WindowStateChangedEvent : PubSubEvent<WindowStateChanged>
    {

    }

}
