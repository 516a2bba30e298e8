using System;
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
    /// Places every point and cloud under one given toy.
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
        var root = AppDomain.CurrentDomain.BaseDirectory;
        var building = new MetrologyBuilding();
        var world = building.Root.GetSpecificDescendentToys<WorldFrameToy>().Single();
        var instrument = new Instrument();
        building.AddInstrument(world, "Fake", instrument);
        var backplane = new Backplane(building);
        var live = new LiveInstrumentInterface();
        var info = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(root).Single(i => i.Name == "Fake Instrument");
        Assert.True(live.LoadAddIn(info.AddIn, root, root));
        Assert.True(live.PrepareConnectionMessaging(backplane, instrument));
        live.SetIMeasurementPlacement(new PlaceUnder(world));
        Assert.True(live.Connect(live.GetConnectionParameters("Fake_Tracker"), out _, out var status));
        Assert.True(live.TakeMeasurement());
        TargetToy target = null;
        // Polls up to 50 × 100 ms = 5 s for the point to land.
        for (int i = 0; i < 50 && target == null; i++) { Thread.Sleep(100); target = world.GetSpecificDescendentToys<TargetToy>().FirstOrDefault(); }
        Assert.NotNull(target);
        var obs = (ObservationXyz)target.GetObservations().Single();
        Console.WriteLine("units " + building.Converter.BuildingUnits + " point " + obs.Measurement.x + "," + obs.Measurement.y + "," + obs.Measurement.z);
        // f scales metres into the building's units. Each axis may sit up to 0.1 below the fake's
        // start point (1000, 1100, 10).
        var f = UnitOfLength.GetConversionFactor(UnitOfLength.UnitType.Meter, building.Converter.BuildingUnits.LengthUnits);
        Assert.InRange(obs.Measurement.x, 999.9 * f, 1000 * f); Assert.InRange(obs.Measurement.y, 1099.9 * f, 1100 * f); Assert.InRange(obs.Measurement.z, 9.9 * f, 10 * f);
        // The add-in is disposed before the backplane shuts down.
        live.Dispose();
        backplane.ShutDown();
    }
}
}
