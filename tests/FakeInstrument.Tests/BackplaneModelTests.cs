/*
 * Two xUnit tests follow the path from an instrument add-in into a metrology building. The first
 * loads the "Fake Instrument" add-in from the test directory and wires it to a backplane over a
 * building with an instrument under the world frame. It then connects to "Fake_Tracker", takes a
 * measurement and polls until a target point appears, checking its coordinates in building units.
 * The second gives InstrumentMafWrapper a hand-written add-in whose Connect sends a
 * shutdown-required notice, and expects the wrapper's Connect to fail even though the add-in
 * returned true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using GARSALIA.Instruments.Interface;
using Xunit;

namespace FakeInstrument.Tests
{
public class BackplaneModelTests
{
    /// <summary>
    /// Placement callbacks for the first test: measured points and clouds are placed under the toy
    /// given to the constructor, named "P1" and "C1", and returning true accepts the placement.
    /// Target offsets are null and the scan hooks do nothing.
    /// </summary>
    private sealed class PlaceUnder : IMeasurementPlacement
    {
        private readonly Toy _parent;
        public PlaceUnder(Toy parent) { _parent = parent; }
        public bool GetMeasuredPointPlacement(ObservationXyz observation, out Toy parent, out string name) { parent = _parent; name = "P1"; return true; }
        public TargetOffsets GetMeasuredPointTargetOffsets() => null;
        public void OnBeginProbeScan() { }
        public void OnEndProbeScan() { }
        public void OnMeasuredPointPlaced(TargetToy newPoint) { }
        public bool GetMeasuredCloudPlacement(out Toy parent, out string name) { parent = _parent; name = "C1"; return true; }
        public void OnMeasuredCloudPlaced(MeasuredCloudToy newCloud) { }
    }

    [Fact]
    public void A_point_arrives_in_the_building()
    {
        // The add-in store is searched in the test's base directory, so the Fake Instrument add-in
        // has to be present there; the same directory is passed for both paths to LoadAddIn.
        var root = AppDomain.CurrentDomain.BaseDirectory;
        var building = new MetrologyBuilding();
        // Single throws unless the new building holds exactly one world frame, which is where the
        // instrument is attached and the point is expected.
        var world = building.Root.GetSpecificDescendentToys<WorldFrameToy>().Single();
        var instrument = new Instrument();
        building.AddInstrument(world, "Fake", instrument);
        var backplane = new Backplane(building);
        var live = new LiveInstrumentInterface();
        var info = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(root).Single(i => i.Name == "Fake Instrument");
        Assert.True(live.LoadAddIn(info.AddIn, root, root));
        // Messaging is prepared before the placement handler is set and before Connect, and the
        // test keeps that order.
        Assert.True(live.PrepareConnectionMessaging(backplane, instrument));
        // Placing measured points under the world frame is what lets the polling loop below find
        // them there.
        live.SetIMeasurementPlacement(new PlaceUnder(world));
        // The connection parameters are the add-in's own for model ID "Fake_Tracker"; the status
        // returned is not checked.
        Assert.True(live.Connect(live.GetConnectionParameters("Fake_Tracker"), out _, out var status));
        // The test does not expect the point to be in the building when TakeMeasurement returns;
        // it polls for it below.
        Assert.True(live.TakeMeasurement());
        TargetToy target = null;
        // Polls up to 50 times at 100 ms, about five seconds, and stops at the first TargetToy
        // found anywhere under the world frame.
        for (int i = 0; i < 50 && target == null; i++) { Thread.Sleep(100); target = world.GetSpecificDescendentToys<TargetToy>().FirstOrDefault(); }
        Assert.NotNull(target);
        // The target must carry exactly one observation, and the cast fails unless that
        // observation is an ObservationXyz.
        var obs = (ObservationXyz)target.GetObservations().Single();
        Console.WriteLine("units " + building.Converter.BuildingUnits + " point " + obs.Measurement.x + "," + obs.Measurement.y + "," + obs.Measurement.z);
        // The expected coordinates are written in meters and scaled by the meter-to-building-unit
        // factor, so the check holds whatever units the building uses.
        var f = UnitOfLength.GetConversionFactor(UnitOfLength.UnitType.Meter, building.Converter.BuildingUnits.LengthUnits);
        // Each axis may fall up to 0.1 m below the expected value but not above it: with f = 1, x
        // must lie in [999.9, 1000], y in [1099.9, 1100] and z in [9.9, 10].
        Assert.InRange(obs.Measurement.x, 999.9 * f, 1000 * f); Assert.InRange(obs.Measurement.y, 1099.9 * f, 1100 * f); Assert.InRange(obs.Measurement.z, 9.9 * f, 10 * f);
        // The live interface is disposed before the backplane is shut down.
        live.Dispose();
        backplane.ShutDown();
    }

    /// <summary>An add-in whose instrument, asked to connect, sends a shutdown-required notice and never confirms.</summary>
    private sealed class ShutsDownOnConnect : InstrumentConnectHostView
    {
        /// <summary>
        /// Holds the callback from InitializeAddInToHostCommunication; Connect invokes it, so that
        /// method must run before Connect or Connect throws a NullReferenceException.
        /// </summary>
        private Action<HostViewNoticeToApp> _notice;
        public override bool HeartbeatStatus { get; set; }
        public override bool Alive => true;
        public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush) { _notice = msgPush; }
        public override bool Connect(ConnectionAttributes input, out ConnectionAttributes connected, out StatusChangedEventArgs status)
        {
            connected = input; status = new StatusChangedEventArgs();
            // The notice goes out from inside Connect with its flag set to true, before Connect
            // returns true; the test expects this notice to turn the wrapper's Connect into a
            // failure.
            _notice(new HostViewNoticeToApp(this, "Connectivity Lost With Add-In", true));
            return true;
        }
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler) { }
        public override UnitsProfile GetInstrumentUnitsProfile() => new UnitsProfile();
        /// <summary>
        /// Every member the test does not reach throws NotSupportedException, so any unexpected
        /// call fails the test loudly.
        /// </summary>
        public override void InitializeHeartbeat(int heartBeat) => throw new NotSupportedException();
        public override void InitializeIsolationSafeguards(int id, string dllDir, string addInDir = "") => throw new NotSupportedException();
        public override void ShutdownAppSpaceDispatcher() => throw new NotSupportedException();
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID) => throw new NotSupportedException();
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID) => throw new NotSupportedException();
        public override bool Reinitialize() => throw new NotSupportedException();
        public override void RequestModelUpdate() => throw new NotSupportedException();
        public override bool GetSystemInfo(out List<string> sysInfo) => throw new NotSupportedException();
        public override bool SetAutomationMode(bool on) => throw new NotSupportedException();
        public override bool HasSettingsToShow(out List<string> settingsNames) => throw new NotSupportedException();
        public override bool ShowSettings(string settingsName, out InstrumentAction results) => throw new NotSupportedException();
        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK) => throw new NotSupportedException();
        public override bool HasHomeCommand() => throw new NotSupportedException();
        public override bool Home() => throw new NotSupportedException();
        public override bool Disconnect() => throw new NotSupportedException();
        public override ImageTransferWrapper GetBitmap() => throw new NotSupportedException();
        public override ProbeHostView GetProbingInterface() => throw new NotSupportedException();
        public override ScannerHostView GetScanningInterface() => throw new NotSupportedException();
        public override DriveHostView GetDrivingInterface() => throw new NotSupportedException();
        public override WeatherStationHostView GetWeatherStationInterface() => throw new NotSupportedException();
        public override RemoteGuiHostView GetRemoteGuiInterface() => throw new NotSupportedException();
        public override ModelHostView GetModelingInterface() => throw new NotSupportedException();
        public override LevelHostView GetLevelInterface() => throw new NotSupportedException();
        public override System.Windows.FrameworkElement GetAddInUI() => throw new NotSupportedException();
    }

    [Fact]
    public void A_shutdown_notice_instead_of_a_confirmed_connection_fails_the_connect()
    {
        // No add-in is loaded from disk here: the add-in is assigned directly to the wrapper, and
        // the building needs no instrument.
        var backplane = new Backplane(new MetrologyBuilding());
        var wrapper = new InstrumentMafWrapper { AddIn = new ShutsDownOnConnect() };
        Assert.True(wrapper.PrepareConnectionMessaging(backplane, new Instrument()));
        // The add-in itself returns true, so a false result here can only come from the wrapper's
        // handling of the notice.
        Assert.False(wrapper.Connect(new ConnectionAttributes(), out _, out _));
        // The wrapper's connector is shut down explicitly before the backplane.
        wrapper.Connector.ShutDown();
        backplane.ShutDown();
    }
}
}
