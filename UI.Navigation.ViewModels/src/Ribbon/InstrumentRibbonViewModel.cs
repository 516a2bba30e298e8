/*
 * Maintains the ribbon's recent-instrument menu from the persisted InstrumentAppDefaultSettings
 * profile. Connect and add events move an instrument's model id to the front of the persisted
 * list, save the profile and rebuild the visible items from the first nine ids. A change to the
 * default instrument key or the auto-connect setting refreshes every item. Each item resolves its
 * key to add-in info and can load that instrument or mark it as the default. The settings
 * subscription is disposed in OnDispose.
 */
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Ribbon
{
  [Export, Shared]
  public class InstrumentRibbonViewModel : ViewModelBase
  {
    private readonly IDisposable _observeInstDefaultSettingsToken;

    public InstrumentRibbonViewModel()
    {
      // This is set before anything else here reads the profile.
      OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.ProcessIsolation = true;
      RecentInstrumentList = new SafeObservableCollection<InstrumentItem> { NeverOnUiThread = false };

      // Only connect events update the list, disconnect events are ignored. The handler runs on a
      // background thread, and the final true keeps a strong reference to the subscriber.
      Aggregator.GetEvent<InstrumentConnectedEvent>().Subscribe(i =>
      {
        if (i.Connected)
          UpdateInstrumentList(i.InstrumentToyVm);
      }, ThreadOption.BackgroundThread, true);

      // The async lambda runs as a fire-and-forget handler. When Facade exists, the handler waits
      // for the building change queue first, so the added instrument's view model is in place
      // before it is read.
      Aggregator.GetEvent<InstrumentAddedEvent>().Subscribe(async (i) =>
      {
        if (Facade != null)
          await Facade.WaitForBuildingChangeQueueToCatchUp();

        UpdateInstrumentList(i.GetViewModel<IInstrumentToyViewModel>());
      }, true);

      _observeInstDefaultSettingsToken = OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.ObservePropertyChanged()
        .Subscribe(p =>
        {
          // Only these two properties change what an item shows, its header and default flag, so
          // any other property change is ignored.
          if (p.EventArgs.PropertyName == nameof(InstrumentAppDefaultSettings.DefaultInstrumentKey)
           || p.EventArgs.PropertyName == nameof(InstrumentAppDefaultSettings.InstrumentAutoConnect))
            RecentInstrumentList.ForEach(i => Facade.RequestRefresh(i));
        });
    }

    protected override void OnDispose()
    {
      _observeInstDefaultSettingsToken.Dispose();
      base.OnDispose();
    }

    /// <summary>
    /// Computed from the collection, so it is raised by hand after each rebuild or clear.
    /// </summary>
    public bool ClearHistoryEnabled => RecentInstrumentList.Count > 0;

    public InstrumentAppDefaultSettings InstrumentDefaults => OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance;

    public ICommand PopGeneralConnect
    {
      get
      {
        return new AsyncDelegateCommand(async _ =>
        {
          var i = new AddInstrumentViewModel(usedByGettingStarted: false);
          await i.Show();
        });
      }
    }

    public ICommand ClearInstrumentHistory => new DelegateCommand(ClearInstHistory);

    /// <summary>
    /// Clears the persisted history and the default key together and saves them before emptying the
    /// visible list, so a restart does not bring back the cleared entries.
    /// </summary>
    private void ClearInstHistory()
    {
      OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.RecentInstruments.Clear();
      OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey = null;
      OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Save();
      RecentInstrumentList.Clear();
      RaisePropertyChanged(nameof(ClearHistoryEnabled));
    }

    /// <summary>
    /// Moves an instrument to the front of the persisted list. For example, [A, B, C] becomes [B,
    /// A, C] when B connects. The persisted list is not trimmed, but at most nine items are shown.
    /// Collection-changed events on the UI thread are switched off while the list is cleared and
    /// refilled, then switched back on.
    /// </summary>
    private void UpdateInstrumentList(IInstrumentToyViewModel vm)
    {
      if (vm == null)
        return;

      var recentInstruments = OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.RecentInstruments;
      if (recentInstruments.Contains(vm.InstrumentModelId))
        recentInstruments.Remove(vm.InstrumentModelId);

      recentInstruments.Insert(0, vm.InstrumentModelId);
      OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Save();
      RecentInstrumentList.ShutOffCollectionChangedEventsOnUiThread = true;
      RecentInstrumentList.Clear();
      var rc = recentInstruments.Take(9).Select(r => new InstrumentItem(r)).ToList();
      RecentInstrumentList.AddRange(rc);
      RecentInstrumentList.ShutOffCollectionChangedEventsOnUiThread = false;
      RaisePropertyChanged(nameof(ClearHistoryEnabled));
    }

    public SafeObservableCollection<InstrumentItem> RecentInstrumentList { get; private set; }

    public ICommand OnShowRecentInstruments
    {
      get
      {
        return new AsyncDelegateCommand(async _ =>
        {
          // InstrumentManager is initialized first because each InstrumentItem resolves its key
          // through InstrumentManager.FindAddinInfo.
          await InstrumentManager.Initialize();
          var rc = InstrumentDefaults.RecentInstruments.Take(9).Select(r => new InstrumentItem(r));
          RecentInstrumentList.Clear();
          RecentInstrumentList.AddRange(rc);
        });
      }
    }

    public class InstrumentItem : ViewModelBase
    {
      private readonly string _instrumentKey;

      public InstrumentItem(string fullKey)
      {
        // If the key is unknown, both the add-in info and the name are null. The header then shows
        // Bad_Instrument_Name and LoadInstrument does nothing.
        InstrumentTokenClass = InstrumentManager.FindAddinInfo(fullKey);
        _instrumentKey = InstrumentTokenClass?.Name;
      }

      public string InstrumentHeaderName => GetRecentInstrumentHeaderName(_instrumentKey);

      public IInstrumentAddInInfo InstrumentTokenClass { get; }

      public ICommand LoadInstrument
      {
        get
        {
          return new DelegateCommand(() =>
          {
            if (InstrumentTokenClass == null)
              return;
            var action = new AddInstrumentUserAction(Facade) { AddInUniqueId = InstrumentTokenClass.ModelId };
            action.Execute(null);
          });
        }
      }

      public bool IsDefaultInstrument
      {
        get { return OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey == InstrumentTokenClass?.ModelId; }
        // Setting true makes this item's model id the default. Setting false clears the default
        // key whichever item holds it. Both properties are raised because the header and the check
        // state can change.
        set
        {
          OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey = value ? InstrumentTokenClass.ModelId : null;
          RaisePropertyChanged(nameof(InstrumentHeaderName));
          RaisePropertyChanged(nameof(IsDefaultInstrument));
        }
      }

      private string GetRecentInstrumentHeaderName(string instrumentName)
      {
        return instrumentName == null ? Strings.Bad_Instrument_Name : string.Format(Strings.Add__0_, instrumentName.Translate());
      }

      public override void ProcessorRefresh()
      {
        RaisePropertyChanged(nameof(InstrumentHeaderName));
        RaisePropertyChanged(nameof(IsDefaultInstrument));
      }
    }
  }
}
