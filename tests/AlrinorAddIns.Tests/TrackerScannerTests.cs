/*
 * Drives the ATS600 add-in through the pipeline against its simulator: lookup by name, connecting
 * and listing profiles, refusing a bad address, a stationary measurement and an area scan. The two
 * measuring tests take a view from Statuses.ConnectSimulator, get its probing interface and
 * register an event collector. They then call Measure with a profile name and wait on the
 * collected events for "stopped" before they disconnect.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The ATS600 tracker-scanner add-in through the pipeline, on the LMF stand-in's ATS600 simulator: its beam
    /// starts locked on a 1.5in reflector 3 m ahead; area scans sample the plane through the region's corners.
    /// </summary>
    public class TrackerScannerTests
    {
        [Fact]
        public void Is_found_through_the_pipeline()
        {
            // Lookup is by display name; the assertion pins the full namespace and class name the
            // pipeline resolves it to.
            var info = Pipeline.Find("Alrinor ATS600");
            Assert.Equal("GARSALIA.Instruments.AlrinorATScannerAddIn.AlrinorATScannerAddIn", info.FullName);
        }

        [Fact]
        public void Connects_to_the_simulator_and_offers_its_profiles()
        {
            var view = Statuses.ConnectSimulator("Alrinor ATS600", "Alrinor ATS600", out var statuses);
            // statuses records what the add-in reported while connecting, and at least one entry
            // must be the connected HUD status.
            Assert.Contains(statuses.Received, s => s.hudStat == hudStatusType.connected);
            // Profiles are compared by name only; other profiles may be listed too.
            var names = view.GetProbingInterface().GetAcquisitionProfiles().acs.Select(a => a.name).ToList();
            Assert.Contains("Stationary", names);
            Assert.Contains("Area Scan", names);
            Assert.True(view.Disconnect());
        }

        [Fact]
        public void Refuses_an_address_that_does_not_parse()
        {
            // The address ends in a dot and has no fourth part, so ConnectAt returns false and the
            // status carries the parse message.
            Assert.False(Statuses.ConnectAt("Alrinor ATS600", "Alrinor ATS600", "192.168.0.", out var status));
            Assert.Equal("Invalid IP address", status.generalStatusMsg);
        }

        [Fact]
        public void Measures_the_reflector_the_beam_is_locked_on()
        {
            var view = Statuses.ConnectSimulator("Alrinor ATS600", "Alrinor ATS600", out _);
            var probe = view.GetProbingInterface();
            var events = new ProbeEvents();
            probe.RegisterProbeEventHandler(events);
            // The result is dropped; the call is made before Measure, which names a profile from
            // this list.
            probe.GetAcquisitionProfiles();

            Assert.True(probe.Measure("Stationary"));

            // Measurements may arrive without point data; both the wait and the pick below skip
            // those and take the first one that carries a point.
            Assert.True(Pipeline.WaitFor(events.Measurements, m => m.pointData?.Count > 0));
            var p = events.Measurements.First(m => m.pointData?.Count > 0).pointData[0].point3d;
            // The reflector is 3 m ahead, so the point's distance from the origin is 3000 in the
            // add-in's millimetres, checked to six decimal places.
            Assert.Equal(3000.0, p.Length(), 6);
            Assert.True(Pipeline.WaitFor(events.Events, e => e == "stopped"));
            view.Disconnect();
        }

        [Fact]
        public void Area_scan_of_a_region_arrives_as_cloud_lines()
        {
            var view = Statuses.ConnectSimulator("Alrinor ATS600", "Alrinor ATS600", out _);
            var probe = view.GetProbingInterface();
            var scans = new ScanEvents();
            view.GetScanningInterface().RegisterScannerEventHandler(scans);

            // A 100 mm x 40 mm window on the wall 5 m ahead, sampled every 10 mm: 11 points on each of 5 lines.
            // The host edits a copy, as across the add-in boundary.
            var areaScan = probe.GetAcquisitionProfiles().acs.Single(a => a.name == "Area Scan").MakeCopy();
            // Both spacings are 10 within a range of 0.1 to 1000 length units, and this 10 mm
            // pitch in each direction gives the point count.
            var region = new ActionParamRegion("Window")
            {
                ptToPt = new ActionParamDoubleWithRange("Point To Point", 10, 0.1, 1000, InstrumentActionParameter.UnitType.length),
                lineToLine = new ActionParamDoubleWithRange("Line To Line", 10, 0.1, 1000, InstrumentActionParameter.UnitType.length)
            };
            var perimeter = new ActionParamPerimeter("Outline", true);
            // All corners lie at x = 5000 and span y from -50 to 50 and z from -20 to 20, which is
            // the 100 by 40 window.
            foreach (var corner in new[] { new NVector(5000, -50, -20), new NVector(5000, 50, -20), new NVector(5000, 50, 20), new NVector(5000, -50, 20) })
                perimeter.AddPt(corner);
            region.perims.Add(perimeter);
            ((ActionParamRegions)areaScan.GetParameterByName("Scan Regions")).AddRegion(region);
            var profiles = new ActionProfiles();
            profiles.acs.Add(areaScan);
            // Only the edited Area Scan copy is sent back, and it must be accepted before Measure
            // can use it.
            Assert.True(probe.SetAcquisitionProfiles(profiles));

            Assert.True(probe.Measure("Area Scan"));

            Assert.True(Pipeline.WaitFor(scans.Events, e => e == "stopped"));
            // Some measurements may be empty; 55 points in exactly five non-empty measurements
            // means one measurement for each line of 11.
            Assert.Equal(55, scans.PointsPerMeasurement.Sum());
            Assert.Equal(5, scans.PointsPerMeasurement.Count(n => n > 0));
            view.Disconnect();
        }

    }
}
