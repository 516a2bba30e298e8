/*
 * Declares the contract for a manager of graphics panes: it creates panes from a translator set,
 * container, units profile and provider factory, and it raises lifecycle events through its event
 * manager. It also extends the base pane interface, so it takes the same update and removal calls
 * as a single pane.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Composition;

namespace GARSALIA.GraphicsPanes
{
    public enum GraphicsEvents
    {
        FirstPaneAdded,
        Disposed,
    }

    public interface IGraphicsPaneMgrController
    {
        void OnAppStartup();
        void OnAppShutdown();
    }

    public interface IGraphicsPaneMgr : IGraphicsPaneBase, IDisposable
    {
        IGraphicsPane AddPane(bool filtered, IGraphicsTranslatorSet translatorSet, object attachPoint,
            IGraphicsPaneContainer graphicsPaneContainer, bool visualEffectsEnabled, UnitsProfile graphicsUnitsProfile, IGraphicsProviderFactory factory);

        void RemovePane(IGraphicsPane pane);
        IEnumerable<IGraphicsPane> GetPanes();

        EventManager<GraphicsEvents> EventManager { get; }
        /// <summary>
        /// Takes in a pane along with the manager that currently owns it.
        /// </summary>
        void Accept(IGraphicsPane graphicsPane, IGraphicsPaneMgr currentOwner);
    }
}
