// Stand-in for the LMF tracker SDK's targets (LMF.Tracker.Targets.*): the reflectors, probes and scan targets a
// tracker knows. Selecting a target pre-selects it; the stand-in's beam then locks on it at once, so it becomes the
// selected (locked) target as well.
using System.Collections.Generic;
using System.Linq;
using LMF.Tracker.BasicTypes.BoolValue;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.BasicTypes.DoubleValue;

namespace LMF.Tracker.Targets
{
    public delegate void TargetChangedHandler(TargetCollection sender, Target target);

    /// <summary>Handle the tracker uses to lock on a known target after positioning.</summary>
    public class LockOnToken
    {
        public LockOnToken() { }
        internal LockOnToken(Target target) { Target = target; }
        internal Target Target { get; }
    }

    public abstract class Target
    {
        protected Target(string name, string productName)
        {
            Name = name;
            ProductName = productName;
        }

        internal Tracker Owner { get; set; }
        public string Name { get; }
        public string ProductName { get; }
        public bool IsSelectable { get; internal set; } = true;
        public string Comment { get; internal set; } = "";

        public void Select() => Owner.Targets.Select(this);

        public LockOnToken GetLockOnToken() => new LockOnToken(this);

        public override string ToString() => Name;
    }

    public class TargetCollection : ReadOnlyCollectionBase<Target>
    {
        private readonly Tracker _owner;

        internal TargetCollection(Tracker owner, IEnumerable<Target> targets)
        {
            _owner = owner;
            foreach (var t in targets)
            {
                t.Owner = owner;
                Items.Add(t);
            }
        }

        public Target Selected { get; private set; }
        public Target PreSelected { get; private set; }

        public event TargetChangedHandler SelectedChanged;
        public event TargetChangedHandler PreSelectedChanged;
        public event Tracker.TipChangedHandler ActiveTipChanged;
        public event Tracker.TargetPositionChangedHandler TargetPositionChanged;

        internal void Select(Target target)
        {
            if (!target.IsSelectable)
                throw new ErrorHandling.LmfException(300002, "Target not selectable", target.Name + " is recognised by the tracker, it cannot be selected.");
            Preselect(target);
        }

        internal void Preselect(Target target)
        {
            if (!Items.Contains(target))
                throw new ErrorHandling.LmfException(300001, "Unknown target", "The target is not known to this tracker.");
            if (PreSelected != target)
            {
                PreSelected = target;
                PreSelectedChanged?.Invoke(this, target);
            }
            if (_owner.BeamOnTarget)
                Lock(target);
        }

        /// <summary>The beam found the pre-selected target: it becomes the selected one.</summary>
        internal void Lock(Target target)
        {
            if (Selected == target)
                return;
            Selected = target;
            SelectedChanged?.Invoke(this, target);
            if (target is Probes.ActiveProbes.ActiveProbe probe && probe.Tips.Selected != null)
                ActiveTipChanged?.Invoke(_owner, probe.Tips.Selected);
        }

        /// <summary>The beam broke: nothing is selected any more.</summary>
        internal void Unlock()
        {
            if (Selected == null)
                return;
            Selected = null;
            SelectedChanged?.Invoke(this, null);
        }

        internal void RaisePositionChanged(MeasurementResults.SingleShotMeasurement3D position) => TargetPositionChanged?.Invoke(_owner, position);
    }

    public delegate void TargetSearchFinishedHandler(TargetSearch sender, Target foundTarget, ErrorHandling.LmfException ex);

    /// <summary>Searches for the pre-selected target around the beam; the stand-in finds it when one is pre-selected.</summary>
    public class TargetSearch
    {
        private readonly Tracker _owner;
        private System.Threading.CancellationTokenSource _cancel;

        internal TargetSearch(Tracker owner) { _owner = owner; }

        public DoubleValue Radius { get; } = new DoubleValue("Radius", 100, 10, 1000);
        public DoubleValue ApproximateDistance { get; } = new DoubleValue("Approximate Distance", 5000, 0, 80000);
        public DoubleValue Timeout { get; } = new DoubleValue("Timeout", 10, 1, 60);
        public event TargetSearchFinishedHandler Finished;

        public void StartAsync()
        {
            _cancel?.Cancel();
            var cancel = _cancel = new System.Threading.CancellationTokenSource();
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(50);
                if (cancel.IsCancellationRequested)
                {
                    Finished?.Invoke(this, null, new ErrorHandling.LmfException(300010, "Target search stopped", "The target search was stopped."));
                    return;
                }
                var target = _owner.Targets.PreSelected;
                if (target == null)
                {
                    Finished?.Invoke(this, null, new ErrorHandling.LmfException(300011, "No target found", "No target was found in the search radius."));
                    return;
                }
                _owner.CatchBeam();
                Finished?.Invoke(this, target, null);
            });
        }

        public void Stop() => _cancel?.Cancel();
    }
}

namespace LMF.Tracker.Targets.Reflectors
{
    public class Reflector : Target
    {
        public Reflector(string name, double surfaceOffsetMm) : base(name, "Reflector")
        {
            SurfaceOffset = new ReadOnlyDoubleValue("Surface Offset", surfaceOffsetMm);
        }

        public ReadOnlyDoubleValue SurfaceOffset { get; }
    }
}

namespace LMF.Tracker.Targets.ScanTargets
{
    public class Surface : Target
    {
        public Surface(string name) : base(name, "Surface") { }
    }

    public class Sphere : Target
    {
        public Sphere(string name, double diameterMm) : base(name, "Sphere")
        {
            Diameter = new ReadOnlyDoubleValue("Diameter", diameterMm);
        }

        public ReadOnlyDoubleValue Diameter { get; }
    }
}

namespace LMF.Tracker.Targets.Probes
{
    public abstract class Probe : Target
    {
        protected Probe(string name, string productName) : base(name, productName) { }
        public string SerialNumber { get; internal set; } = "";
    }
}

namespace LMF.Tracker.Targets.Probes.PassiveProbes
{
    public abstract class PassiveProbe : Probe
    {
        protected PassiveProbe(string name, string productName) : base(name, productName) { }
    }
}

namespace LMF.Tracker.Targets.Probes.PassiveProbes.BProbes
{
    public class TipCompensation
    {
        internal TipCompensation(double ballRadiusMm) { BallRadius = new ReadOnlyDoubleValue("Ball Radius", ballRadiusMm); }
        public ReadOnlyDoubleValue BallRadius { get; }
    }

    public class BProbe : PassiveProbe
    {
        public BProbe(string name, double ballRadiusMm) : base(name, "B-Probe") { TipCompensation = new TipCompensation(ballRadiusMm); }
        public TipCompensation TipCompensation { get; }
    }
}

namespace LMF.Tracker.Targets.Probes.ActiveProbes.Tips
{
    public class Tip
    {
        public Tip(string name, double ballDiameterMm, double lengthMm, int mount)
        {
            Name = name;
            BallDiameter = new ReadOnlyDoubleValue("Ball Diameter", ballDiameterMm);
            Length = new ReadOnlyDoubleValue("Length", lengthMm);
            ConnectedToMount = new ReadOnlyDoubleValue("Connected To Mount", mount);
        }

        public string Name { get; }
        public string SerialNumber { get; internal set; } = "";
        public ReadOnlyDoubleValue BallDiameter { get; }
        public ReadOnlyDoubleValue Length { get; }
        public ReadOnlyDoubleValue ConnectedToMount { get; }
        public override string ToString() => Name;
    }

    public class TipCollection : ReadOnlyCollectionBase<Tip>
    {
        internal TipCollection(IEnumerable<Tip> tips)
        {
            Items.AddRange(tips);
            Selected = Items.FirstOrDefault();
        }

        public Tip Selected { get; internal set; }
    }
}

namespace LMF.Tracker.Targets.Probes.ActiveProbes
{
    using LMF.Tracker.Targets.Probes.ActiveProbes.Tips;

    public abstract class ActiveProbe : Probe
    {
        /// <summary>Active probes are recognised by the tracker when the beam finds them; they cannot be picked.</summary>
        protected ActiveProbe(string name, string productName, IEnumerable<Tip> tips) : base(name, productName)
        {
            Tips = new TipCollection(tips ?? Enumerable.Empty<Tip>());
            IsSelectable = false;
        }

        public TipCollection Tips { get; }
    }
}

namespace LMF.Tracker.Targets.Probes.ActiveProbes.TProbes
{
    public class TProbe : ActiveProbe
    {
        public TProbe(string name, IEnumerable<Tips.Tip> tips) : base(name, "T-Probe", tips) { }
    }
}

namespace LMF.Tracker.Targets.Probes.ActiveProbes.TMacs
{
    public class TMacBasic : ActiveProbe { public TMacBasic(string name) : base(name, "T-Mac", null) { } }
    public class TMacExtended : ActiveProbe { public TMacExtended(string name) : base(name, "T-Mac", null) { } }
    public class TMacFrame : ActiveProbe { public TMacFrame(string name) : base(name, "T-Mac", null) { } }
    public class TMacInspect : ActiveProbe { public TMacInspect(string name) : base(name, "T-Mac", null) { } }
    public class TMacMultiface : ActiveProbe { public TMacMultiface(string name) : base(name, "T-Mac", null) { } }
}

namespace LMF.Tracker.Targets.Probes.ActiveProbes.TScans
{
    public class TScan : ActiveProbe { public TScan(string name) : base(name, "T-Scan", null) { } }
    public class LAS : ActiveProbe { public LAS(string name) : base(name, "LAS", null) { } }
}
