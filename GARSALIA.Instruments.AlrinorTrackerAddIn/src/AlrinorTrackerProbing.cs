// The probing interface of the tracker add-in: written after AlrinorATScannerProbing, which drives the same
// LMF tracker the same way; the ATS600 area-scan parts (regions, perimeters, overview-camera editing) are left out,
// since the trackers this add-in serves have no area scan.
using LMF.Tracker;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.Enums;
using LMF.Tracker.ErrorHandling;
using LMF.Tracker.Measurements;
using LMF.Tracker.Measurements.Profiles;
using LMF.Tracker.Targets;
using LMF.Tracker.Targets.Probes;
using LMF.Tracker.Targets.Probes.ActiveProbes;
using LMF.Tracker.Targets.Probes.ActiveProbes.TMacs;
using LMF.Tracker.Targets.Probes.ActiveProbes.TProbes;
using LMF.Tracker.Targets.Probes.ActiveProbes.TScans;
using LMF.Tracker.Targets.Probes.ActiveProbes.Tips;
using LMF.Tracker.Targets.Probes.PassiveProbes;
using LMF.Tracker.Targets.Probes.PassiveProbes.BProbes;
using LMF.Tracker.Targets.Reflectors;
using LMF.Tracker.Targets.ScanTargets;
using LMF.Tracker.Triggers;
using LMF.Units;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    /// <summary>
    /// Host-facing probe view of the tracker add-in. It reports the selected or preselected tracker
    /// target, lists and selects targets, maps host acquisition actions onto the tracker's
    /// measurement profiles, starts and stops measurements, and forwards trigger buttons and
    /// measurement events to the host handlers. All tracker access goes through the static
    /// AlrinorMF.Tkr. parent, set through SetParent, supplies connection state, HUD messages and
    /// the stable-wait logic. acProfiles is built by GetAcquisitionProfiles, and
    /// SetCurrentAcquisitionProfile, Measure and StopMeasure read it.
    /// </summary>
    class AlrinorTrackerProbing : ProbeAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerProbing");

        /// <summary>
        /// Set by RegisterProbeEventHandler. An OnTipChange that arrives before registration waits
        /// on this event in a task, and each Set releases one waiting task.
        /// </summary>
        private AutoResetEvent _probingEventHandlerWait = new AutoResetEvent(false);
        /// <summary>
        /// Stays null until the host registers. The forwarding methods skip the call while it is
        /// null, except OnTipChange, which defers the call instead.
        /// </summary>
        private GARSALIA.Instruments.AddInView.ProbeHostEventHandlers _hostProbingEventHandlers;


        /// <summary>
        /// These triggers are looked up at registration. A probe button trigger takes precedence
        /// over a remote control trigger.
        /// </summary>
        private ProbeButtonTrigger _probeButtonTrigger;
        private RemoteControlTrigger _remoteControlTrigger;

        /// <summary>
        /// Measure, StopMeasure, SetCurrentAcquisitionProfile and the error paths of SelectTarget
        /// dereference parent, so SetParent has to be called before any of them.
        /// </summary>
        private AlrinorTrackerAddIn parent;

        /// <summary>
        /// Built lazily by GetInitialProgrammableButtons. SetProgrammableButtons and
        /// OnTriggerHappened use it directly, so that method has to run first.
        /// </summary>
        public ProgrammableButtons programmableButtons = null;
        public ProgrammableButtons programmableRemoteButtons = null;

        /// <summary>
        /// The last host action name accepted by SetCurrentAcquisitionProfile. It can differ from
        /// the tracker's selected profile, e.g. "Stable Points" while the tracker runs
        /// "Stationary".
        /// </summary>
        public string ourActiveProfileName;

        /// <summary>
        /// True while a Stable Points wait runs. While it is set, SetAcquisitionProfiles ignores
        /// changes, and SetCurrentAcquisitionProfile only clears the flag.
        /// </summary>
        public bool isStablePtMeasuring = false;


        public void SetParent(AlrinorTrackerAddIn _parent)
        {
            parent = _parent;
        }

        //Tier 1 Functions
        public override string GetProbeName()
        {
            // This default is kept when there is no tracker or no selected target.
            string probeName = "None Set";
            try
            {
                if (null != AlrinorMF.Tkr)
                {
                    probeName = AlrinorMF.Tkr.Targets?.Selected?.Name ?? "None Set";
                }
            }
            catch (Exception ex)
            {
                // Any tracker exception is logged with its message only, and the default name is
                // returned.
                logger.Debug(ex.Message);
            }
            return probeName;
        }

        public override double GetTipRad()
        {
            // 19.05 mm is the value kept when the selected target matches none of the types below.
            double radiusMM = 19.05;

            if (AlrinorMF.Tkr.Targets.Selected is Reflector)
            {
                // For a reflector, the radius is its SurfaceOffset.
                radiusMM = (AlrinorMF.Tkr.Targets.Selected as Reflector)?.SurfaceOffset.Value ?? 19.05;
            }
            else if (AlrinorMF.Tkr.Targets.Selected is ActiveProbe)
            {
                ActiveProbe aProbe = AlrinorMF.Tkr.Targets?.Selected as ActiveProbe;
                // Tip choice: the selected tip's ball diameter halved, else the first tip's; with
                // no tips the default stays.
                if (null != aProbe?.Tips?.Selected)
                    radiusMM = aProbe.Tips.Selected.BallDiameter.Value / 2.0;
                else if (0 < aProbe?.Tips?.Count)
                    radiusMM = aProbe.Tips[0].BallDiameter.Value / 2.0;
            }
            else if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
            {
                // A passive probe that is not a BProbe, or a BProbe without tip compensation, gets
                // 12.7 mm.
                BProbe bProbe = AlrinorMF.Tkr.Targets?.Selected as BProbe;
                if (null != bProbe?.TipCompensation)
                {
                    radiusMM = bProbe.TipCompensation.BallRadius.Value;
                }
                else
                {
                    radiusMM = 12.7;
                }
            }
            else if (AlrinorMF.Tkr.Targets.Selected is Surface)
            {
                // Scan surfaces have no probe offset, so the radius is 0.
                radiusMM = 0;
            }

            return radiusMM;
        }

        /// <summary>
        /// Looks at the Selected target first and falls back to PreSelected only when nothing is
        /// selected. It returns true when a recognised type was found, filling in radius, name,
        /// selectability and target attributes; otherwise it returns false with the defaults of
        /// 19.05 mm, "None Set", selectable and the default reflector type. The PreSelected branch
        /// handles Reflector, PassiveProbe, Surface and Sphere; the Selected branch also handles
        /// ActiveProbe.
        /// </summary>
        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            radiusMM = 19.05;
            name = "None Set";
            isTargetSelectable = true;

            targAtt = new TargetAttributes();
            // The default type stays unless a branch below sets a more specific one.
            targAtt.targType = targetType.tt_reflector_default; //default

            if (null == AlrinorMF.Tkr.Targets?.Selected)
            {
                if (null == AlrinorMF.Tkr.Targets?.PreSelected)
                {
                    // Neither a selected nor a preselected target: false, with the defaults left
                    // in place.
                    return false;
                }
                else
                {
                    if (AlrinorMF.Tkr.Targets.PreSelected is Reflector)
                    {
                        Reflector reflector = AlrinorMF.Tkr.Targets.PreSelected as Reflector;
                        radiusMM = reflector?.SurfaceOffset.Value ?? 19.05;
                        name = reflector?.Name ?? "None Set";
                        isTargetSelectable = reflector.IsSelectable;
                        // The reflector type comes from name substrings, with the first match in
                        // the order RRR, TBR, Break, Mirror, Cateye, SCE. A name containing both
                        // "TBR" and "Mirror" gets the TBR type; a name with no match keeps the
                        // default reflector type.
                        if (name.Contains("RRR"))
                        {
                            targAtt.targType = targetType.tt_reflector_rrr;
                        }
                        else if (name.Contains("TBR"))
                        {
                            targAtt.targType = targetType.tt_reflector_tbr;
                        }
                        else if (name.Contains("Break"))
                        {
                            targAtt.targType = targetType.tt_reflector_brr;
                        }
                        else if (name.Contains("Mirror"))
                        {
                            targAtt.targType = targetType.tt_reflector_mirror;
                        }
                        else if (name.Contains("Cateye"))
                        {
                            targAtt.targType = targetType.tt_reflector_cateye;
                        }
                        else if (name.Contains("SCE"))
                        {
                            targAtt.targType = targetType.tt_reflector_sce;
                        }
                        return true;
                    }
                    else if (AlrinorMF.Tkr.Targets.PreSelected is PassiveProbe)
                    {
                        // Same radius rule as GetTipRad: the BProbe tip compensation's ball
                        // radius, else 12.7 mm.
                        BProbe bProbe = AlrinorMF.Tkr.Targets?.PreSelected as BProbe;
                        if (null != bProbe?.TipCompensation)
                        {
                            radiusMM = bProbe.TipCompensation.BallRadius.Value;
                        }
                        else
                        {
                            radiusMM = 12.7;
                        }
                        targAtt.targType = targetType.tt_6D_bprobe;
                        // A passive probe that is not a BProbe counts as selectable.
                        isTargetSelectable = bProbe?.IsSelectable ?? true;
                        return true;
                    }
                    else if (AlrinorMF.Tkr.Targets.PreSelected is Surface)
                    {
                        Surface surface = AlrinorMF.Tkr.Targets?.PreSelected as Surface;
                        radiusMM = 0;
                        targAtt.targType = targetType.tt_scantarget;
                        isTargetSelectable = true;
                        name = surface?.Name;
                        return true;
                    }
                    else if (AlrinorMF.Tkr.Targets.PreSelected is Sphere)
                    {
                        Sphere sphere = AlrinorMF.Tkr.Targets?.PreSelected as Sphere;
                        if (null != sphere)
                        {
                            // The Sphere scan target reports half its diameter as the radius.
                            radiusMM = sphere.Diameter.Value / 2.0;
                            targAtt.targType = targetType.tt_scantarget;
                            isTargetSelectable = true;
                            name = sphere.Name;
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }
            else //looking at selected
            {
                if (AlrinorMF.Tkr.Targets.Selected is Reflector)
                {
                    Reflector reflector = AlrinorMF.Tkr.Targets.Selected as Reflector;
                    radiusMM = reflector?.SurfaceOffset.Value ?? 19.05;
                    name = reflector?.Name ?? "None Set";
                    isTargetSelectable = reflector.IsSelectable;
                    if (name.Contains("RRR"))
                    {
                        targAtt.targType = targetType.tt_reflector_rrr;
                    }
                    else if (name.Contains("TBR"))
                    {
                        targAtt.targType = targetType.tt_reflector_tbr;
                    }
                    else if (name.Contains("Break"))
                    {
                        targAtt.targType = targetType.tt_reflector_brr;
                    }
                    else if (name.Contains("Mirror"))
                    {
                        targAtt.targType = targetType.tt_reflector_mirror;
                    }
                    else if (name.Contains("Cateye"))
                    {
                        targAtt.targType = targetType.tt_reflector_cateye;
                    }
                    else if (name.Contains("SCE"))
                    {
                        targAtt.targType = targetType.tt_reflector_sce;
                    }
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is ActiveProbe)
                {
                    ActiveProbe activeProbe = AlrinorMF.Tkr.Targets?.Selected as ActiveProbe;
                    if (null == activeProbe)
                        return false;

                    // Order of choice: the selected tip, then the first tip, then, when the tip
                    // list is empty, radius 0 with the probe's own name.
                    if (null != activeProbe?.Tips?.Selected)
                    {
                        radiusMM = activeProbe.Tips.Selected.BallDiameter.Value / 2.0;
                        name = activeProbe.Tips.Selected.Name;
                    }
                    else if (0 < activeProbe?.Tips?.Count)
                    {
                        radiusMM = activeProbe.Tips[0].BallDiameter.Value / 2.0;
                        name = activeProbe.Tips[0].Name;
                    }
                    else if (0 >= activeProbe?.Tips?.Count)
                    {
                        radiusMM = 0;
                        name = activeProbe.Name;
                    }

                    // The two line-scanner types are marked as unable to accommodate tooling;
                    // other active probes keep the default for canAccommodateTooling. An active
                    // probe of a type not listed keeps the default reflector type and still
                    // returns true.
                    if (activeProbe is LAS)
                    {
                        targAtt.targType = targetType.tt_linescanner_LAS;
                        targAtt.canAccommodateTooling = false;
                    }
                    else if (activeProbe is TScan)
                    {
                        targAtt.targType = targetType.tt_linescanner_tscan;
                        targAtt.canAccommodateTooling = false;
                    }
                    else if (activeProbe is TProbe)
                    {
                        targAtt.targType = targetType.tt_6D_tprobe;
                    }
                    else if (activeProbe is TMacBasic)
                    {
                        targAtt.targType = targetType.tt_6D_tmac_basic;
                    }
                    else if (activeProbe is TMacExtended)
                    {
                        targAtt.targType = targetType.tt_6D_tmac_extended;
                    }
                    else if (activeProbe is TMacFrame)
                    {
                        targAtt.targType = targetType.tt_6D_tmac_frame;
                    }
                    else if (activeProbe is TMacInspect)
                    {
                        targAtt.targType = targetType.tt_6D_tmac_inspect;
                    }
                    else if (activeProbe is TMacMultiface)
                    {
                        targAtt.targType = targetType.tt_6D_tmac_multiface;
                    }

                    isTargetSelectable = activeProbe.IsSelectable;
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
                {
                    BProbe bProbe = AlrinorMF.Tkr.Targets?.Selected as BProbe;
                    if (null != bProbe?.TipCompensation)
                    {
                        radiusMM = bProbe.TipCompensation.BallRadius.Value;
                    }
                    else
                    {
                        radiusMM = 12.7;
                    }
                    targAtt.targType = targetType.tt_6D_bprobe;
                    isTargetSelectable = bProbe?.IsSelectable ?? true;
                    // The name is ProductName followed by Name, the same key that
                    // GetSelectableTargets builds and SelectTarget matches for passive probes. A
                    // null part contributes an empty string.
                    name = bProbe?.ProductName + bProbe?.Name;
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is Surface)
                {
                    Surface surface = AlrinorMF.Tkr.Targets?.Selected as Surface;
                    radiusMM = 0;
                    targAtt.targType = targetType.tt_scantarget;
                    isTargetSelectable = true;
                    name = surface?.Name;
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is Sphere)
                {
                    Sphere sphere = AlrinorMF.Tkr.Targets?.Selected as Sphere;
                    if (null != sphere)
                    {
                        radiusMM = sphere.Diameter.Value / 2.0;
                        targAtt.targType = targetType.tt_scantarget;
                        isTargetSelectable = true;
                        name = sphere.Name;
                        return true;
                    }
                    else
                        return false;
                }
                // A selected target of a type not handled above gives false, with no fallback to
                // PreSelected.
                return false;
            }
        }

        /// <summary>
        /// First tries the Selected target, but only when it is a BProbe, Surface or Sphere. A
        /// selected reflector or active probe falls through to the PreSelected lookup below. A
        /// selected passive probe that is not a BProbe returns false at once.
        /// </summary>
        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            radiusMM = 19.05;
            name = "None Set";
            targAtt = new TargetAttributes();
            targAtt.targType = targetType.tt_reflector_default; //default

            // Unlike GetCurrentTarget, a selected reflector or active probe is not reported here.
            if (null != AlrinorMF.Tkr.Targets?.Selected)
            {
                if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
                {
                    BProbe bProbe = AlrinorMF.Tkr.Targets?.Selected as BProbe;
                    if (null != bProbe)
                    {
                        SelectableTarget bEmulSelectableTarget = new SelectableTarget(targetType.tt_6D_bprobe, true);
                        if (null != bProbe?.TipCompensation)
                        {
                            radiusMM = bProbe.TipCompensation.BallRadius.Value;
                        }
                        else
                        {
                            radiusMM = 12.7;
                        }
                        name = bProbe?.ProductName + bProbe?.Name;

                        targAtt.targType = targetType.tt_6D_bprobe;
                        return true;
                    }
                    else
                        return false;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is Surface)
                {
                    Surface surface = AlrinorMF.Tkr.Targets?.Selected as Surface;
                    radiusMM = 0;
                    targAtt.targType = targetType.tt_scantarget;
                    name = surface?.Name;
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is Sphere)
                {
                    Sphere sphere = AlrinorMF.Tkr.Targets?.Selected as Sphere;
                    if (null != sphere)
                    {
                        radiusMM = sphere.Diameter.Value / 2.0;
                        targAtt.targType = targetType.tt_scantarget;
                        name = sphere.Name;
                        return true;
                    }
                    else
                        return false;
                }
            }
            //if selected not set, try to find preselected
            if (null == AlrinorMF.Tkr.Targets?.PreSelected)
            {
                // With no handled Selected target and no PreSelected target, the result is false
                // with the defaults.
                return false;
            }
            else
            {
                // PreSelected passive probes are not handled in this lookup, so they end in the
                // final false.
                if (AlrinorMF.Tkr.Targets.PreSelected is Reflector)
                {
                    Reflector reflector = AlrinorMF.Tkr.Targets.PreSelected as Reflector;
                    radiusMM = reflector?.SurfaceOffset.Value ?? 19.05;
                    name = reflector?.Name ?? "None Set";
                    if (name.Contains("RRR"))
                    {
                        targAtt.targType = targetType.tt_reflector_rrr;
                    }
                    else if (name.Contains("TBR"))
                    {
                        targAtt.targType = targetType.tt_reflector_tbr;
                    }
                    else if (name.Contains("Break"))
                    {
                        targAtt.targType = targetType.tt_reflector_brr;
                    }
                    else if (name.Contains("Mirror"))
                    {
                        targAtt.targType = targetType.tt_reflector_mirror;
                    }
                    else if (name.Contains("Cateye"))
                    {
                        targAtt.targType = targetType.tt_reflector_cateye;
                    }
                    else if (name.Contains("SCE"))
                    {
                        targAtt.targType = targetType.tt_reflector_sce;
                    }
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.PreSelected is Surface)
                {
                    Surface surface = AlrinorMF.Tkr.Targets?.PreSelected as Surface;
                    radiusMM = 0;
                    targAtt.targType = targetType.tt_scantarget;
                    name = surface?.Name;
                    return true;
                }
                else if (AlrinorMF.Tkr.Targets.PreSelected is Sphere)
                {
                    Sphere sphere = AlrinorMF.Tkr.Targets?.PreSelected as Sphere;
                    if (null != sphere)
                    {
                        radiusMM = sphere.Diameter.Value / 2.0;
                        targAtt.targType = targetType.tt_scantarget;
                        name = sphere.Name;
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Builds one entry for each selectable Reflector, Surface, Sphere or BProbe target. An
        /// entry is flagged lastSelected when its name equals the preselected target (for
        /// reflectors, surfaces and spheres) or the selected target (for BProbes). When nothing
        /// matched, the first entry is flagged, so a non-empty list always offers the host a
        /// default.
        /// </summary>
        public override SelectableTargets GetSelectableTargets()
        {
            SelectableTargets targets = new SelectableTargets();
            bool foundLastSelected = false;

            foreach (Target target in AlrinorMF.Tkr.Targets)
            {
                if (target.IsSelectable)
                {
                    if (target is Reflector)
                    {
                        Reflector refl = target as Reflector;
                        // Each reflector starts with the default type, which the name substrings
                        // below refine as in GetCurrentTarget. Its radial and planar offsets are
                        // both the surface offset.
                        SelectableTarget sTarg = new SelectableTarget(targetType.tt_reflector_default, true);
                        sTarg.name = refl.ToString();
                        sTarg.radialOffset = refl.SurfaceOffset.Value;
                        sTarg.planarOffset = refl.SurfaceOffset.Value;
                        sTarg.lastSelected = false;
                        if (sTarg.name.Contains("RRR"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_rrr;
                        }
                        else if (sTarg.name.Contains("TBR"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_tbr;
                        }
                        else if (sTarg.name.Contains("Break"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_brr;
                        }
                        else if (sTarg.name.Contains("Mirror"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_mirror;
                        }
                        else if (sTarg.name.Contains("Cateye"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_cateye;
                        }
                        else if (sTarg.name.Contains("SCE"))
                        {
                            sTarg.targAtt.targType = targetType.tt_reflector_sce;
                        }
                        // The comparison uses the string form of PreSelected, and reflector
                        // entries are named by refl.ToString().
                        if (AlrinorMF.Tkr.Targets.PreSelected.ToString().Equals(sTarg.name))
                        {
                            sTarg.lastSelected = true;
                            foundLastSelected = true;
                        }
                        targets.targets.Add(sTarg);
                    }
                    if (target is Surface)
                    {
                        Surface surface = target as Surface;
                        SelectableTarget sTarg = new SelectableTarget(targetType.tt_scantarget, true);
                        sTarg.name = surface.Name;
                        sTarg.radialOffset = 0;
                        sTarg.planarOffset = 0;
                        sTarg.lastSelected = false;
                        if (AlrinorMF.Tkr.Targets.PreSelected.ToString().Equals(sTarg.name))
                        {
                            sTarg.lastSelected = true;
                            foundLastSelected = true;
                        }
                        targets.targets.Add(sTarg);
                    }
                    if (target is Sphere)
                    {
                        Sphere sp = target as Sphere;
                        SelectableTarget sTarg = new SelectableTarget(targetType.tt_scantarget, true);
                        sTarg.name = sp.Name;
                        sTarg.radialOffset = 0;
                        sTarg.planarOffset = 0;
                        sTarg.lastSelected = false;
                        if (AlrinorMF.Tkr.Targets.PreSelected.ToString().Equals(sTarg.name))
                        {
                            sTarg.lastSelected = true;
                            foundLastSelected = true;
                        }
                        targets.targets.Add(sTarg);
                    }
                    else if (target is PassiveProbe)
                    {
                        BProbe bp = target as BProbe;
                        if (null != bp)
                        {
                            SelectableTarget sTarg = new SelectableTarget(targetType.tt_6D_bprobe, true);
                            // The entry name is ProductName followed by Name, the key SelectTarget
                            // searches for. The offsets are set only when tip compensation exists;
                            // otherwise they keep the SelectableTarget defaults.
                            sTarg.name = target.ProductName + target.Name;
                            if (null != bp?.TipCompensation)
                            {
                                sTarg.radialOffset = bp.TipCompensation.BallRadius.Value;
                                sTarg.planarOffset = bp.TipCompensation.BallRadius.Value;
                                sTarg.lastSelected = false;
                            }
                            // Probe entries are compared with the Selected target, not
                            // PreSelected.
                            if (null != AlrinorMF.Tkr.Targets.Selected && AlrinorMF.Tkr.Targets.Selected.ToString().Equals(sTarg.name))
                            {
                                sTarg.lastSelected = true;
                                foundLastSelected = true;
                            }
                            targets.targets.Add(sTarg);
                        }
                    }
                }
            }
            // Here no entry matched, so the first one becomes the default choice.
            if (!foundLastSelected)
            {
                if (targets.targets.Count > 0)
                    targets.targets[0].lastSelected = true;
            }
            return targets;
        }

        /// <summary>
        /// When name differs from the preselected target's string, the targets are searched in a
        /// fixed order and the first match is selected: reflectors by Name, passive probes by
        /// ProductName + Name, then surfaces, then spheres by Name. When name equals the
        /// preselected target, only a selected passive probe can be switched, either to a reflector
        /// or to another passive probe.
        /// </summary>
        public override bool SelectTarget(string name)
        {
            if (!AlrinorMF.Tkr.Targets.PreSelected.ToString().Equals(name))
            {
                Reflector reflector = (from t in AlrinorMF.Tkr.Targets.OfType<Reflector>() where t.Name.Equals(name) select t).FirstOrDefault();
                if (null == reflector)
                {
                    // Passive probes are matched on ProductName + Name, the same string that
                    // GetSelectableTargets and GetCurrentTarget produce.
                    PassiveProbe bprobe = (from t in AlrinorMF.Tkr.Targets.OfType<PassiveProbe>() where (t.ProductName + t.Name).Equals(name) select t).FirstOrDefault();
                    if (null != bprobe)
                    {
                        bprobe.Select();
                        return true;
                    }
                    else
                    {
                        Surface surface = (from t in AlrinorMF.Tkr.Targets.OfType<Surface>() where t.Name.Equals(name) select t).FirstOrDefault();
                        if (null != surface)
                        {
                            // A failed surface selection is reported as an LmfException. It is
                            // logged, shown on the HUD as title, description and solution lines,
                            // and false is returned.
                            try
                            {
                                surface.Select();
                                return true;
                            }
                            catch (LmfException e)
                            {
                                string exceptnErrMsg = e.Number.ToString() + " " + e.Title + " " + e.Message;
                                logger.Debug("LLLLLLLL exception selecting surface: " + exceptnErrMsg);
                                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                                return false;
                            }
                        }
                        else
                        {
                            Sphere sphere = (from t in AlrinorMF.Tkr.Targets.OfType<Sphere>() where t.Name.Equals(name) select t).FirstOrDefault();
                            if (null != sphere)
                            {
                                // A failed sphere selection is handled the same way as a failed
                                // surface selection.
                                try
                                {
                                    sphere.Select();
                                    return true;
                                }
                                catch (LmfException e)
                                {
                                    string exceptnErrMsg = e.Number.ToString() + " " + e.Title + " " + e.Message;
                                    logger.Debug("LLLLLLLL exception selecting surface: " + exceptnErrMsg);
                                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                    reflector.Select();
            }
            else if (null != AlrinorMF.Tkr.Targets?.Selected) //selected and want to change selected.. only supporting selecting a reflector if selected is a probe, since don't know if changing to a scanning probe is desired
            {
                if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
                {
                    if (!AlrinorMF.Tkr.Targets.Selected.ToString().Equals(name))
                    {
                        Reflector reflector = (from t in AlrinorMF.Tkr.Targets.OfType<Reflector>() where t.Name.Equals(name) select t).FirstOrDefault();
                        if (null == reflector)
                        {
                            PassiveProbe bprobe = (from t in AlrinorMF.Tkr.Targets.OfType<PassiveProbe>() where (t.ProductName + t.Name).Equals(name) select t).FirstOrDefault();
                            if (null != bprobe)
                            {
                                bprobe.Select();
                            }
                            else return false;
                        }
                        else
                            reflector.Select();
                    }
                }
            }
            return true;
        }
        //end Tier 1 Functions

        //Tier2 Functions
        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            // The tracker always accepts separate measure and stop commands.
            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            // A button set named "Not Set" is treated as absent and rebuilt with the defaults.
            if ((null != programmableButtons) && (programmableButtons.name == "Not Set"))
                programmableButtons = null;

            if (null == programmableButtons || (programmableButtons?.name == "Not Set"))
            {
                // Eight entries, two for each of buttons 1 to 4: hitType 0 and hitType 2.
                // OnTriggerHappened sends hitType 0 on button down and hitType 2 on button up.
                Dictionary<string, ProgrammableButton> buttons = new Dictionary<string, ProgrammableButton>();
                buttons.Add("A", new ProgrammableButton { buttonNum = 1, hitType = 0 });
                buttons.Add("ADc", new ProgrammableButton { buttonNum = 1, hitType = 2 });
                buttons.Add("B", new ProgrammableButton { buttonNum = 2, hitType = 0 });
                buttons.Add("BDc", new ProgrammableButton { buttonNum = 2, hitType = 2 });
                buttons.Add("C", new ProgrammableButton { buttonNum = 3, hitType = 0 });
                buttons.Add("CDc", new ProgrammableButton { buttonNum = 3, hitType = 2 });
                buttons.Add("D", new ProgrammableButton { buttonNum = 4, hitType = 0 });
                buttons.Add("DDc", new ProgrammableButton { buttonNum = 4, hitType = 2 });
                programmableButtons = new ProgrammableButtons("TProbe Buttons", buttons);

                // The four functions are registered first, then given to the press entries
                // (hitType 0). The release entries are left without a function.
                programmableButtons.AddFunction("Measure/Stop");
                programmableButtons.AddFunction("Next/Confirm");
                programmableButtons.AddFunction("Delete Last Pt");
                programmableButtons.AddFunction("Iterate Meas Profile");

                programmableButtons.SetButtonFunction(buttons["A"], "Measure/Stop");
                programmableButtons.SetButtonFunction(buttons["B"], "Next/Confirm");
                programmableButtons.SetButtonFunction(buttons["C"], "Delete Last Pt");
                programmableButtons.SetButtonFunction(buttons["D"], "Iterate Meas Profile");
            }

            return programmableButtons;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (null == progButtons)
                return false;

            // Copies the host's settings into the existing object, which
            // GetInitialProgrammableButtons must already have created.
            programmableButtons.Set(progButtons);

            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            // Created empty on the first call; later calls return the same object.
            if (null == programmableRemoteButtons)
                programmableRemoteButtons = new ProgrammableButtons();

            return programmableRemoteButtons;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            double radiusMM;
            string name;
            bool isTargetSelectable;
            TargetAttributes targAtt = new TargetAttributes();
            targAtt.targType = targetType.tt_reflector_default;
            // True only when a current target exists and its type is the TProbe type; every other
            // target, or none, gives false.
            if (GetCurrentTarget(out radiusMM, out name, out isTargetSelectable, out targAtt))
            {
                if (null == targAtt)
                    return false;

                if (targAtt.targType != targetType.tt_6D_tprobe)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }
        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (null == progButtons)
                return false;

            // Copies into the existing remote set, which GetInitialProgrammableRemoteButtons
            // creates.
            programmableRemoteButtons.Set(progButtons);

            return true;
        }

        //AcquisitionProfileNames
        public override ActionProfiles GetAcquisitionProfiles()
        {
            //called at startup if isProbing and if state changes form connected to notConnected (ie isProbing)

            if (null == acProfiles)
                acProfiles = new ActionProfiles();

            // Adds host actions for the tracker profiles named Stationary, Continuous Distance and
            // Continuous Time, plus a Stable Points action. Each is added only when an action of
            // that name is missing, so repeated calls keep the existing actions and any parameters
            // the host edited.
            MeasurementProfileCollection lfmProfiles = AlrinorMF.Tkr.Measurement.Profiles;
            //match the number of profiles, just to check if existance of action
            for (int i = 0; i < lfmProfiles.Count; i++)
            {
                if (lfmProfiles[i].Name == "Stationary" && !acProfiles.HasActionByName("Stationary"))
                {
                    InstrumentAction action = new InstrumentAction(InstrumentAction.AcType.SinglePt);
                    action.name = "Stationary";
                    // The Accuracy list starts on Fast, then the tracker's current accuracy is
                    // selected by its enum name, e.g. EAccuracy.Precise selects "Precise".
                    ActionParamStringList accuracy = new ActionParamStringList("Accuracy", "Fast");
                    accuracy.AddMode("Fast", true);
                    accuracy.AddMode("Standard", false);
                    accuracy.AddMode("Precise", false);
                    StationaryMeasurementProfile profile = lfmProfiles[i] as StationaryMeasurementProfile;
                    accuracy.SelectParam(profile.Accuracy.Value.ToString());
                    action.parameters.Add(accuracy);
                    acProfiles.acs.Add(action);
                }
            }
            if (!acProfiles.HasActionByName("Stable Points"))
            {
                InstrumentAction actionStable = new InstrumentAction(InstrumentAction.AcType.StablePt);
                actionStable.name = "Stable Points";
                // Stable Points is added whatever profiles the tracker has. Its space and time
                // parameters stay on the host side, because SetAcquisitionProfiles finds no
                // tracker profile of that name to copy them to.
                ActionParamDoubleWithRange stableSpace = new ActionParamDoubleWithRange("Stable Space", 0.1, 0.01, 1000, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange stableTime = new ActionParamDoubleWithRange("Stable Time", 1.0, 0.01, 100, InstrumentActionParameter.UnitType.time_sec);
                actionStable.parameters.Add(stableSpace);
                actionStable.parameters.Add(stableTime);
                acProfiles.acs.Add(actionStable);
            }
            for (int i = 0; i < lfmProfiles.Count; i++)
            {
                if (lfmProfiles[i].Name == "Continuous Distance")
                {
                    if (!acProfiles.HasActionByName("Continuous Distance"))
                    {
                        InstrumentAction action = new InstrumentAction(InstrumentAction.AcType.SpatialScan);
                        action.name = "Continuous Distance";
                        ContinuousDistanceProfile profile = lfmProfiles[i] as ContinuousDistanceProfile;
                        // The initial value and range come from the tracker profile. The three SMR
                        // flags are host-only parameters that Measure reads later.
                        ActionParamDoubleWithRange separation = new ActionParamDoubleWithRange("Separation",
                            profile.DistanceSeparation.Value,
                            profile.DistanceSeparation.MinValue, profile.DistanceSeparation.MaxValue,
                            InstrumentActionParameter.UnitType.length);
                        ActionParamBool stableStartForSMR = new ActionParamBool("Stable Start for SMR", true);
                        ActionParamBool loopToIterateForSMR = new ActionParamBool("Loop to Iterate for SMR", false);
                        ActionParamBool stableToIterateForSMR = new ActionParamBool("Stable to Iterate for SMR", false);
                        action.parameters.Add(separation);
                        action.parameters.Add(stableStartForSMR);
                        action.parameters.Add(loopToIterateForSMR);
                        action.parameters.Add(stableToIterateForSMR);
                        acProfiles.acs.Add(action);
                    }
                }
                else if (lfmProfiles[i].Name == "Continuous Time")
                {

                    if (!acProfiles.HasActionByName("Continuous Time"))
                    {
                        InstrumentAction action = new InstrumentAction(InstrumentAction.AcType.TemporalScan);
                        action.name = "Continuous Time";
                        ContinuousTimeProfile profile = lfmProfiles[i] as ContinuousTimeProfile;
                        // The time separation, in milliseconds, is taken from the tracker's
                        // Continuous Time profile with its range.
                        ActionParamDoubleWithRange timeSeparation = new ActionParamDoubleWithRange("Time Separation",
                            profile.TimeSeparation.Value,
                            profile.TimeSeparation.MinValue, profile.TimeSeparation.MaxValue,
                            InstrumentActionParameter.UnitType.time_milliSec);
                        ActionParamBool stableStartForSMR = new ActionParamBool("Stable Start for SMR", true);
                        action.parameters.Add(timeSeparation);
                        action.parameters.Add(stableStartForSMR);
                        acProfiles.acs.Add(action);
                    }
                }
            }

            return acProfiles;
        }

        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            // While a stable-point wait or a tracker measurement is running, the incoming profiles
            // are dropped and true is returned.
            if (isStablePtMeasuring || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
                return true;

            if (null == acProfiles)
                acProfiles = new ActionProfiles();

            bool changed = false;
            // Actions the stored profiles don't know are ignored. For each known action, every
            // parameter is copied into the stored action, then the relevant values are written to
            // the tracker profile of the same name.
            foreach (InstrumentAction action in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(action.name))
                {
                    foreach (InstrumentActionParameter param in action.parameters)
                    {
                        acProfiles.GetActionByName(action.name).GetParameterByName(param.name).SetEqualTo(param);
                        changed = true;
                    }
                    //need to copy these params back to alrinor measure profiles
                    MeasurementProfileCollection lfmProfiles = AlrinorMF.Tkr.Measurement.Profiles;
                    //match the number of profiles, just to check if existance of action
                    for (int i = 0; i < lfmProfiles.Count; i++)
                    {
                        if (lfmProfiles[i].Name == action.name)
                        {
                            if (lfmProfiles[i].Name == "Stationary")
                            {
                                StationaryMeasurementProfile profile = lfmProfiles[i] as StationaryMeasurementProfile;
                                // "Fast", "Standard" and "Precise" map to EAccuracy; any other
                                // value, such as "Outdoor", leaves the tracker accuracy unchanged.
                                // SetCurrentAcquisitionProfile turns "Outdoor" into a switch to
                                // the Outdoor profile.
                                ActionParamString accuracy = (action.GetParameterByName("Accuracy") as ActionParamStringList).GetSelected();
                                if (accuracy.value == "Fast")
                                {
                                    profile.Accuracy.Value = EAccuracy.Fast;
                                }
                                else if (accuracy.value == "Standard")
                                {
                                    profile.Accuracy.Value = EAccuracy.Standard;
                                }
                                else if (accuracy.value == "Precise")
                                {
                                    profile.Accuracy.Value = EAccuracy.Precise;
                                }
                                // Two Face is optional; when it is absent, the profile's TwoFace
                                // setting stays as it is.
                                ActionParamBool dblFaceParam = (action.GetParameterByName("Two Face")) as ActionParamBool;
                                if (dblFaceParam != null)
                                    profile.TwoFace.Value = dblFaceParam.value;
                            }
                            else if (lfmProfiles[i].Name == "Continuous Time")
                            {
                                ContinuousTimeProfile profile = lfmProfiles[i] as ContinuousTimeProfile;
                                ActionParamDoubleWithRange timeSeparation = action.GetParameterByName("Time Separation") as ActionParamDoubleWithRange;
                                profile.TimeSeparation.Value = timeSeparation.value;
                            }
                            else if (lfmProfiles[i].Name == "Continuous Distance")
                            {
                                ContinuousDistanceProfile profile = lfmProfiles[i] as ContinuousDistanceProfile;
                                ActionParamDoubleWithRange separation = action.GetParameterByName("Separation") as ActionParamDoubleWithRange;
                                profile.DistanceSeparation.Value = separation.value;
                            }
                        }
                        //also here we set the outdoor profile if necessary
                        else if (lfmProfiles[i].Name == "Outdoor" && action.name == "Stationary")
                        {
                            // When the loop meets the tracker's Outdoor profile during a
                            // Stationary action, the Two Face value is written to the Stationary
                            // profile, not to Outdoor.
                            for (int j = 0; j < lfmProfiles.Count; j++)
                            {
                                if (lfmProfiles[j].Name == "Stationary")
                                {
                                    StationaryMeasurementProfile profile = lfmProfiles[j] as StationaryMeasurementProfile;
                                    ActionParamBool dblFaceParam = (action.GetParameterByName("Two Face")) as ActionParamBool;
                                    if (dblFaceParam != null)
                                        profile.TwoFace.Value = dblFaceParam.value;
                                }
                            }
                        }
                    }
                }
            }

            // True as soon as any parameter was copied into a stored action, even when no tracker
            // profile matched.
            return changed;
        }
        public override string GetCurrentAcquisitionProfile()
        {
            // An empty string means no profile, or a profile without a name, is selected.
            if (null == AlrinorMF.Tkr.Measurement.Profiles.Selected) return "";
            if (null == AlrinorMF.Tkr.Measurement.Profiles.Selected.Name) return "";

            // The Outdoor and Stationary tracker profiles both report the host's active name, or
            // "Stationary", so the host sees one profile for the two tracker profiles.
            if (AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Outdoor") || AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Stationary"))
            {
                if (!string.IsNullOrEmpty(ourActiveProfileName)) return ourActiveProfileName;
                else return "Stationary";
            }
            else
            {
                // Any other profile is reported under its tracker name.
                return AlrinorMF.Tkr.Measurement.Profiles.Selected.Name;
            }
        }

        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            // After a drive command, a request to reselect the already active profile is absorbed
            // once: the drive flag is cleared and nothing else changes.
            if ((parent._lastCommandWasDrive) && (ourActiveProfileName == acProfileName))
            {
                parent._lastCommandWasDrive = false;
                return true;
            }

            // Measure saves isStablePtMeasuring before calling here. A second Stable Points press
            // therefore still sees the flag as set after this line clears it, and stops.
            if (isStablePtMeasuring || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
            {
                isStablePtMeasuring = false;
                return true;
            }

            // Only names that acProfiles knows become the remembered active name; acProfiles must
            // already exist.
            if (acProfiles.HasActionByName(acProfileName))
            {
                ourActiveProfileName = acProfileName;
            }

            // The host's Two Face setting is copied to the tracker's Stationary profile; with no
            // Two Face parameter, false is used.
            if (acProfileName.Contains("Stationary"))
            {
                MeasurementProfileCollection lfmProfiles = AlrinorMF.Tkr.Measurement.Profiles;
                //one-button press toggles Outdoor->Stationary but the primary profile is stationary
                for (int i = 0; i < lfmProfiles.Count; i++)
                {
                    if (lfmProfiles[i].Name == "Stationary")
                    {
                        ActionParamBool twoFace = acProfiles.GetActionByName("Stationary").GetParameterByName("Two Face") as ActionParamBool;
                        var profile = lfmProfiles[i] as StationaryMeasurementProfile;
                        if (null != profile)
                            profile.TwoFace.Value = (null == twoFace) ? false : twoFace.value;
                    }
                }
            }
            // Stable Points runs on the tracker's Stationary profile with two-face off. Renaming
            // acProfileName sends it through the Stationary branch below, e.g. "Stable Points"
            // becomes "Stationary".
            if (acProfileName.Contains("Stable Points"))
            {
                acProfileName = "Stationary";
                MeasurementProfileCollection lfmProfiles = AlrinorMF.Tkr.Measurement.Profiles;
                //one-button press toggles Outdoor->Stationary but the primary profile is stationary
                for (int i = 0; i < lfmProfiles.Count; i++)
                {
                    if (lfmProfiles[i].Name == "Stationary")
                    {
                        var profile = lfmProfiles[i] as StationaryMeasurementProfile;
                        if (null != profile)
                            profile.TwoFace.Value = false;
                    }
                }
            }

            if (acProfileName.Contains("Stationary"))
            {
                // Unless Accuracy is "Outdoor", the tracker profile whose name equals
                // acProfileName is selected.
                ActionParamString accuracy = (acProfiles.GetActionByName("Stationary").GetParameterByName("Accuracy") as ActionParamStringList)?.GetSelected();
                //A neet hack to make alrinor's two profiles (stationary and outdoor) have a single button on our screen
                //We make it so when we select "Outdoor" both profiles are "Outdoor" and when we switch back, both profiles are "Stationary"
                //
                //So OUR concept of a stationary profile INCLUDES the logic to flip to their outdoor profile if desired
                //
                if ((null != accuracy) && (accuracy.value == "Outdoor"))
                {
                    MeasurementProfile outdoorProfile = AlrinorMF.Tkr.Measurement.Profiles.FirstOrDefault(t => t.Name.Equals("Outdoor"));
                    // When Outdoor is already selected, the result is true; false only when the
                    // tracker has no Outdoor profile.
                    if (null != outdoorProfile && outdoorProfile.Name != AlrinorMF.Tkr.Measurement.Profiles.Selected.Name)
                    {
                        try
                        {
                            outdoorProfile.Select();
                            return true;
                        }
                        catch (LmfException e)
                        {
                            // A failed selection is logged, shown on the HUD and returns false.
                            string exceptnErrMsg = "Following Exceptions were thrown:";
                            exceptnErrMsg += e.Number.ToString() + " " + e.Title + " " + e.Message;
                            logger.Debug("LLLLLLLL exception starting measurement: " + exceptnErrMsg);
                            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                            return false;
                        }
                    }
                    else return (null != outdoorProfile);
                }
                else
                {
                    // When the tracker already runs a profile of this name, the result is true and
                    // nothing is sent to the tracker.
                    if (!AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Equals(acProfileName))
                    {
                        MeasurementProfile stationaryProfile = AlrinorMF.Tkr.Measurement.Profiles.FirstOrDefault(t => t.Name.Equals(acProfileName));
                        if (null != stationaryProfile && stationaryProfile.Name != AlrinorMF.Tkr.Measurement.Profiles.Selected.Name)
                        {
                            try
                            {
                                stationaryProfile.Select();
                                return true;
                            }
                            catch (LmfException e)
                            {
                                string exceptnErrMsg = "Following Exceptions were thrown:";
                                exceptnErrMsg += e.Number.ToString() + " " + e.Title + " " + e.Message;
                                logger.Debug("LLLLLLLL exception starting measurement: " + exceptnErrMsg);
                                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                                return false;
                            }
                        }
                        else
                        {
                            // The names already differ at this point, so reaching here means the
                            // tracker has no profile with that name, and false is returned.
                            return (null != stationaryProfile);
                        }
                    }
                    else //nothing more to do, current profile already has the same name as acProfileName, we need nothing to execute
                        return true;
                }
            }
            else
            {
                // Any other name selects the tracker profile of the same name, e.g. "Continuous
                // Time" or "Continuous Distance".
                if (!AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Equals(acProfileName))
                {
                    MeasurementProfile profileToSelect = AlrinorMF.Tkr.Measurement.Profiles.FirstOrDefault(t => t.Name.Equals(acProfileName));
                    if (null != profileToSelect && profileToSelect.Name != AlrinorMF.Tkr.Measurement.Profiles.Selected.Name)
                    {
                        try
                        {
                            profileToSelect.Select();
                            return true;
                        }
                        catch (LmfException e)
                        {
                            string exceptnErrMsg = "Following Exceptions were thrown:";
                            exceptnErrMsg += e.Number.ToString() + " " + e.Title + " " + e.Message;
                            logger.Debug("LLLLLLLL exception starting measurement: " + exceptnErrMsg);
                            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                            return false;
                        }
                    }
                    else
                    {
                        return (null != profileToSelect);
                    }
                }
                else
                    return true;
            }
        }





        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            // No parameters change; the returned action is only a copy of the input, and false
            // means the copy was null.
            updatedProfile = profile.MakeCopy();
            if (null == updatedProfile)
                return false;

            return true;
        }


        /// <summary>
        /// Measures with the action last accepted by SetCurrentAcquisitionProfile.
        /// </summary>
        public bool Measure() { return Measure(ourActiveProfileName); }

        /// <summary>
        /// Refuses to measure when the tracker is not connected or the scanner is on. Otherwise it
        /// selects the tracker profile for the action, applies per-target rules, and then either
        /// hands over to the parent's stable wait or starts a tracker measurement. True means a
        /// measurement or a wait was started.
        /// </summary>
        public override bool Measure(string acquisitionName)
        {
            if (!parent.IsLMFConnected())
                return false;

            if (parent.scannerOn)
                return false;

            // Saved before SetCurrentAcquisitionProfile, which can clear the drive flag.
            bool prevCommandWasDrive = parent._lastCommandWasDrive;

            // Saved before SetCurrentAcquisitionProfile, which clears isStablePtMeasuring when it
            // is set; the Stable Points toggle below depends on this.
            bool wasStablePtMeasuring = isStablePtMeasuring;
            if (!SetCurrentAcquisitionProfile(acquisitionName)) return false;

            InstrumentAction profile = acProfiles.GetActionByName(acquisitionName);
            if (null == profile) return false;

            // With an active probe, a measurement that is still starting blocks every action
            // except Stable Points, and the HUD is reset to ready.
            if (AlrinorMF.Tkr.Targets.Selected is ActiveProbe)
            {
                if ((AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.StartingMeasurement &&
                    profile.ActionType != InstrumentAction.AcType.StablePt))
                {
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    return false;
                }
            }
            else
            {
                // For other targets, the loop check starts off and is configured below from the
                // action's parameters.
                parent.loopCheckOn = false;
                if (profile.ActionType == InstrumentAction.AcType.SpatialScan)
                {
                    // loopVal is 6.0 unless "Loop to Iterate for SMR" is on and a Separation
                    // exists. A separation below 2.0 is doubled: 1.5 becomes 3.0, while 2.5 stays
                    // 2.5.
                    parent.loopVal = 6.0;
                    ActionParamBool stableCont = profile.GetParameterByName("Loop to Iterate for SMR") as ActionParamBool;
                    if (null != stableCont)
                    {
                        if (stableCont?.value == true)
                        {
                            ActionParamDoubleWithRange dblParam = profile.GetParameterByName("Separation") as ActionParamDoubleWithRange;
                            if (null != dblParam)
                            {
                                parent.loopVal = dblParam.value;
                                parent.loopCheckOn = true;
                                if (parent.loopVal < 2.0) parent.loopVal *= 2.0;
                            }
                        }
                    }
                }
                if (profile.ActionType == InstrumentAction.AcType.SpatialScan ||
                    profile.ActionType == InstrumentAction.AcType.TemporalScan)
                {
                    // With "Stable Start for SMR" on, the parent waits for the target to be stable
                    // and starts the measurement itself, so this method returns true without
                    // starting anything.
                    ActionParamBool stableCont = profile.GetParameterByName("Stable Start for SMR") as ActionParamBool;
                    if (null != stableCont)
                    {
                        if (stableCont?.value == true)
                        {
                            //so apparently SMR has a beep because we're starting a measurement (so start dist meas before starting message)
                            //and so we have to stall the SMR response as well as measurement start..
                            parent.BeginWaitForStableAndRestartMeas();
                            return true;
                        }
                    }
                }
                // After a drive-to-point with a lock wait, two-face is switched off on the
                // selected Stationary profile.
                if (prevCommandWasDrive)
                {
                    if (parent.waitForLockAfterDriveToPoint == true)
                    {
                        //this is where we make sure that two face is off for SMR
                        StationaryMeasurementProfile selectedProfile = AlrinorMF.Tkr.Measurement.Profiles.Selected as StationaryMeasurementProfile;
                        if (selectedProfile?.TwoFace.Value == true) selectedProfile.TwoFace.Value = false;
                    }
                }
            }

            // Stable Points toggles: the first press starts the parent's stable wait and returns
            // true; a second press stops the measurement and returns false.
            if (acquisitionName == "Stable Points")
            {
                if (!wasStablePtMeasuring)
                {
                    isStablePtMeasuring = true;
                    parent.BeginWaitForStableAndRestartMeas();
                    return true;
                }
                else //meas says we're stopping the light, we are NOT stopping the light so force the state to stop
                {
                    isStablePtMeasuring = false;
                    parent.StopMeasurement();
                    return false;
                }

            }
            else
            {
                isStablePtMeasuring = false;
                try
                {
                    logger.Debug(">>>>>>>>>>>calling Startmeasurement");
                    // Single-point actions set the parent's measuringPoint; the loop point count
                    // is reset at every start.
                    if ((profile.ActionType == InstrumentAction.AcType.SinglePt))
                    {
                        parent.measuringPoint = true;
                    }
                    parent.loopPtsTaken = 0;
                    AlrinorMF.Tkr.Measurement.StartMeasurement();
                    return true;
                }
                catch (LmfException e)
                {
                    string exceptnErrMsg = "Following Exceptions were thrown:\n\n";
                    exceptnErrMsg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                    logger.Debug("LLLLLLLL exception starting measurement: " + exceptnErrMsg);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Title + Environment.NewLine + e.Description + Environment.NewLine + e.Solution);
                }

                // Reached only after a start failed with an LmfException.
                parent.measuringPoint = false;
                parent.SendHUDStatusMsg(hudStatusType.ready);
                return false;
            }
        }

        /// <summary>
        /// Does nothing while the scanner is on. For a single-point action it cancels only a
        /// pending stable wait and returns false. For any other or unknown action it stops the
        /// measurement and returns true.
        /// </summary>
        public override bool StopMeasure(string acquisitionName)
        {
            if (parent.scannerOn) return false;
            isStablePtMeasuring = false;
            InstrumentAction profile = acProfiles.GetActionByName(acquisitionName);
            if (null != profile && profile.ActionType == InstrumentAction.AcType.SinglePt)
            {
                // The measurement itself is left alone. Only a pending stable wait is cancelled,
                // and the HUD beam state is refreshed.
                if (parent.isWaitingForStable)
                {
                    parent.StopWaitForStable();
                    parent.UpdateHUDStatusBeamState(true);
                }
                return false;
            }
            else
            {
                // Stopping also cancels a pending minimum-motion wait and clears measuringPoint.
                parent.CancelWaitForMinMotion();
                parent.StopMeasurement();
                parent.measuringPoint = false;
            }
            return true;
        }

        public override bool QueryPosition(out InstrumentAction pos)
        {
            // Position queries are not supported; the result is always false with no position.
            pos = null;
            return false;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            // A fixed transform that does not depend on the tracker: translated to z = -50 with a
            // default rotation.
            NTransform xform = new NTransform();
            NVector tt = new NVector(0, 0, -50);
            xform.SetTranslation(tt);
            NAngleVector rr = new NAngleVector();
            xform.SetRotation(rr);

            return xform;
        }

        //Tier3
        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            //this method is called by addin framework for object of this type after the ProbeEventHandlerWait is instantiated
            _hostProbingEventHandlers = handler;
            // Releases one task waiting in OnTipChange.
            _probingEventHandlerWait.Set();
        }

        /// <summary>
        /// Subscribes OnTriggerHappened to the collection's TriggerHappened event when a probe
        /// button trigger exists, or else a remote control trigger. Each call adds one
        /// subscription; with neither trigger, nothing is subscribed.
        /// </summary>
        public void RegisterAlrinorProbeEventHandler()
        {
            _probeButtonTrigger = (from t in AlrinorMF.Tkr.Triggers where t is ProbeButtonTrigger select t)
                    .FirstOrDefault() as ProbeButtonTrigger;
            if (null != _probeButtonTrigger)
            {
                AlrinorMF.Tkr.Triggers.TriggerHappened += OnTriggerHappened;
                return;
            }
            _remoteControlTrigger = (from t in AlrinorMF.Tkr.Triggers where t is RemoteControlTrigger select t)
                    .FirstOrDefault() as RemoteControlTrigger;
            if (null != _remoteControlTrigger)
            {
                AlrinorMF.Tkr.Triggers.TriggerHappened += OnTriggerHappened;
            }
        }
        /// <summary>
        /// Mirrors RegisterAlrinorProbeEventHandler: the same lookup decides whether one
        /// subscription is removed.
        /// </summary>
        public void UnRegisterAlrinorProbeEventHandler()
        {
            _probeButtonTrigger = (from t in AlrinorMF.Tkr.Triggers where t is ProbeButtonTrigger select t)
                .FirstOrDefault() as ProbeButtonTrigger;
            if (null != _probeButtonTrigger)
            {
                AlrinorMF.Tkr.Triggers.TriggerHappened -= OnTriggerHappened;
                return;
            }
            _remoteControlTrigger = (from t in AlrinorMF.Tkr.Triggers where t is RemoteControlTrigger select t)
                    .FirstOrDefault() as RemoteControlTrigger;
            if (null != _remoteControlTrigger)
            {
                AlrinorMF.Tkr.Triggers.TriggerHappened -= OnTriggerHappened;
            }
        }
        /// <summary>
        /// Before registration the call is deferred to a task that blocks on the wait event. The
        /// captured values are forwarded later on that task's thread.
        /// </summary>
        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
        {
            if (null == _hostProbingEventHandlers)
            {
                Task.Factory.StartNew(() =>
                {
                    _probingEventHandlerWait.WaitOne();
                    _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
                });
            }
            else
                _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
        }

        /// <summary>
        /// This and the forwarding methods below drop the event while no host handlers are
        /// registered, unlike OnTipChange.
        /// </summary>
        public void OnMeasureProfileChange(string name)
        {
            if (null != _hostProbingEventHandlers)
                _hostProbingEventHandlers.OnMeasureProfleChange(name);
        }

        public void OnPointScanStarted()
        {
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnPointScanStarted();
            }
        }

        public void OnPointScanStopped()
        {
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnPointScanStopped();
            }
        }

        public void OnProbingStarted()
        {
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnPointProbingStarted();
            }
        }

        public void OnProbingStopped()
        {
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnPointProbingStopped();
            }
        }

        public void OnMeasurement(Measurement meas)
        {
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnMeasurement(meas);
            }
        }

        /// <summary>
        /// Example: profile "Stable Points" with a BProbe selected measures as "Stationary"; with a
        /// reflector, or with no target selected, the name is kept.
        /// </summary>
        private void MeasureStationaryOrStableDependingOnProbe()
        {
            //we determine from the scannername "stable" or "stationary" if we're doing a stationary or stable measure command
            //but here we determine from the probe type that unless we're using a reflector, we're measuring stable
            //which is backwards.. Here we assume that the procedure writer knows what they're doing when they write "stable' or 'stationary' profiles
            string profName = this.GetCurrentAcquisitionProfile();
            if (null != AlrinorMF.Tkr.Targets?.Selected)
            {
                if ((!(AlrinorMF.Tkr.Targets?.Selected is Reflector)) && (profName.Contains("Stable")))
                {
                    profName = "Stationary";
                }
            }
            Measure(profName);
        }

        private void OnTriggerHappened(Trigger trigger, TriggerEventData data)
        {
            // Every trigger is logged, including buttons that match none of the cases below and
            // are otherwise ignored.
            logger.Debug(trigger.Name + " -- " + data.Button.ToString() + " -- " + data.Action.ToString());
            // The number (1 to 4) of the button currently mapped to "Measure/Stop", or null when
            // no button has it.
            int? mButtonNum = programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop")?.buttonNum;

            // Pressing the Measure/Stop button starts a measurement; other presses go to the host
            // as hitType 0. Releases always go to the host as hitType 2. With Measure/Stop on B,
            // pressing B measures, while releasing B still sends (2, 2).
            if (data.Button == ERemoteButton.ButtonA && data.Action == EButtonAction.ButtonDown)
            {
                if (null != mButtonNum && 1 == mButtonNum)
                {
                    MeasureStationaryOrStableDependingOnProbe();
                }
                else OnButtonEvent(1, 0);
            }
            else if (data.Button == ERemoteButton.ButtonB && data.Action == EButtonAction.ButtonDown)
            {
                if (null != mButtonNum && 2 == mButtonNum)
                {
                    MeasureStationaryOrStableDependingOnProbe();
                }
                else OnButtonEvent(2, 0);
            }
            else if (data.Button == ERemoteButton.ButtonC && data.Action == EButtonAction.ButtonDown)
            {
                if (null != mButtonNum && 3 == mButtonNum)
                {
                    MeasureStationaryOrStableDependingOnProbe();
                }
                else OnButtonEvent(3, 0);
            }
            else if (data.Button == ERemoteButton.ButtonD && data.Action == EButtonAction.ButtonDown)
            {
                if (null != mButtonNum && 4 == mButtonNum)
                {
                    MeasureStationaryOrStableDependingOnProbe();
                }
                else OnButtonEvent(4, 0);
            }
            else if (data.Button == ERemoteButton.ButtonA && data.Action == EButtonAction.ButtonUp)
            {
                OnButtonEvent(1, 2);
            }
            else if (data.Button == ERemoteButton.ButtonB && data.Action == EButtonAction.ButtonUp)
            {
                OnButtonEvent(2, 2);
            }
            else if (data.Button == ERemoteButton.ButtonC && data.Action == EButtonAction.ButtonUp)
            {
                OnButtonEvent(3, 2);
            }
            else if (data.Button == ERemoteButton.ButtonD && data.Action == EButtonAction.ButtonUp)
            {
                OnButtonEvent(4, 2);
            }
        }

        public void OnButtonEvent(int buttonNum, int hitType)
        {
            // The button is built from the number and hit type only; without registered host
            // handlers the event is dropped.
            ProgrammableButton button = new ProgrammableButton(buttonNum, hitType);
            if (null != _hostProbingEventHandlers)
            {
                _hostProbingEventHandlers.OnButtonEvent(button);
            }
        }
    }
}
