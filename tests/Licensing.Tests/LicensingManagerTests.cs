/*
 * Drives the application licence manager and the About deactivation command against two licences:
 * the refusing wrapper, and a stub whose type and expiry are set in days. The constructor swaps
 * the view-model base's process-wide injector, aggregator and notifier for recorders. Tests then
 * assert on the message boxes, dialogs and close events captured, and on whether the verified
 * event was published. The expiry tests also read and write LicenseWarningThreshold in the shared
 * application settings profile. That value records the last warning band, so each test sets it
 * before calling the manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Licensing;
using Prism.Events;
using SA;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Licensing;
using UI.Licensing.ViewModels;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Xunit;
using LicenseType = GARSALIA.Licensing.NalpeironLicenseWrapper.LicenseType;

namespace Licensing.Tests
{
  // One class: GarsaliaLightVmBase's services and the settings profile are process-wide.
  public class LicensingManagerTests
  {
    /// <summary>
    /// Collects custom boxes and error texts. Its Answer field decides which button a custom box
    /// returns.
    /// </summary>
    private readonly MessageBoxRecorder _boxes = new MessageBoxRecorder();
    private readonly DialogRecorder _dialogs = new DialogRecorder();
    /// <summary>
    /// Only RequestApplicationClose is registered with the notifier, so only that event can land
    /// here.
    /// </summary>
    private readonly List<AppProjectEvent> _appEvents = new List<AppProjectEvent>();
    /// <summary>
    /// Set when ProductLicenseVerifiedEvent is published. Refusal tests assert it stays false.
    /// </summary>
    private bool _verified;

    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test and replaces the
    /// static services set by the previous one.
    /// </summary>
    public LicensingManagerTests()
    {
      var notifier = new AppProjectNotifier();
      foreach (var evt in new[] { AppProjectEvent.RequestApplicationClose })
        notifier.RegisterAppEvent(evt, _ => { _appEvents.Add(evt); return Task.CompletedTask; });
      var aggregator = new EventAggregator();
      // The true argument keeps the subscriber strongly referenced, so the lambda is not collected
      // before the event fires.
      aggregator.GetEvent<ProductLicenseVerifiedEvent>().Subscribe(_ => _verified = true, true);
      // Only these two service types resolve. DoGetInstance returns null for every other type.
      GarsaliaLightVmBase.Injector = new Locator(new Dictionary<Type, object> { { typeof(IGarsaliaMessageBoxService), _boxes }, { typeof(IGarsaliaDialogService), _dialogs } });
      GarsaliaLightVmBase.Aggregator = aggregator;
      GarsaliaLightVmBase.Notifier = notifier;
    }

    /// <summary>
    /// Each manager gets its own new data service.
    /// </summary>
    private static AppLicenseManager Manager(IGarsaliaLicensing licensing) => new AppLicenseManager(licensing, new LicenseDataService());

    /// <summary>
    /// The real wrapper, which refuses in this host because the licence library is absent (the
    /// message test below shows the same refusal).
    /// </summary>
    private static IGarsaliaLicensing Refusing() => new NalpeironLicenseWrapper(new TranslateTestDouble());

    [Fact]
    public async Task FennoVanStart_DoesNotPassTheRefusingLicenceLibrary()
    {
      var dataService = new LicenseDataService();
      var manager = new AppLicenseManager(Refusing(), dataService);

      // With true the refusal escapes as the licence exception instead of a false result.
      // Activation is not recorded and no verified event goes out.
      await Assert.ThrowsAsync<GarsaliaLicenseException>(() => manager.CheckProductLicense(true));
      Assert.False(dataService.IsLicenseActivated);
      Assert.False(_verified);
    }

    [Fact]
    public async Task Start_WithoutABuildDate_IsRefusedAndClosesTheWindow()
    {
      // The test host's entry assembly carries no encrypted build date ([CustomMeta]).
      Assert.False(await Manager(Refusing()).CheckProductLicense(false));

      // Exactly one error box with the initialisation-failure text, and exactly one close request.
      Assert.Equal(Strings.Unable_to_initialize_Inspire__n_nPlease_contact_support_if_this_problem_persists_, Assert.Single(_boxes.Errors));
      Assert.Equal(AppProjectEvent.RequestApplicationClose, Assert.Single(_appEvents));
      Assert.False(_verified);
    }

    [Fact]
    public void Refusal_MessagesForTheActivationWizard()
    {
      // With the second argument true, an activation-required exception maps to null, so no
      // message is shown for it.
      Assert.Null(AppLicenseManager.GetMessageFromLicenseException(new GarsaliaLicenseActivationRequiredException("x"), true));
      // A known status is appended after the invalid-licence prefix.
      Assert.Equal(Strings.License_Invalid__ + Shafer.LicenseStatus.PROD_LCINACTIVE,
        AppLicenseManager.GetMessageFromLicenseException(new GarsaliaLicenseException("x", Shafer.LicenseStatus.PROD_LCINACTIVE)));
      // Status -1 takes the general error prefix and is followed by the number, giving "...-1".
      Assert.Equal(Strings.License_Error__ + (-1),
        AppLicenseManager.GetMessageFromLicenseException(new GarsaliaLicenseException("x", -1)));
      // The library-missing refusal, mapped with true, yields the general support message followed
      // by one space.
      var refusal = Assert.Throws<GarsaliaLicenseException>(() => Refusing().CheckAndInitLibrary());
      Assert.Equal(Strings.General_license_error___Please_contact_customer_support_ + " ",
        AppLicenseManager.GetMessageFromLicenseException(refusal, true));
    }

    [Fact]
    public void ExpiryWarning_OncePerBand()
    {
      // int.MaxValue means no band has been warned yet; the outside-sixty-days test shows the
      // manager resets to this value.
      OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold = int.MaxValue;
      var licence = new ExpiringLicence(LicenseType.PerpetualLicense, 10);
      var manager = Manager(licence);

      // With 10 days left the manager warns once and stores 15, the band that 10 falls in.
      manager.WarnOfUpcomingExpirations();
      Assert.Equal(Strings.Your_software_license_will_expire_soon_, Assert.Single(_boxes.Custom).Header);
      Assert.Equal(15, OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold);

      // Still 10 days and the threshold is 15, so the same band gives no second box.
      manager.WarnOfUpcomingExpirations();
      Assert.Single(_boxes.Custom);

      // Now 5 days left, which falls below the stored band of 15, so there is a second box and the
      // threshold becomes 7.
      licence.DaysLeft = 5;
      manager.WarnOfUpcomingExpirations();
      Assert.Equal(2, _boxes.Custom.Count);
      Assert.Equal(7, OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold);
    }

    [Fact]
    public void ExpiryWarning_OutsideSixtyDays_SilentAndBandsReset()
    {
      // A threshold left over from an earlier warning.
      OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold = 7;

      // 90 days is beyond the sixty-day window, so there is no box and the threshold returns to
      // int.MaxValue, letting the next approach warn again.
      Manager(new ExpiringLicence(LicenseType.SubscriptionLicense, 90)).WarnOfUpcomingExpirations();

      Assert.Empty(_boxes.Custom);
      Assert.Equal(int.MaxValue, OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold);
    }

    [Fact]
    public void ExpiryWarning_Expired_SubscriptionsOnlyEveryFifteenDays()
    {
      // A subscription that expired 3 days ago stays silent.
      Manager(new ExpiringLicence(LicenseType.SubscriptionLicense, -3)).WarnOfUpcomingExpirations();
      Assert.Empty(_boxes.Custom);

      // 15 days past expiry, the subscription warns. A perpetual licence 3 days past warns
      // straight away, so the list holds two expired boxes.
      Manager(new ExpiringLicence(LicenseType.SubscriptionLicense, -15)).WarnOfUpcomingExpirations();
      Manager(new ExpiringLicence(LicenseType.PerpetualLicense, -3)).WarnOfUpcomingExpirations();
      Assert.Equal(2, _boxes.Custom.Count);
      Assert.All(_boxes.Custom, b => Assert.Equal(Strings.Your_software_license_has_expired_, b.Header));
    }

    [Fact]
    public void ExpiryWarning_UnknownLicenceOrNoExpiry_Silent()
    {
      // An unknown licence type has no expiry date of its own (year 0001): it is not "expired".
      Manager(new ExpiringLicence(LicenseType.UnknownLicense, 0) { Expiry = default(DateTime) }).WarnOfUpcomingExpirations();
      // The refusing wrapper, which has no expiry date, also produces no box.
      Manager(Refusing()).WarnOfUpcomingExpirations();

      Assert.Empty(_boxes.Custom);
    }

    [Fact]
    public async Task Deactivation_WhenTheSeatCannotBeReturned_TheManualWindowFromAboutShowsTheCode()
    {
      // The clipboard is reached through IoC; the licence double cannot return the seat but gives an offline code.
      DryCannoli.Start();
      // A no-op clipboard, so copying the code does nothing.
      DryCannoli.DryContainer.RegisterInstance<IClipboardService>(new Clipboard());
      // Answers the confirmation box with Deactivate, so the command continues into deactivation.
      _boxes.Answer = DialogButton.Deactivate;
      var dataService = new LicenseDataService();

      // Awaiting ExecuteAsync runs the whole async command, including the dialog it opens, before
      // the assertions.
      await ((AsyncDelegateCommand)new AboutViewModel(new ExpiringLicence(LicenseType.PerpetualLicense, 10), dataService).OnDeactivate).ExecuteAsync(null);

      // The dialog recorder keeps the last view model shown. It must be the manual deactivation
      // window holding the stub's offline code.
      var manual = Assert.IsType<ManualDeactivationViewModel>(_dialogs.Shown);
      Assert.Equal("offline deactivation code", manual.LicenseService.DeactivationCode);
    }

    /// <summary>
    /// A licence stub that supports only its type, expiry, serial number, connection flag and
    /// offline deactivation code. Every other call throws NotSupportedException, so a test that
    /// reaches one fails loudly.
    /// </summary>
    private class ExpiringLicence : IGarsaliaLicensing
    {
      public ExpiringLicence(LicenseType type, int daysLeft)
      {
        CurrentLicenseType = type;
        DaysLeft = daysLeft;
      }

      /// <summary>
      /// The extra hour, with the sign of value, keeps the whole-day count taken moments later
      /// equal to value. For example, 10 gives now+10d+1h, which is still 10 whole days a few
      /// milliseconds later, and -3 gives now-3d-1h.
      /// </summary>
      public int DaysLeft { set => Expiry = DateTime.UtcNow.AddDays(value).AddHours(value < 0 ? -1 : 1); }
      /// <summary>
      /// Settable directly so a test can give the default DateTime (year 0001).
      /// </summary>
      public DateTime? Expiry { get; set; }
      public DateTime? ExpirationDate => Expiry;
      public LicenseType CurrentLicenseType { get; }
      public string SerialNumber => null;
      public bool HasInternetConnection => false;
#pragma warning disable CS0067
      /// <summary>
      /// Never raised, so the unused-event warning is silenced around it.
      /// </summary>
      public event EventHandler<GarsaliaLicenseException> OnKillAppEvent;
#pragma warning restore CS0067
      public void GarsaliaLicenseCheck(string licenseCode, string registrationData, DateTime currentBuildDateTime, out string msg) => throw new NotSupportedException();
      public bool GarsaliaGetLicenseMaintenance(ref DateTime maintenanceDate) => throw new NotSupportedException();
      public bool GarsaliaLicenseShutdown() => throw new NotSupportedException();
      public bool CheckAndInitLibrary() => throw new NotSupportedException();
      public bool IsGarsaliaFeatureAvailable(string featureName) => throw new NotSupportedException();
      public bool GarsaliaFeatureBegin(string featureName, out uint featureTransactionId) => throw new NotSupportedException();
      public bool GarsaliaFeatureEnd(string featureName, uint featureTransactionId) => throw new NotSupportedException();
      public string GarsaliaGenerateOfflineLicenseActivationCertificate(string licenseCode, string registrationData) => throw new NotSupportedException();
      public void GarsaliaActivateOfflineCertificate(string licenseCode, string certificate) => throw new NotSupportedException();
      public string GarsaliaGenerateOfflineLicenseDeActivationCertificate(string licenseCode) => "offline deactivation code";
      public void GarsaliaReturnLicense(string licenseCode) => throw new NotSupportedException();
      public bool GarsaliaGetLicenseUserDefinedField(string agilityName, out string agilityValue) => throw new NotSupportedException();
      public bool IsGarsaliaDemoLicense() => throw new NotSupportedException();
      public bool IsGarsaliaBlockCloud() => throw new NotSupportedException();
      public bool GarsaliaException(string exceptionCode, string description) => throw new NotSupportedException();
    }

    private class MessageBoxRecorder : IGarsaliaMessageBoxService
    {
      public readonly List<GarsaliaMessageBox> Custom = new List<GarsaliaMessageBox>();
      public readonly List<string> Errors = new List<string>();
#pragma warning disable CS0067
      public event EventHandler PreviewShow;
#pragma warning restore CS0067
      public IGarsaliaWindow ParentWindow { get; set; }
      /// <summary>
      /// Only the message text is kept.
      /// </summary>
      public void ShowError(string title, string header, string message, GarsaliaMessageBox.StartupLocation location) => Errors.Add(message);
      public void ShowInformation(string title, string header, string message, GarsaliaMessageBox.StartupLocation location) { }
      public void ShowWarning(string title, string header, string message, GarsaliaMessageBox.StartupLocation location) { }
      /// <summary>
      /// The button ShowCustom returns for every custom box, Ok unless a test changes it.
      /// </summary>
      public DialogButton Answer = DialogButton.Ok;
      public DialogButton ShowCustom(GarsaliaMessageBox options)
      {
        Custom.Add(options);
        return Answer;
      }
    }

    /// <summary>
    /// Keeps the last view model passed to ShowDialog and completes at once. The other show methods
    /// throw.
    /// </summary>
    private class DialogRecorder : IGarsaliaDialogService
    {
      public IDriveDialog Shown;
      public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
      {
        Shown = viewModel;
        return Task.CompletedTask;
      }
      public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => throw new NotSupportedException();
      public void Show(IDriveDialog viewModel, Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) => throw new NotSupportedException();
      public void Show<TViewType>(Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => throw new NotSupportedException();
    }

    /// <summary>
    /// Ignores any text it is given.
    /// </summary>
    private class Clipboard : IClipboardService
    {
      public void SetTextAsUnicode(string text) { }
    }

    /// <summary>
    /// A dictionary-backed locator. DoGetAllInstances is always empty.
    /// </summary>
    private class Locator : ServiceLocatorImplBase
    {
      private readonly Dictionary<Type, object> _services;
      public Locator(Dictionary<Type, object> services) => _services = services;
      protected override object DoGetInstance(Type serviceType, string key) => _services.TryGetValue(serviceType, out var s) ? s : null;
      protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
    }
  }
}
