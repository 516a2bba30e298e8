/*
 * Base for docked user controls that reset their cursor to the arrow from the cursor manager
 * whenever key-up, key-down, main-window activation or override-prompt events are published on the
 * Prism event aggregator. Subscriptions are made on the first Loaded and disposed on Unloaded,
 * which also clears the flag so a later load subscribes again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Events;
using UI.BusinessLogic;
using UI.Injection;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;

namespace UI.WpfCore.Views
{
  public abstract class DockableViewBase : UserControl
  {
    private bool _hasBeenLoaded;
    private ICursorManager _cursorManager;
    protected ICursorManager CursorManager => _cursorManager ?? (_cursorManager = IoC.Current.Container.GetInstance<ICursorManager>());


    private readonly List<IDisposable> _tokens = new List<IDisposable>();

    protected DockableViewBase()
    {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Guards against a second Loaded with no Unloaded in between, which would subscribe twice.
      if (_hasBeenLoaded)
        return;
      _hasBeenLoaded = true;
      var ea = IoC.Current.Container.GetInstance<IEventAggregator>();
      // UI-thread delivery with a strong reference, so the subscription lives until its token is
      // disposed in OnUnloaded.
      var token = ea.GetEvent<PreviewKeyUp>().Subscribe(_ => UpdateCursor(), ThreadOption.UIThread, true);
      _tokens.Add(token);
      token = ea.GetEvent<PreviewKeyDown>().Subscribe(_ => UpdateCursor(), ThreadOption.UIThread, true);
      _tokens.Add(token);
      token = ea.GetEvent<MainWindowActivatedEvent>().Subscribe(_ => UpdateCursor(), ThreadOption.UIThread, true);
      _tokens.Add(token);
      _tokens.Add(ea.GetEvent<OverridePromptChanged>().Subscribe(_ => UpdateCursor()));
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      _tokens.ForEach(t => t.Dispose());
      _tokens.Clear();
      _hasBeenLoaded = false;
    }

    public virtual void UpdateCursor()
    {
      // Queued on the dispatcher so calls from any thread set Cursor on the UI thread.
      Dispatcher.BeginInvoke(new Action(() => Cursor = (Cursor)CursorManager.GetCursor(SaCursors.Arrow)));
    }
  }
}
