// Stand-in for HOOPS Visualize (HPS): CAD model components (HPS.CADModel, HPS.Component, and the Exchange
// sprocket's HPS.Exchange.CADModel/Component as far as the graphics code uses them) and the HSF stream
// (HPS.Stream). A CAD model is a component tree over a model segment; the stream writes and reads a plain
// listing of a segment tree's names, which is all the stand-in holds. No Exchange library is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HPS
{
	public enum IOResult { Success, Failure, FileNotFound, UnableToOpenFile, InvalidOptions, InvalidSegment, InProgress, Canceled, UnableToLoadLibraries, VersionIncompatibility, InitializationFailed, UnsupportedFormat }

	public class Capture : Component
	{
		internal View view;
		public Capture() { }
		internal Capture(View v) : base(ComponentType.ExchangeView) { view = v; }
		public View Activate() => view;
	}

	public class Component : Object
	{
		[Flags]
		public enum ComponentType : uint
		{
			None = 0, GenericMask = 0xffff0000,
			ExchangeComponentMask = 0x00000001 << 24, ExchangeModelFile = ExchangeComponentMask | 1, ExchangeProductOccurrence = ExchangeComponentMask | 2,
			ExchangePartDefinition = ExchangeComponentMask | 3, ExchangeView = ExchangeComponentMask | 4, ExchangeFilter = ExchangeComponentMask | 5,
			ExchangeRepresentationItemMask = 0x00000002 << 24, ExchangeRIBRepModel = ExchangeRepresentationItemMask | 1, ExchangeRIPolyBRepModel = ExchangeRepresentationItemMask | 2,
			ExchangeTopologyMask = 0x00000004 << 24, ExchangeTopoFace = ExchangeTopologyMask | 1, ExchangeTopoEdge = ExchangeTopologyMask | 2,
			ExchangePMIMask = 0x00000008 << 24, ExchangePMIText = ExchangePMIMask | 1, ExchangePMIDimension = ExchangePMIMask | 2, ExchangePMIDatum = ExchangePMIMask | 3,
		}

		internal ComponentType componentType;
		internal readonly List<Component> subcomponents = new List<Component>();
		internal readonly List<Key> keys = new List<Key>();
		internal Component owner;
		internal IntPtr exchangeEntity;

		public Component() { }
		public Component(Component other) { if (other != null) { node = other.node; componentType = other.componentType; subcomponents.AddRange(other.subcomponents); keys.AddRange(other.keys); owner = other.owner; exchangeEntity = other.exchangeEntity; } }
		internal Component(ComponentType type) { node = new Node(HPS.Type.GenericKey); componentType = type; }

		public ComponentType GetComponentType() => componentType;
		public Key[] GetKeys() => keys.ToArray();
		public Component[] GetAllSubcomponents(ComponentType type) =>
			subcomponents.SelectMany(c => new[] { c }.Concat(c.GetAllSubcomponents(type)))
				.Where(c => type == ComponentType.None || c.componentType == type || (((uint)c.componentType & (uint)type) == (uint)type && ((uint)type & 0x00ffffff) == 0)).ToArray();
		public Component AddSubcomponent(ComponentType type, params Key[] forKeys)
		{
			var c = new Component(type) { owner = this };
			c.keys.AddRange(forKeys);
			subcomponents.Add(c);
			return c;
		}
		public string GetName() => node?.Name;
		public bool Delete() { owner?.subcomponents.Remove(this); node?.Delete(); return true; }
	}

	public class ComponentPath : Object
	{
		public enum PathType { Complete, Unique }
		internal readonly List<Component> components = new List<Component>();
		public ComponentPath() { }
		public ComponentPath(IEnumerable<Component> cs) { node = new Node(HPS.Type.GenericKey); components.AddRange(cs); }
		public Component[] GetComponents() => components.ToArray();
	}

	public class CADModel : Component
	{
		internal Model model;
		internal readonly List<Capture> captures = new List<Capture>();
		public CADModel() { }
		public CADModel(Component other) : base(other) { if (other is CADModel m) { model = m.model; captures.AddRange(m.captures); } }
		/// <summary>A CAD model over a new model segment, with one default capture viewing it (for the import stand-in).</summary>
		internal static CADModel Create(string name = "")
		{
			var m = new CADModel { componentType = ComponentType.ExchangeModelFile, model = Factory.CreateModel(name) };
			m.node = m.model.GetSegmentKey().node;
			var view = Factory.CreateView(name + " view");
			view.AttachModel(m.model);
			m.captures.Add(new Capture(view) { owner = m });
			return m;
		}
		public View ActivateDefaultCapture() => captures.FirstOrDefault()?.Activate() ?? Factory.CreateView();
		/// <summary>
		/// This stub only records a flag on the model's node and does not use the canvas or layer,
		/// whereas HPS makes the model's PMI visible.
		/// </summary>
		public void ShowAllPMI(Canvas canvas, ulong layer = 0) { node?.Set("ShowAllPMI", true); }
		public Component GetComponentFromKey(Key key)
		{
			if (key == null) return null;
			Component Find(Component c) => c.keys.Any(k => k.Equals(key)) ? c : c.subcomponents.Select(Find).FirstOrDefault(x => x != null);
			return Find(this) ?? new Component();
		}
		public ComponentPath GetComponentPath(KeyPath path, HPS.ComponentPath.PathType type = HPS.ComponentPath.PathType.Unique)
		{
			foreach (var k in path.keys)
			{
				var c = GetComponentFromKey(k);
				if (c != null && c.Type() != HPS.Type.None)
				{
					var list = new List<Component>();
					for (var x = c; x != null; x = x.owner) list.Add(x);
					return new ComponentPath(list);
				}
			}
			return new ComponentPath();
		}
		public new void Delete() { model?.Delete(); foreach (var c in captures) c.view?.Delete(); base.Delete(); }
	}

	public class StyleKey : Key
	{
		internal object source;
		public StyleKey() { }
		public bool ShowSource(out Style.Type type, out SegmentKey segment, out string name)
		{
			name = source as string; segment = source as SegmentKey ?? new SegmentKey();
			type = name != null ? Style.Type.Named : Style.Type.Segment;
			return source != null;
		}
	}

	public class IONotifier : Object
	{
		internal IOResult result;
		internal IONotifier(IOResult r) { result = r; }
		/// <summary>
		/// Wait returns at once, where HPS blocks until the operation ends; the notifiers here are
		/// made after the work is done, so Status gives the final result and Cancel has nothing to
		/// stop.
		/// </summary>
		public void Wait() { }
		public IOResult Status() => result;
		public IOResult Status(out float percent) { percent = 1f; return result; }
		public void Cancel() { }
	}

	public static class Stream
	{
		public class ImportOptionsKit : Kit
		{
			public ImportOptionsKit SetSegment(SegmentKey seg) => Put<ImportOptionsKit>("Segment", seg);
			public bool ShowSegment(out SegmentKey seg) => Show("Segment", out seg);
		}
		public class ExportOptionsKit : Kit
		{
		}
		public class ImportNotifier : IONotifier
		{
			internal ImportNotifier(IOResult r) : base(r) { }
		}
		public class ExportNotifier : IONotifier { internal ExportNotifier(IOResult r) : base(r) { } }

		public static class File
		{
			private const string Magic = "HSF-STANDIN";
			/// <summary>Writes the segment tree's names, one per line indented by depth.</summary>
			public static ExportNotifier Export(string fileName, SegmentKey segment, ExportOptionsKit options)
			{
				// Unlike HPS, which writes binary HSF asynchronously, this stub writes a text file
				// at once and ignores the options: a marker line, then one type:name line per
				// node, indented one space per depth.
				var lines = new List<string> { Magic };
				void Walk(Node n, int depth)
				{
					lines.Add(new string(' ', depth) + n.Type + ":" + n.Name);
					foreach (var c in n.Children) Walk(c, depth + 1);
				}
				Walk(segment.node, 0);
				System.IO.File.WriteAllLines(fileName, lines);
				return new ExportNotifier(IOResult.Success);
			}
			/// <summary>Reads back the segment names a stand-in export wrote, as subsegments of the options' segment.</summary>
			public static ImportNotifier Import(string fileName, ImportOptionsKit options)
			{
				if (!System.IO.File.Exists(fileName)) return new ImportNotifier(IOResult.FileNotFound);
				var lines = System.IO.File.ReadAllLines(fileName);
				if (lines.Length == 0 || lines[0] != Magic) return new ImportNotifier(IOResult.UnsupportedFormat);
				if (!options.ShowSegment(out SegmentKey root)) return new ImportNotifier(IOResult.InvalidSegment);
				var stack = new List<SegmentKey> { root };
				// The marker and the root's own line are skipped, and other node types are passed
				// over; for example, ' SegmentKey:a' then '  SegmentKey:b' gives root/a/b, each
				// line becoming a subsegment of the last one kept one level up. HPS Import reads
				// only HSF.
				foreach (var line in lines.Skip(2))
				{
					int depth = line.Length - line.TrimStart(' ').Length;
					var parts = line.Trim().Split(new[] { ':' }, 2);
					if (parts[0] != nameof(HPS.Type.SegmentKey)) continue;
					while (stack.Count > depth) stack.RemoveAt(stack.Count - 1);
					if (stack.Count == 0) stack.Add(root);
					stack.Add(stack[stack.Count - 1].Subsegment(parts.Length > 1 ? parts[1] : ""));
				}
				return new ImportNotifier(IOResult.Success);
			}
		}
	}
}

namespace HPS.Exchange
{
	/// <summary>The Exchange view of a CAD model: the same component tree, with the Exchange entity pointer.</summary>
	public class CADModel : HPS.CADModel
	{
		public CADModel() { }
		public CADModel(HPS.Component other) : base(other) { }
		internal static new CADModel Create(string name = "") => new CADModel(HPS.CADModel.Create(name));
		public IntPtr GetExchangeEntity() => exchangeEntity;
	}

	public class Component : HPS.Component
	{
		public Component() { }
		public Component(HPS.Component other) : base(other) { }
		public IntPtr GetExchangeEntity() => exchangeEntity;
	}
}
