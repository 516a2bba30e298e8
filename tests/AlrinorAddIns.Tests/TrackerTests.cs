/*
 * These tests drive the tracker add-in, which is looked up by name through Pipeline and connected
 * to simulated tracker and scanner hardware. A test connects with Statuses.ConnectSimulator, then
 * works the probing, scanning or settings side of the returned view. Probe and scan results come
 * back through handlers registered on the view. Pipeline.WaitFor polls the recorded events until
 * one matches. Tests that steer the simulator reach it through LMF.Tracker.Connection.Open.Last(),
 * which is the connection the preceding ConnectSimulator call opened.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using Romer.RDS_API;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The AT930/960 tracker add-in through the pipeline, on the LMF stand-in (beam locked on a 1.5in reflector
    /// 3 m ahead) and, for line scans, the RDS stand-in's LAS scanner.
    /// </summary>
    public class TrackerTests
    {
        private const string AddIn = "Alrinor AT930-960";

        [Fact]
        public void Is_found_through_the_pipeline()
        {
            Assert.Equal("GARSALIA.Instruments.AlrinorTrackerAddIn.AlrinorTrackerAddIn", Pipeline.Find(AddIn).FullName);
        }

        [Fact]
        public void Connects_to_the_simulator()
        {
            var view = Statuses.ConnectSimulator(AddIn, "Alrinor AT960", out var statuses);
            Assert.Contains(statuses.Received, s => s.hudStat == hudStatusType.connected);
            // The Stationary profile must be among the acquisition profiles the probing interface
            // lists right after connecting.
            Assert.Contains("Stationary", view.GetProbingInterface().GetAcquisitionProfiles().acs.Select(a => a.name));
            Assert.True(view.Disconnect());
        }

        [Fact]
        public void Refuses_an_address_that_does_not_parse()
        {
            // ConnectAt returns false for an incomplete address and reports why in the status
            // message, so no connection is attempted.
            Assert.False(Statuses.ConnectAt(AddIn, "Alrinor AT960", "192.168.0.", out var status));
            Assert.Equal("Invalid IP address", status.generalStatusMsg);
        }

        [Fact]
        public void Lists_the_targets_while_the_beam_is_broken()
        {
            var view = Statuses.ConnectSimulator(AddIn, "Alrinor AT960", out _);
            // Breaking the beam by hand on the connection just opened is the state in which the
            // target list is read.
            LMF.Tracker.Connection.Open.Last().BreakBeamByHand();
            Assert.Contains("B-ProbeB-Probe", view.GetProbingInterface().GetSelectableTargets().targets.Select(t => t.name));
            view.Disconnect();
        }

        [Fact]
        public void Measures_the_reflector_the_beam_is_locked_on()
        {
            var view = Statuses.ConnectSimulator(AddIn, "Alrinor AT960", out _);
            var probe = view.GetProbingInterface();
            var events = new ProbeEvents();
            probe.RegisterProbeEventHandler(events);
            // The returned profiles are discarded. The call comes before Measure, which asks for
            // the Stationary profile by name.
            probe.GetAcquisitionProfiles();

            Assert.True(probe.Measure("Stationary"));

            // Some recorded measurements can carry no point data, so the wait and the pick below
            // both skip those through the null-conditional Count.
            Assert.True(Pipeline.WaitFor(events.Measurements, m => m.pointData?.Count > 0));
            var point = events.Measurements.First(m => m.pointData?.Count > 0).pointData[0];
            // The reflector sits 3 m ahead, so the point's distance from the origin is 3000 in
            // millimetres, checked to 6 decimals.
            Assert.Equal(3000.0, point.point3d.Length(), 6);
            // The simulator's meteo station reads 1013.25 mbar; the host reads it in the unit the add-in declares.
            Assert.Equal(101325.0, UnitOfPressure.Convert(point.pressure.Value, view.GetInstrumentUnitsProfile().PressureUnits, UnitOfPressure.UnitType.Pascal), 6);
            view.Disconnect();
        }

        [Fact]
        public void Locking_twice_on_the_LAS_switches_to_line_scanning_and_a_sweep_arrives_as_a_cloud()
        {
            var view = Statuses.ConnectSimulator(AddIn, "Alrinor AT960", out _);
            var scans = new ScanEvents();
            view.GetScanningInterface().RegisterScannerEventHandler(scans);
            // The connection opened by ConnectSimulator above is the one the beam steps below act
            // on.
            var tracker = LMF.Tracker.Connection.Open.Last();

            // The operator locks on the LAS, breaks the beam and locks again: the add-in hands over to the RDS server.
            tracker.HoldInBeam("LAS");
            tracker.BreakBeamByHand();
            tracker.HoldInBeam("LAS");

            // The test expects 60 points in total, which is the product of the first two trigger
            // arguments, 3 × 20.
            RdsServer.Instance.PullTrigger(3, 20, 100, 5);

            // Waiting for the stopped event means the whole sweep has arrived before its points
            // are summed across every scan measurement.
            Assert.True(Pipeline.WaitFor(scans.Events, e => e == "stopped"));
            Assert.Equal(60, scans.PointsPerMeasurement.Sum());
        }

        [Fact]
        public void The_TrackerPilot_wizards_are_offered_in_the_settings_menu()
        {
            var view = Statuses.ConnectSimulator(AddIn, "Alrinor AT960", out _);
            Assert.True(view.HasSettingsToShow(out var settings));
            // Every name from both wizard enums, the check wizards and the compensation wizards,
            // must appear in the settings the view offers.
            foreach (var wizard in Enum.GetNames(typeof(TrackerPilot.WizardRemoteControl.ECheckWizardType))
                         .Concat(Enum.GetNames(typeof(TrackerPilot.WizardRemoteControl.ECompensationWizardType))))
                Assert.Contains(wizard, settings);
            view.Disconnect();
        }
    }
}
