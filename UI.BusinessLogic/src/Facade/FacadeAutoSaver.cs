/*
 * Runs a one-shot timer that saves the current project while autosave is enabled, then rearms
 * itself after each attempt. The constructor subscribes to AutosaveOptionChanged, so every
 * settings change goes through UpdateAutosave to create, restart or drop the timer. InitAutoSave
 * must be called once to start the first countdown. The timer field is touched only under
 * lock(this), because Elapsed runs on a thread-pool thread while settings changes arrive on
 * another.
 */
using GARSALIA.Logging;
using System;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Facade
{
  public class FacadeAutoSaver : GarsaliaLightVmBase
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(FacadeAutoSaver));
    private System.Timers.Timer _autosavetimer;
    private readonly IDisposable _autoSaveOptionsToken;

    private readonly Func<IFacade> _facadeGetter;

    public FacadeAutoSaver(Func<IFacade> facadeGetter)
    {
      _facadeGetter = facadeGetter;

      _autoSaveOptionsToken = Aggregator.GetEvent<UI.Settings.AutosaveOptionChanged>().Subscribe(_ =>
        UpdateAutosave()
      );
    }

    public void InitAutoSave()
    {
      UpdateAutosave();
    }

    private void UpdateAutosave()
    {
      lock (this)
      {
        if (OverwriteSettingsProfile<ApplicationSettings>.Instance.EnableAutoSave)
          {
          if (_autosavetimer == null)
          {
            _autosavetimer = new System.Timers.Timer();
            _autosavetimer.Elapsed += AutoSaveTimerOnElapsed;
            // With AutoReset false, Elapsed fires once per Start. The handler stops the timer and
            // starts it again after the save, so the next interval counts from the end of a save.
            _autosavetimer.AutoReset = false;
          }
          else
            _autosavetimer.Stop();

          // For example, AutoSaveMinutes = 5 gives 5 * 60 * 1000 = 300000 ms. Stopping the timer
          // first makes a settings change restart the countdown from now.
          _autosavetimer.Interval =
            OverwriteSettingsProfile<ApplicationSettings>.Instance.AutoSaveMinutes * 60 * 1000; // convert to milliseconds
          _autosavetimer.Start();
        }
        else
        {
          if (_autosavetimer != null)
          {
            _autosavetimer.Stop();
            _autosavetimer.Dispose();
            _autosavetimer = null;
          }
        }
      }
    }

    private async void AutoSaveTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
    {
      logger.Debug("AutoSaveTimerOnElapsed() has fired!");

      if (_facadeGetter?.Invoke() is IFacade currentFacade)
      {
        lock (this)
          _autosavetimer?.Stop();

        // Only a document with unsaved changes whose path already exists on disk is saved; a
        // document never saved to disk is skipped.
        if (currentFacade.DocumentIsDirty && System.IO.File.Exists(currentFacade.FilePath))
        {
          try
          {
            var asyncCommand = new SaveProjectFileCommand(currentFacade, currentFacade.FilePath, true);
            await asyncCommand.Run();
          }
          catch (Exception ex)
          {
            logger.Debug($"AutoSaveTimerOnElapsed() save failed: {ex}");
          }
        }

        // Rearm only if autosave is still on. UpdateAutosave may have disposed and nulled the
        // timer during the save, which the null check covers.
        lock (this)
        {
          if (OverwriteSettingsProfile<ApplicationSettings>.Instance.EnableAutoSave)
            _autosavetimer?.Start();
        }
      }
    }

    protected override void OnDispose()
    {
      _autoSaveOptionsToken.Dispose();

      lock (this)
      {
        if (_autosavetimer != null)
        {
          _autosavetimer.Stop();
          _autosavetimer.Dispose();
          _autosavetimer = null;
        }
      }

      base.OnDispose();
    }
  }
}
