/*
 * Turns mouse input on an HPS window into selections of application graphics entities for
 * operators derived from this class. Subclasses test input with CheckTriggers or
 * SelectBoxCheckTriggers, then call DoPointSelection, DoBoxSelection or DoPolygonSelection. These
 * run an HPS selection and pass each returned item to ExtractResultsFromSingleHPSSelectionItem,
 * which maps HPS keys back to points, point clouds, entities, scene objects or CAD faces and
 * edges. Point selection then ranks the candidates by depth, piercing and screen distance to
 * return one result, while area selections merge point-cloud hits per cloud. A static move
 * tolerance, CAD entity cache and key numbering are shared by all instances.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.CAD;
using GARSALIA.Graphics.HOOPSVisualize;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows.Input;

using Vector = HPS.Vector;
using Key = HPS.Key;
using Type = HPS.Type;
using ModifierKeys = HPS.ModifierKeys;

namespace GARSALIA.Graphics.HOOPSVisualize
{
	/// <summary>
	/// Most trigger and selection methods here dereference _graphicsProvider without a null check,
	/// so they must not be called after Shutdown has cleared it.
	/// </summary>
	class CustomOperatorBase : Operator
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(CustomOperatorBase));

		/// <summary>
		/// Supplies the window key used for selection, the LivePoints, LiveKeys and LiveSets lookup
		/// tables, the selection proximity and the display scale factor.
		/// </summary>
		protected HOOPSGraphicsProvider _graphicsProvider;
		/// <summary>
		/// Static cache keyed by "&lt;supermodel ID&gt;:&lt;entity path&gt;", so repeated picks of
		/// the same CAD face or edge by any operator return the same wrapper object and reuse its
		/// extracted geometry. Access goes through a lock on the dictionary itself, and the shown
		/// code adds entries but does not remove them.
		/// </summary>
		private static Dictionary<string, HOOPSGraphicsCADModelEntity> _cadEntityGraphics = new Dictionary<string, HOOPSGraphicsCADModelEntity>();

		/// <summary>
		/// Built from the runtime type name, so two instances of the same subclass report the same
		/// ID.
		/// </summary>
		public string ID => GetType().Name;

		public WindowPos? LastWindowPos { get; protected set; } = null;

		public bool IsActive { get; protected set; } = false;

		/// <summary>
		/// Optional keyboard key that CheckTriggers requires to be held along with the mouse and
		/// modifier triggers; null means no key is needed.
		/// </summary>
		System.Windows.Input.Key? _keyTrigger = null;
		/// <summary>
		/// Drag threshold in pixels; ComputeMoveTol converts it into window units and stores the
		/// result in moveTolWindow.
		/// </summary>
		const double moveTolPixels = 6.0;
		/// <summary>
		/// Stays 0 until ComputeMoveTol runs; with a tolerance of 0, CheckMoveTol returns false for
		/// any movement of nonzero length.
		/// </summary>
		static double moveTolWindow = 0.0;

		/// <summary>
		/// Proximity radius for the second, point-only pass of DoPointSelection; it replaces the
		/// provider's SelectionProximityInInches for that pass only.
		/// </summary>
		double _pointSelectProximityOverrideForPointsInches = 0.015;

		public CustomOperatorBase(HOOPSGraphicsProvider graphicsProvider) : base()
		{
			_graphicsProvider = graphicsProvider;
		}

		public CustomOperatorBase(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, ModifierKeys modifierTrigger) :
			base(mouseTrigger, modifierTrigger)
		{
			_graphicsProvider = graphicsProvider;
		}

		public CustomOperatorBase(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger) :
			base(mouseTrigger)
		{
			_graphicsProvider = graphicsProvider;
		}

		/// <summary>
		/// Only the mouse trigger is passed to the base constructor, so the modifier trigger keeps
		/// whatever value the base class sets. The key is held here and checked by CheckTriggers.
		/// </summary>
		public CustomOperatorBase(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger) :
			base(mouseTrigger)
		{
			_graphicsProvider = graphicsProvider;
			_keyTrigger = keyTrigger;
		}

		/// <summary>
		/// Overrides should call this base version so the provider reference is released.
		/// </summary>
		public virtual void Shutdown()
		{
			_graphicsProvider = null;
		}

		/// <summary>
		/// The base version reports the key as not handled; derived operators override this and
		/// OnKeyUp to react to keys.
		/// </summary>
		public virtual bool OnKeyDown(System.Windows.Input.Key key)
		{
			return false;
		}

		public virtual bool OnKeyUp(System.Windows.Input.Key key)
		{
			return false;
		}

		/// <summary>
		/// Lets other operators hold back while an entity drag is in progress. The drag operator
		/// itself gets false so that it is not blocked by its own drag. A missing provider or
		/// missing drag operator also yields false, because the null-conditional chain compared
		/// with "== true" fails.
		/// </summary>
		protected bool IsDragEntityOperatorActive()
		{
			if (this is DragEntityOperator)
			{
				return false;
			}

			if (_graphicsProvider?.DragEntityOperator?.IsDraggingEntity == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Unlike CheckTriggers, this ignores the modifier trigger and _keyTrigger. The pressed
		/// buttons must equal the mouse trigger exactly, and then either the provider reports no
		/// key pressed or the modifiers are exactly Alt. For example, the trigger button with Shift
		/// held returns false.
		/// </summary>
		protected bool SelectBoxCheckTriggers(MouseState in_state)
		{
			if (in_state.GetButtons() == GetMouseTrigger())
			{
				// A box select is triggered by the mouse trigger with no key held, or with Alt.
				if (_graphicsProvider.IsKeyPressed(System.Windows.Input.Key.None, true) || in_state.GetModifierKeys() == ModifierKeys.KeyAlt())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Buttons and modifiers are compared for exact equality, so extra modifiers defeat the
		/// trigger: with a trigger of left button plus no modifiers, left button plus Ctrl returns
		/// false. When a key trigger is set, the provider must also report that key as pressed.
		/// </summary>
		protected bool CheckTriggers(MouseState in_state)
		{
			if (in_state.GetButtons() == GetMouseTrigger() && in_state.GetModifierKeys() == GetModifierTrigger())
			{
				if (_keyTrigger == null || _graphicsProvider.IsKeyPressed(_keyTrigger.Value, true))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Measures how far moveTolPixels pixels reach in window space by converting (0,0,0) and
		/// (6,0,0) from pixel to window coordinates and taking the length between them. The result
		/// is static, so the last window this ran for sets the tolerance for every operator; it
		/// must run before CheckMoveTol gives meaningful answers.
		/// </summary>
		public static void ComputeMoveTol(HOOPSGraphicsProvider graphicsProvider)
		{
			var wk = graphicsProvider.WindowKey;

			wk.ConvertCoordinate(Coordinate.Space.Pixel, new HPS.Point(0, 0, 0), Coordinate.Space.Window, out HPS.Point p0);
			wk.ConvertCoordinate(Coordinate.Space.Pixel, new HPS.Point((float)moveTolPixels, 0, 0), Coordinate.Space.Window, out HPS.Point p1);

			moveTolWindow = (p1 - p0).Length();
		}

		/// <summary>
		/// Returns true while the pointer is still within the drag tolerance of the start point.
		/// The tolerance is scaled by the display scale factor: with moveTolWindow 0.01 and a scale
		/// of 1.5 it is 0.015, so a move of length 0.012 returns true and one of 0.02 returns
		/// false. The z difference also counts toward the length.
		/// </summary>
		protected bool CheckMoveTol(WindowPoint startPoint, WindowPoint newPoint)
		{
			var moveTol = moveTolWindow * _graphicsProvider.GetContainer().DisplayScaleFactor;

			var startPointHps = new HPS.Point(startPoint.x, startPoint.y, startPoint.z);
			var distHps = new HPS.Point(newPoint.x, newPoint.y, newPoint.z) - startPointHps;

			if (distHps.Length() > moveTol)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless ENABLE_VERBOSE_SELECTION_LOGGING
		/// is defined.
		/// </summary>
		[Conditional("ENABLE_VERBOSE_SELECTION_LOGGING")]
		void SelectionLog(string s)
		{
			logger.Trace(s);
		}

		/// <summary>
		/// Used by box and polygon selection. Each HPS item is extracted with non-hit-testable
		/// entities excluded, and then the point-cloud results that refer to the same cloud entity
		/// are merged into one result. Non-cloud results keep their order and come first, followed
		/// by one entry per cloud.
		/// </summary>
		void ExtractGeomSelectionResults(SelectionResults selResults, out List<SelectedEntityInfo> selEntityInfoList, SelectionModeFeatures selectionModeFeatures)
		{
			selEntityInfoList = new List<SelectedEntityInfo>();

			var selResultsIter = selResults.GetIterator();
			while (selResultsIter.IsValid() == true)
			{
				var selItem = selResultsIter.GetItem();
				selResultsIter.Next();

				var selResultInfoList = new List<SelectedEntityInfo>();
				ExtractResultsFromSingleHPSSelectionItem(selItem, selResultInfoList, false, selectionModeFeatures);

				selEntityInfoList.AddRange(selResultInfoList);
			}

			var selEntityInfoList2 = new List<SelectedEntityInfo>();
			var pointCloudInfoLists = new List<List<SelectedCloudPointsInfo>>();

			// Groups are found by linear search, comparing each result's Entity with the Entity of
			// a group's first entry using ==.
			foreach (var selEntityInfo in selEntityInfoList)
			{
				if (selEntityInfo is SelectedCloudPointsInfo spci)
				{
					var found = false;
					foreach (var pointCloudInfoList in pointCloudInfoLists)
					{
						if (spci.Entity == pointCloudInfoList[0].Entity)
						{
							pointCloudInfoList.Add(spci);
							found = true;
							break;
						}
					}
					if (!found)
					{
						var pointCloudInfoList = new List<SelectedCloudPointsInfo> { spci };
						pointCloudInfoLists.Add(pointCloudInfoList);
					}
				}
				else
				{
					selEntityInfoList2.Add(selEntityInfo);
				}
			}

			foreach (var pointCloudInfoList in pointCloudInfoLists)
			{
				// A cloud hit only once is passed on unchanged.
				if (pointCloudInfoList.Count == 1)
				{
					selEntityInfoList2.Add(pointCloudInfoList[0]);
				}
				else
				{
					// Merging example: three results for one cloud with 5, 2 and 1 points give one
					// result holding 8 points and 8 indices, in the order the results were found.
					int totalPoints = 0;
					foreach (var pointCloudInfo in pointCloudInfoList)
					{
						totalPoints += pointCloudInfo.Points.Count;
					}

					var points = new List<NPoint>(totalPoints);
					var indices = new List<ulong>(totalPoints);

					foreach (var pointCloudInfo in pointCloudInfoList)
					{
						points.AddRange(pointCloudInfo.Points);
						indices.AddRange(pointCloudInfo.PointIndices);
					}

					// The first result object of the group is reused and its lists are replaced,
					// so that object is changed in place rather than copied.
					var pci0 = pointCloudInfoList[0];
					pci0.Points = points;
					pci0.PointIndices = indices;
					selEntityInfoList2.Add(pci0);
				}
			}

			selEntityInfoList = selEntityInfoList2;
		}


		/// <summary>
		/// Tells whether a key is picked within the proximity radius (true) or only when the
		/// selection ray pierces it (false). Shells with at least one face, cylinders and spheres
		/// return false. Every other type returns true, including face-less shells, which this
		/// class treats as point markers.
		/// </summary>
		bool DoesKeyHaveProximity(Key key)
		{
			bool hasProximity = true;
			var keyType = key.Type();

			if (keyType == Type.ShellKey)
			{
				if (new ShellKey(key).GetFaceCount() > 0)
				{
					hasProximity = false;
				}
			}
			else if (keyType == Type.CylinderKey || keyType == Type.SphereKey)
			{
				hasProximity = false;
			}
			return hasProximity;
		}

		/// <summary>
		/// Candidate record used while ExtractPointSelectionResults ranks point-selection hits.
		/// SelPosWindow.z holds the depth used for sorting, while Proximity and IsPierced stay null
		/// until the ranking computes them.
		/// </summary>
		class SelectionItemData
		{
			public SelectionItem SelItem;
			public int SeqID;
			public SelectedEntityInfo SelEntityInfo;
			public bool HasProximity;
			public bool IsPoint;
			public WindowPoint SelPosWindow;
			public double? Proximity;
			public bool? IsPierced;

			/// <summary>
			/// Short tag for log text. A shell with no faces is tagged "Pt" because it is treated
			/// as a point, while elliptical arcs, grids and unlisted types fall back to "UNK".
			/// </summary>
			public static string GetHPSTypeShortString(Key key)
			{
				if (key == null)
				{
					return "NULL";
				}

				if (key.Type() == Type.None)
				{
					return "NONE";
				}

				var shortName = "UNK";

				switch (key.Type())
				{
					case Type.TextKey:
						shortName = "T";
						break;
					case Type.PolygonKey:
						shortName = "Po";
						break;
					case Type.EllipseKey:
						shortName = "E";
						break;
					case Type.CircleKey:
						shortName = "Ci";
						break;
					case Type.SphereKey:
						shortName = "Sp";
						break;
					case Type.CylinderKey:
						shortName = "Cy";
						break;
					case Type.LineKey:
						shortName = "L";
						break;
					case Type.ShellKey:
						if (new ShellKey(key).GetFaceCount() == 0)
						{
							shortName = "Pt";
						}
						else
						{
							shortName = "Sh";
						}
						break;
					case Type.EllipticalArcKey:
						break;
					case Type.GridKey:
						break;
					default:
						break;
				}
				return shortName;
			}

			public override string ToString()
			{
				SelItem.ShowSelectedItem(out Key key);
				var keyTypeString = GetHPSTypeShortString(key);

				var openBracket = "(";
				var closeBracket = ")";

				if (HasProximity)
				{
					if (IsPoint)
					{
						openBracket = "<";
						closeBracket = ">";
					}
					else
					{
						openBracket = "[";
						closeBracket = "]";
					}
				}

				StringBuilder sb = new StringBuilder();
				sb.Append($"{openBracket}{keyTypeString}:{SeqID}@{SelPosWindow.z:F6}");

				if (Proximity.HasValue)
				{
					if (Proximity == double.MaxValue)
					{
						sb.Append($"+double.MaxValue");
					}
					else
					{
						sb.Append($"+{Proximity.Value:F6}");
					}
				}

				if (IsPierced.HasValue)
				{
					if(IsPierced.Value)
					{
						sb.Append($"-");
					}
					else
					{
						sb.Append($"/");
					}
				}

				sb.Append($"{closeBracket}");

				return sb.ToString();
			}
		}

		/// <summary>
		/// Static map from an HPS instance ID to a small sequence number that log text uses in
		/// place of the raw ID. Numbers are handed out in the order keys are first seen, and the
		/// map is shared by all operators.
		/// </summary>
		private static Dictionary<IntPtr, int> _instanceSeqIDs = new Dictionary<IntPtr, int>();
		private static int _nextInstanceSeqID = 0;
		/// <summary>
		/// Starts at -1 so the pre-increment in LogSelectionResults numbers the first logged
		/// request 0.
		/// </summary>
		private static int _selLogIdx = -1;

		/// <summary>
		/// Compiled only when ENABLE_VERBOSE_SELECTION_LOGGING is defined.
		/// </summary>
		[Conditional("ENABLE_VERBOSE_SELECTION_LOGGING")]
		void LogSIDList(List<SelectionItemData> sidList, string title)
		{
			var sb = new StringBuilder();
			sb.Append(title).Append($"({sidList.Count}): ");
			for (int i = 0; i < sidList.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(", ");
				}
				sb.Append(sidList[i]);
			}
		}

		/// <summary>
		/// Picks one result from the two point-selection passes, or returns null when both are
		/// empty or yield nothing. Candidates are collected, sorted by window depth and filtered so
		/// that a pierced surface hides proximity items more than 0.02 behind it. The choice then
		/// falls on the nearest surface if no proximity item is left, the single proximity item if
		/// there is one, or else the nearest point or the item closest on screen.
		/// </summary>
		SelectedEntityInfo ExtractPointSelectionResults(SelectionResults selResults, SelectionResults selResultsPts, Ray selRay, SelectionModeFeatures selectionModeFeatures)
		{
			SelectedEntityInfo result = null;

			if ((selResults == null || selResults.GetCount() == 0) &&
				(selResultsPts == null || selResultsPts.GetCount() == 0))
			{
				return result;
			}

			var sidList = new List<SelectionItemData>();
			// Index 0 is the general pass and index 1 is the narrow point pass; the filters below
			// rely on that order.
			var allSelResults = new SelectionResults[] { selResults, selResultsPts };
			HPS.Point[] faceVertPts = null;

			// The first result set contributes everything but points, the second one only points
			for (int iResults = 0; iResults < allSelResults.Length; iResults++)
			{
				var currSelResults = allSelResults[iResults];
				if (currSelResults == null)
				{
					continue;
				}

				var selResultsIter = currSelResults.GetIterator();
				while (selResultsIter.IsValid())
				{
					var selItem = selResultsIter.GetItem();
					selResultsIter.Next();

					if (selItem == null || selItem.Type() == Type.None)
					{
						continue;
					}

					selItem.ShowSelectedItem(out Key selIKey);
					if (selIKey == null || selIKey.Type() == Type.None)
					{
						continue;
					}

					// Shells with no faces are points. The general pass skips them and the point
					// pass keeps only them, so no point is listed twice even though both passes
					// can hit it.
					bool isPointKey = selIKey.Type() == Type.ShellKey && new ShellKey(selIKey).GetFaceCount() == 0;

					if (iResults == 0 && isPointKey)
					{
						continue;
					}

					if (iResults == 1 && !isPointKey)
					{
						continue;
					}

					// Gives each HPS instance a sequence number on first sight, for log text only.
					if (!_instanceSeqIDs.TryGetValue(selIKey.GetInstanceIDSafe(), out var seqID))
					{
						seqID = _nextInstanceSeqID++;
						_instanceSeqIDs[selIKey.GetInstanceIDSafe()] = seqID;
					}

					var hasProximity = DoesKeyHaveProximity(selIKey);
					selItem.ShowPath(out KeyPath selKeyPath);
					selItem.ShowSelectionPosition(out WindowPoint selPosWindow);

					var selItemResults = new List<SelectedEntityInfo>();
					// Candidates are extracted with the costly CAD and mesh features turned off
					// and point selection forced on. The chosen item is extracted again further
					// down if the caller asked for any of those features.
					ExtractResultsFromSingleHPSSelectionItem(selItem, selItemResults, false, new SelectionModeFeatures()
					{
						Enabled = true,
						PointSelection = true,
						CloudSelectionReturnIndividualPoints = selectionModeFeatures.CloudSelectionReturnIndividualPoints,
						GeomExtract = false,
						GeomExtractSlotSearch = false,
						OnFaceSelectionExtractClosestEdgePoint = false,
						SelectedPointAndNormalOnCADModelUseExactGeometry = false,
						OnlySelectDraggableEntities = selectionModeFeatures.OnlySelectDraggableEntities,
						MeshGetClosestVertex = false,
						IgnoreCADEdges = selectionModeFeatures.IgnoreCADEdges
					});

					if (!selItemResults.HasElements())
					{
						continue;
					}

					foreach (var selEntityInfo in selItemResults)
					{
						if (selEntityInfo is SelectedCloudPointsInfo cloudInfo)
						{
							if (!cloudInfo.Points.HasElements())
							{
								// A cloud result without individual points becomes one candidate
								// at the depth of the selection position.
								sidList.Add(new SelectionItemData()
								{
									SelItem = selItem,
									SeqID = seqID,
									SelEntityInfo = selEntityInfo,
									SelPosWindow = new WindowPoint(selPosWindow),
									HasProximity = hasProximity,
									IsPoint = true
								});
							}
							else
							{
								// Split the cloud result into one entry per point, each with its own depth
								for (int iPoint = 0; iPoint < cloudInfo.Points.Count; iPoint++)
								{
									// Each point becomes its own cloud result holding one point
									// and its cloud-wide index, so points of one cloud can be
									// ranked against each other.
									var singlePointInfo = new SelectedCloudPointsInfo
									{
										Entity = cloudInfo.Entity
									};
									singlePointInfo.Points.Add(cloudInfo.Points[iPoint]);
									singlePointInfo.PointIndices.Add(cloudInfo.PointIndices[iPoint]);

									// The point is moved by the cloud's Frame into world space and
									// projected to window space for its own depth. x and y keep
									// the selection position, so only the depth differs between
									// the points.
									var pointWorld = (selEntityInfo.Entity as HOOPSGraphicsPointCloud).Frame * cloudInfo.Points[iPoint];
									selKeyPath.ConvertCoordinate(Coordinate.Space.World, pointWorld.GetHPSPoint(), Coordinate.Space.Window, out HPS.Point pointWindow);

									sidList.Add(new SelectionItemData()
									{
										SelItem = selItem,
										SeqID = seqID,
										SelEntityInfo = singlePointInfo,
										SelPosWindow = new WindowPoint(selPosWindow.x, selPosWindow.y, pointWindow.z),
										HasProximity = hasProximity,
										IsPoint = true
									});
								}
							}
						}
						else if (selEntityInfo.Entity is HOOPSGraphicsPoint hoPoint)
						{
							// Depth of a single point comes from the translation of its frame,
							// projected into window space.
							selKeyPath.ConvertCoordinate(Coordinate.Space.World, hoPoint.Frame.GetTranslation().GetHPSPoint(), Coordinate.Space.Window, out HPS.Point pointWindow);

							sidList.Add(new SelectionItemData()
							{
								SelItem = selItem,
								SeqID = seqID,
								SelEntityInfo = selEntityInfo,
								SelPosWindow = new WindowPoint(selPosWindow.x, selPosWindow.y, pointWindow.z),
								HasProximity = hasProximity,
								IsPoint = true
							});
						}
						else
						{
							sidList.Add(new SelectionItemData()
							{
								SelItem = selItem,
								SeqID = seqID,
								SelEntityInfo = selEntityInfo,
								SelPosWindow = new WindowPoint(selPosWindow),
								HasProximity = hasProximity,
								IsPoint = false
							});
						}
					}
				}
			}

			if (sidList.Count == 0)
			{
				return result;
			}

			if (sidList.Count > 1)
			{
				// Enumerable.OrderBy is stable, so candidates at equal depth keep their collection
				// order, which puts general-pass hits ahead of point-pass hits.
				sidList = sidList.OrderBy(sid => sid.SelPosWindow.z).ToList();
			}

			SelectionItemData selected = null;

			var proximityCount = sidList.Count(sid => sid.HasProximity);

			// When proximity items are mixed with surfaces, a pierced surface hides everything behind it
			if (proximityCount > 0 && proximityCount < sidList.Count)
			{
				var keptList = new List<SelectionItemData>();

				for (int iSid = 0; iSid < sidList.Count; iSid++)
				{
					var currSid = sidList[iSid];
					if (currSid.HasProximity)
					{
						keptList.Add(currSid);
					}
					else
					{
						bool isPierced = false;
						currSid.IsPierced = false;
						currSid.SelItem.ShowSelectedItem(out Key currKey);

						// Cylinders and spheres count as pierced without a test; shells are tested
						// face by face.
						if (currKey.Type() == Type.ShellKey)
						{
							currSid.SelItem.ShowFaces(out ulong[] selFaceInds);
							if (selFaceInds.HasElements())
							{
								var shellKey = new ShellKey(currKey);
								shellKey.ShowFacelist(out int[] faceList);

								for (int iSelFaceInd = 0; iSelFaceInd < selFaceInds.Length && !isPierced; iSelFaceInd++)
								{
									var selFaceInd = selFaceInds[iSelFaceInd];
									var faceVertInds = new List<ulong>();

									ulong index = 0;
									// An HPS face list stores each face as a vertex count followed
									// by that many vertex indices, so the walk steps by count+1.
									// Example: [3,0,1,2, 3,2,1,3] gives face 0 as vertices 0,1,2
									// at offset 0 and face 1 as vertices 2,1,3 at offset 4.
									for (int i = 0; i < faceList.Length; i += faceList[i] + 1)
									{
										if (index == selFaceInd)
										{
											var count = faceList[i];

											for (var p = 1; p <= count; p++)
											{
												var vertInd = faceList[i + p];
												faceVertInds.Add((ulong)vertInd);
											}
											break;
										}
										index++;
									}

									var faceVertsWindow = new List<HPS.Point>();
									if (faceVertInds.HasElements())
									{
										// faceVertPts is declared outside the loops and passed by
										// ref, so each call refills the same array.
										shellKey.ShowPointsByList(faceVertInds.ToArray(), ref faceVertPts);
										if (faceVertPts.HasElements())
										{
											currSid.SelItem.ShowPath(out KeyPath currKeyPath);
											foreach (var faceVertLocal in faceVertPts)
											{
												// Vertices go from object space to window space, and
												// z is cleared so the test below is two-dimensional.
												currKeyPath.ConvertCoordinate(Coordinate.Space.Object, faceVertLocal, Coordinate.Space.Window, out HPS.Point faceVertWindow);
												faceVertWindow.z = 0;
												faceVertsWindow.Add(faceVertWindow);
											}
										}
									}

									// The selection position lies inside the triangle if it is on the same side of all its edges
									if (faceVertsWindow.HasElements() && faceVertsWindow.Count == 3)
									{
										var selPos = new HPS.Point(currSid.SelPosWindow);
										int sameSideCount = 0;
										for (int iVert = 0; iVert < faceVertsWindow.Count; iVert++)
										{
											int iNextVert = iVert + 1;
											if (iNextVert >= faceVertsWindow.Count)
											{
												iNextVert = 0;
											}

											var edgeStart = faceVertsWindow[iVert];
											Vector edge = faceVertsWindow[iNextVert] - edgeStart;
											Vector toSelPos = selPos - edgeStart;
											// Sign of the 2D cross product of the edge and the
											// vector to the selection position. The position is
											// inside when all three signs agree, whatever the
											// winding, and a zero counts with the non-negative
											// side. Example: triangle (0,0),(1,0),(0,1) and
											// position (0.2,0.2) give -0.2, -0.6 and -0.2, so the
											// count is 0 and the face is pierced.
											if (toSelPos.x * edge.y - edge.x * toSelPos.y >= 0)
											{
												sameSideCount++;
											}
										}

										if (sameSideCount == faceVertsWindow.Count || sameSideCount == 0)
										{
											isPierced = true;
											currSid.IsPierced = true;
										}
									}
								}
							}
						}
						else
						{
							isPierced = true;
							currSid.IsPierced = true;
						}

						if (isPierced)
						{
							// Moves past the pierced surface and keeps proximity items up to 0.02
							// in window depth behind it; surfaces in this stretch are skipped, and
							// the first proximity item beyond the limit ends it.
							iSid++;
							for (; iSid < sidList.Count; iSid++)
							{
								var nextSid = sidList[iSid];
								if (nextSid.HasProximity)
								{
									if (nextSid.SelPosWindow.z - currSid.SelPosWindow.z > 0.02f)
									{
										break;
									}
									keptList.Add(nextSid);
								}
							}
							keptList.Add(currSid);
							break;
						}
					}
				}

				sidList = keptList;
			}

			if (sidList.Count == 0)
			{
				return result;
			}

			// Counted again because the filter above can drop surfaces.
			proximityCount = sidList.Count(sid => sid.HasProximity);

			// With no proximity items left, the nearest surface in depth order is chosen.
			if (proximityCount == 0)
			{
				selected = sidList[0];
			}
			else if (proximityCount == 1)
			{
				var proximityItems = sidList.Where(sid => sid.HasProximity);
				if (proximityItems.HasElements())
				{
					selected = proximityItems.First();
				}
			}
			else
			{
				// With several proximity items, surfaces are dropped and the nearest point in
				// depth order wins; only when there is no point are the items ranked by screen
				// distance.
				sidList = sidList.Where(sid => sid.HasProximity).ToList();
				var pointItems = sidList.Where(sid => sid.IsPoint);
				if (pointItems.Any())
				{
					selected = pointItems.First();
				}
				else
				{
					foreach (var currSid in sidList)
					{
						currSid.SelItem.ShowPath(out KeyPath currKeyPath);
						var entity = currSid.SelEntityInfo.Entity;

						// CAD model hits, arcs, leader lines, lines, polylines, slots and planes
						// use the distance to their nearest edge. Circles and ellipses project the
						// world selection position onto the entity and measure the 2D window
						// distance to that projection. Anything else gets double.MaxValue, so it
						// ranks last.
						if (currSid.SelEntityInfo is SelectedCADModelInfo ||
							entity is HOOPSGraphicsArc ||
							entity is HOOPSGraphicsCalloutLeaderLine ||
							entity is HOOPSGraphicsLine ||
							entity is HOOPSGraphicsPolyLine ||
							entity is HOOPSGraphicsSlot ||
							entity is HOOPSGraphicsPlane)
						{
							currSid.Proximity = GetProximityToClosestEdge(currSid.SelItem);
						}
						else if (entity is HOOPSGraphicsCircle || entity is HOOPSGraphicsEllipse)
						{
							currSid.SelItem.ShowSelectionPosition(out WorldPoint selPosWorld);
							var closestWorld = (entity as HOOPSGraphicsEntity).ProjectPoint(selPosWorld.GetNVector()).point.GetHPSPoint();
							currKeyPath.ConvertCoordinate(Coordinate.Space.World, closestWorld, Coordinate.Space.Window, out HPS.Point closestWindow);

							var closestWindowFlat = new HPS.Point(closestWindow);
							closestWindowFlat.z = 0;
							var selPosFlat = new HPS.Point(currSid.SelPosWindow);
							selPosFlat.z = 0;

							currSid.Proximity = (closestWindowFlat - selPosFlat).Length();
						}
						else
						{
							currSid.Proximity = double.MaxValue;
						}
					}

					// Ascending proximity, so the item closest on screen to the selection position
					// is chosen.
					sidList.Sort((a, b) => a.Proximity.GetValueOrDefault().CompareTo(b.Proximity.GetValueOrDefault()));
					selected = sidList[0];
				}
			}

			// Re-extract the chosen item with the requested features, which were skipped for the candidates
			if (selected?.SelEntityInfo is SelectedCADModelInfo || selected?.SelEntityInfo?.Entity is HOOPSGraphicsMesh)
			{
				// The candidate was extracted with these features off, so its result is replaced
				// by the first result of a full extraction, and only when one of them was
				// requested.
				if (selectionModeFeatures.GeomExtract ||
					selectionModeFeatures.OnFaceSelectionExtractClosestEdgePoint ||
					selectionModeFeatures.SelectedPointAndNormalOnCADModelUseExactGeometry ||
					selectionModeFeatures.MeshGetClosestVertex)
				{
					var fullResults = new List<SelectedEntityInfo>();
					ExtractResultsFromSingleHPSSelectionItem(selected.SelItem, fullResults, false, selectionModeFeatures);
					if (fullResults.HasElements())
					{
						selected.SelEntityInfo = fullResults.First();
					}
				}
			}

			return selected?.SelEntityInfo;
		}

		/// <summary>
		/// Returns the smallest 2D window-space distance from the selection position to the edges
		/// of the selected item, or double.MaxValue when no edge gives a distance. Edge vertex
		/// lookups are done only for line and polygon keys; for any other key type each edge
		/// distance stays double.MaxValue. The log text built along the way is not written anywhere
		/// in this method.
		/// </summary>
		double GetProximityToClosestEdge(SelectionItem selItem)
		{
			double res = double.MaxValue;
			StringBuilder logSB = new StringBuilder();

			selItem.ShowSelectedItem(out Key selIKey);
			selItem.ShowPath(out KeyPath selKeyPath);
			selItem.ShowSelectionPosition(out WindowPoint selWP);
			selItem.ShowEdges(out ulong[] startInds, out ulong[] endInds);

			if (!_instanceSeqIDs.TryGetValue(selIKey.GetInstanceIDSafe(), out var instSeqId))
			{
				instSeqId = _nextInstanceSeqID++;
				_instanceSeqIDs[selIKey.GetInstanceIDSafe()] = instSeqId;
			}

			logSB.Append($"prox check for {SelectionItemData.GetHPSTypeShortString(selIKey)}:{instSeqId}"); 
			logSB.Append($" selPos ({selWP.x:F6},{selWP.y:F6},{selWP.z:F6})");
			logSB.Append($" v1:{startInds?.Length}/v2:{endInds?.Length}");

			// The property pattern matches only when both arrays are non-null and empty, so null
			// arrays are not rebuilt here.
			if (startInds is { Length: 0 } && endInds is { Length: 0 })
			{
				logSB.Append($" <BE>");

				// HPS.Edges(...) doesn't return edges for line keys, so we have to compute index vectors manually.
				// HPS.Edges(...) also doesn't properly return edges for polygon keys. The returned edges only make up part of the perimeter of the polygon.
				if (selIKey.Type() == Type.LineKey)
				{
					LineKey lKey = new LineKey(selIKey);
					lKey.ShowPoints(out HPS.Point[] points);
					var pointCount = (ulong)points?.Length;

					if (pointCount == 0)
					{
						logSB.Append($"<NP>");	// line has no points!
					}
					else
					{
						// An open polyline of n points has n-1 segments: 4 points give edges 0-1,
						// 1-2 and 2-3, and a single point gives empty arrays.
						startInds = new ulong[pointCount - 1];
						endInds = new ulong[pointCount - 1];
						for (ulong p = 0; p < pointCount - 1; p++)
						{
							startInds[p] = p;
							endInds[p] = p + 1;
						}
					}
				}
				else if(selIKey.Type() == Type.PolygonKey)
				{
					var polyKey = new PolygonKey(selIKey);
					polyKey.ShowPoints(out HPS.Point[] points);
					var pointCount = (ulong)points?.Length;
					if (pointCount == 0)
					{
						logSB.Append($"<NP>");  // poly had no points
					}
					else
					{
						// A polygon is closed, so n points give n edges with the last one wrapping
						// to 0: 3 points give 0-1, 1-2 and 2-0.
						startInds = new ulong[pointCount];
						endInds = new ulong[pointCount];
						for (ulong p = 0; p < pointCount; p++)
						{
							startInds[p] = p;
							endInds[p] = p < pointCount - 1 ? p + 1 : 0;
						}
					}
				}
			}

			// Distances are computed only when both index arrays are non-empty and of equal
			// length.
			if (startInds.HasElements() && endInds.HasElements() && startInds.Length == endInds.Length)
			{
				var distMin = double.MaxValue;

				for (int i = 0; i < startInds.Length; i++)
				{
					var dist = double.MaxValue;

					var selEdgePoints = default(HPS.Point[]);
					var indList = new ulong[] { startInds[i], endInds[i] };
					if (selIKey.Type() == Type.LineKey)
					{
						var lKey = new LineKey(selIKey);
						lKey.ShowPointsByList(indList, ref selEdgePoints);
					}
					else if (selIKey.Type() == Type.PolygonKey)
					{
						var pKey = new PolygonKey(selIKey);
						pKey.ShowPointsByList(indList, ref selEdgePoints);
					}

					if (selEdgePoints?.Length == 2)
					{
						selKeyPath.ConvertCoordinate(Coordinate.Space.Object, selEdgePoints[0], Coordinate.Space.Window, out HPS.Point edgeSelWP1);
						selKeyPath.ConvertCoordinate(Coordinate.Space.Object, selEdgePoints[1], Coordinate.Space.Window, out HPS.Point edgeSelWP2);
						logSB.Append($" edge [{startInds[i]}->{endInds[i]}, ({edgeSelWP1.x:F6},{edgeSelWP1.y:F6},{edgeSelWP1.z:F6})->(({edgeSelWP2.x:F6},{edgeSelWP2.y:F6},{edgeSelWP2.z:F6})]");

						var winPt = new HPS.Point(selWP).GetNVector();
						var edgePt1 = edgeSelWP1.GetNVector();
						var edgePt2 = edgeSelWP2.GetNVector();

						// Ignore z-coordinates due to inherent innaccuracy in windowpoint.z
						winPt.z = edgePt1.z = edgePt2.z = 0;

						// Point-to-segment distance. t is the projection of p onto the segment as
						// a fraction of its length. Example: l1 (0,0), l2 (10,0), p (4,3) give t =
						// 40/100 = 0.4, closest point (4,0) and distance 3. With p at (-2,1), t is
						// -0.2, so the distance is taken to l1 and equals sqrt(5).
						var p = winPt;
						var l1 = edgePt1;
						var l2 = edgePt2;
						var AB = p - l1;
						var AC = l2 - l1;
						var distanceSqrt = AC.LengthSquared();
						var t = AB.Dot(AC) / distanceSqrt;               // The normalized "distance" from l1 to the closest point
						if (t < 0.0)
						{             // Beyond the 'left' edge
							dist = (l1 - p).Length();
						}
						else if (t > 1.0)
						{            // Beyond the 'right' edge
							dist = (l2 - p).Length();
						}
						else
						{                        // Projection falls on the segment
							var tempA = new NVector(AC);
							tempA.Scale(t);
							dist = (l1 + tempA - p).Length();
						}

						logSB.Append($" dist {dist:F6}");
					}
					else
					{
						logSB.Append($" invalid edge point count");
					}

					// The first edge seeds the minimum; later edges replace it only when they are
					// closer.
					if (i == 0 || dist < distMin)
					{
						distMin = dist;
					}
				}

				res = distMin;
				logSB.Append($" result {res:F6}");
			}
			else if (startInds.Length != endInds.Length)
			{
				logSB.Append($" vert count mismatch");
			}
			else
			{
				logSB.Append($" no verts");
			}

			return res;
		}


		/// <summary>
		/// extracts results from HPS Selection Item - done for both points and non-point selections. For Points, extraction is more straightforward. For others, geometry is extracted from the base cadmodel used in HOOPS, in order to obtain more details
		/// regardless, the selection results are parsed and returned here to be processed later downstream for geometry extraction.
		/// </summary>
		void ExtractResultsFromSingleHPSSelectionItem(SelectionItem selItem, List<SelectedEntityInfo> selResults, bool includeNonHitTestableEntities, SelectionModeFeatures selectionModeFeatures)
		{
			
			// Maps one HPS item to zero or more results in three ways. A shell registered in
			// LivePoints becomes points or a cloud. A key in LiveKeys becomes its entity, or the
			// set that owns it. Otherwise the key path is searched for a CAD model, which gives a
			// face or edge result, or for a scene object.
			selItem.ShowSelectedItem(out Key selIKey);
			if (selIKey == null || selIKey.Type() == Type.None)
			{
				return;
			}

			bool handled = false;

			// Holds either a List<HOOPSGraphicsPoint> or a HOOPSGraphicsPointCloud; the code below
			// tests for both.
			object objVertices = null;

			if (selIKey.Type() == Type.ShellKey)
			{
				// LivePoints and LiveKeys are locked during lookups because other code shares
				// them.
				lock (_graphicsProvider.LivePoints)
				{
					if (_graphicsProvider.LivePoints.TryGetValue(selIKey.GetInstanceIDSafe(), out objVertices))
					{
						handled = true;
					}
				}
			}

			if (handled)
			{
				// When point selection is off, a shell found in LivePoints yields no result and is
				// not looked up in LiveKeys either.
				if (selectionModeFeatures.PointSelection)
				{
					var pc = objVertices as List<HOOPSGraphicsPoint>;
					if (pc != null)
					{
						ulong[] indices = null;
						// Each selected vertex index is a position in the point list; indices past
						// the end of the list are skipped. The method returns once a non-empty
						// index list has been handled, whether or not any point passed the
						// filters.
						if (selItem.ShowVertices(ref indices) && indices != null && indices.Count() > 0)
						{
							foreach (var i in indices)
							{
								if ((int)i < pc.Count())
								{
									var p1 = pc[(int)i];

									if (p1.HitTestable || includeNonHitTestableEntities)
									{
										if (p1.Draggable || !selectionModeFeatures.OnlySelectDraggableEntities)
										{
											var entityInfo = new SelectedEntityInfo
											{
												Entity = p1
											};

											selResults.Add(entityInfo);
										}
									}
								}
							}

							return;
						}
					}
					else
					{
						var pointCloud = objVertices as HOOPSGraphicsPointCloud;
						if (pointCloud != null)
						{
							// The cloud result is added even when no vertex indices are available;
							// its Points list is filled only when
							// CloudSelectionReturnIndividualPoints is set.
							if ((pointCloud.HitTestable || includeNonHitTestableEntities) && (pointCloud.Draggable || !selectionModeFeatures.OnlySelectDraggableEntities))
							{
								var selEntityInfo = new SelectedCloudPointsInfo
								{
									Entity = pointCloud,
								};
								var pc0 = selEntityInfo;
								selResults.Add(pc0);

								if (selectionModeFeatures.CloudSelectionReturnIndividualPoints)
								{
									ulong[] indices = null;
									if (selItem.ShowVertices(ref indices) && indices != null && indices.Count() > 0)
									{
										// For now, without vertex shells, we assume for point clouds that the selection key is the ShellKey,
										// and that the indices are the actual indices.
										var selKey = new ShellKey(selIKey);
										// Adding the shell's base index turns a shell-local vertex
										// index into a cloud-wide one: with base 1000, local index
										// 7 becomes 1007.
										var vertexBase = pointCloud.GetShellBaseIndex(selKey);
										HPS.Point[] points = null;
										selKey.ShowPointsByList(indices, ref points);
										var pi = 0;
										foreach (var index in indices)
										{
											pc0.Points.Add(points[pi++].GetNPoint());
											pc0.PointIndices.Add(vertexBase + index);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				bool hasMapping = false;
				HOOPSGraphicsEntity hoEntity = null;
				lock (_graphicsProvider.LiveKeys)
				{
					// A mapping to a null entity is treated as no mapping, so such a key goes on
					// to the key-path search below.
					hasMapping = _graphicsProvider.LiveKeys.TryGetValue(selIKey.GetInstanceIDSafe(), out hoEntity) && hoEntity != null;
				}
				if (hasMapping)
				{
					// A member of a set is reported as the set entity that owns it.
					if (_graphicsProvider.LiveSets.TryGetValue(hoEntity, out var setEntity))
					{
						hoEntity = setEntity;
					}

					if (hoEntity.HitTestable || includeNonHitTestableEntities)
					{
						if (hoEntity.Draggable || !selectionModeFeatures.OnlySelectDraggableEntities)
						{
							SelectedEntityInfo selItemInfo = null;
							var hoMesh = hoEntity as HOOPSGraphicsMesh;
							// For a mesh, each selected face picks the vertex nearest the
							// selection position in 2D window space. Across several faces, the
							// candidate with the smaller window z replaces the current one. The
							// vertex position stored in the result is the world-space conversion.
							if (hoMesh != null && selectionModeFeatures.MeshGetClosestVertex)
							{
								selItem.ShowPath(out KeyPath selKPath);
								selItem.ShowSelectionPosition(out WindowPoint winPos);

								HPS.Point closestLocalPt = new HPS.Point();
								HPS.Point closestWindowPt = new HPS.Point();
								ulong closestVertexIndex = 0;
								bool hasClosestPoint = false;

								selItem.ShowFaces(out ulong[] selFaceInds);
								if (selFaceInds.HasElements())
								{
									var selShellKey = new ShellKey(selIKey);
									selShellKey.ShowFacelist(out int[] faceList);
									if (faceList.HasElements())
									{
										for (int iSelFaceInd = 0; iSelFaceInd < selFaceInds.Length; iSelFaceInd++)
										{
											var selFaceInd = selFaceInds[iSelFaceInd];
											var faceVertInds = new List<ulong>();

											ulong index = 0;
											// Same face-list walk as in
											// ExtractPointSelectionResults: a count, then that
											// many vertex indices.
											for (int i = 0; i < faceList.Length; i += faceList[i] + 1)
											{
												if (index == selFaceInd)
												{
													var count = faceList[i];

													for (var p = 1; p <= count; p++)
													{
														var vertInd = faceList[i + p];
														faceVertInds.Add((ulong)vertInd);
													}
													break;
												}
												index++;
											}

											if (faceVertInds.HasElements())
											{
												var faceVertsLocal = new List<HPS.Point>();
												var faceVertsWindow = new List<HPS.Point>();
												HPS.Point[] selFaceVertPts = null;
												selShellKey.ShowPointsByList(faceVertInds.ToArray(), ref selFaceVertPts);
												if (selFaceVertPts.HasElements())
												{
													foreach (var currFaceVertLocal in selFaceVertPts)
													{
														selKPath.ConvertCoordinate(Coordinate.Space.Object, currFaceVertLocal, Coordinate.Space.Window, out HPS.Point currFaceVertWin);
														faceVertsWindow.Add(currFaceVertWin);

														selKPath.ConvertCoordinate(Coordinate.Space.Object, currFaceVertLocal, Coordinate.Space.World, out HPS.Point currFaceVertWorld);
														faceVertsLocal.Add(currFaceVertWorld);
													}
												}

												// Goes on only when every vertex converted into both
												// spaces, so the three lists line up index for
												// index.
												if (faceVertsLocal.HasElements() && faceVertsWindow.HasElements() && faceVertsLocal.Count == faceVertsWindow.Count && faceVertsLocal.Count == faceVertInds.Count)
												{
													HPS.Point faceClosestLocalPt = new HPS.Point();
													HPS.Point faceClosestWindowPt = new HPS.Point();
													ulong faceClosestVertexIndex = 0;
													bool hasFaceClosestPoint = false;
													double faceDistToSelPosMin = 0;

													for (int iFaceVert = 0; iFaceVert < faceVertInds.Count; iFaceVert++)
													{
														var currPtWindow = new HPS.Point(faceVertsWindow[iFaceVert]);
														var winPosTmp = new HPS.Point(winPos);
														currPtWindow.z = winPosTmp.z = 0;
														var distToSelPosTmp = (currPtWindow - winPosTmp).Length();

														if (!hasFaceClosestPoint || distToSelPosTmp < faceDistToSelPosMin)
														{
															faceClosestLocalPt = new HPS.Point(faceVertsLocal[iFaceVert]);
															faceClosestWindowPt = new HPS.Point(faceVertsWindow[iFaceVert]);
															faceClosestVertexIndex = faceVertInds[iFaceVert];
															hasFaceClosestPoint = true;
															faceDistToSelPosMin = distToSelPosTmp;
														}
													}

													if (hasFaceClosestPoint)
													{
														// The first face to yield a vertex seeds the result;
														// a later face replaces it only when its vertex has
														// a smaller window z.
														if (!hasClosestPoint || faceClosestWindowPt.z < closestWindowPt.z)
														{
															closestLocalPt = new HPS.Point(faceClosestLocalPt);
															closestWindowPt = new HPS.Point(faceClosestWindowPt);
															closestVertexIndex = faceClosestVertexIndex;
															hasClosestPoint = true;
														}
													}
												}
											}
										}
									}
								}

								if (hasClosestPoint)
								{
									selItemInfo = new SelectedMeshInfo()
									{
										Entity = hoMesh,
										SelectedVertexIndex = closestVertexIndex,
										SelectedVertex = new NPoint(closestLocalPt.x, closestLocalPt.y, closestLocalPt.z),
									};
									selResults.Add(selItemInfo);
								}

							}

							// Meshes without a vertex result, and all other entities, are reported
							// as a plain entity result.
							if (selItemInfo == null)
							{
								selItemInfo = new SelectedEntityInfo()
								{
									Entity = hoEntity
								};
								selResults.Add(selItemInfo);
							}
						}
					}
				}
				else
				{

					// Walks the keys of the selection path and stops at the first mapped key that
					// is a CAD model or a scene object. Mapped keys of other entity types are
					// passed over.
					selItem.ShowPath(out KeyPath selKeyPath);
					selKeyPath.ShowKeys(out Key[] keysInPath);
					HOOPSGraphicsCADModel supermodel = null;
					HOOPSGraphicsSceneObject graphicsScene = null;
					hoEntity = null;
					lock (_graphicsProvider.LiveKeys)
					{
						foreach (var key in keysInPath)
						{
							if (key != null && key.Type() != Type.None && _graphicsProvider.LiveKeys.TryGetValue(key.GetInstanceIDSafe(), out hoEntity))
							{
								supermodel = hoEntity as HOOPSGraphicsCADModel;
								if (supermodel != null)
								{
									break;
								}

								graphicsScene = hoEntity as HOOPSGraphicsSceneObject;
								if (graphicsScene != null)
								{
									break;
								}
							}
						}
					}

					if (supermodel != null &&
						(supermodel.HitTestable || includeNonHitTestableEntities)
						)
					{
						if (supermodel.Draggable || !selectionModeFeatures.OnlySelectDraggableEntities)
						{
							var cadModel = supermodel.CADModel.CADModelImpl as HPS.CADModel;

							// Only line keys (CAD edges, unless IgnoreCADEdges is set) and shell
							// keys (faces) are considered.
							if (cadModel != null && ((selIKey.Type() == Type.LineKey && !selectionModeFeatures.IgnoreCADEdges) || selIKey.Type() == Type.ShellKey))   // Only considering Edges and Faces
							{
								var componentType = cadModel?.GetComponentFromKey(selIKey)?.GetComponentType();
								if (componentType == HPS.Component.ComponentType.ExchangeTopoFace ||
									componentType == HPS.Component.ComponentType.ExchangeTopoEdge ||
									componentType == HPS.Component.ComponentType.ExchangeRIPolyBRepModel)
								{
									// Normals and closest edge points are computed only for
									// topological faces.
									var isPart = componentType == HPS.Component.ComponentType.ExchangeTopoFace;

									// The selected key comes first, followed by the path keys, to
									// form the complete path passed to GetComponentPath.
									var keys = new List<HPS.Key> { selIKey };
									keys.AddRange(keysInPath);

									var completeKeyPath = new KeyPath(keys.ToArray());

									// components[0] is the component of the selected key, as the
									// entity-type check below uses it. Each ID is inserted at the
									// front, so the joined path runs in reverse component order:
									// IDs 42, 7 and 1 give "1/7/42". View and filter components
									// pass a default pointer to GetCADEntityID.
									var components = cadModel.GetComponentPath(completeKeyPath, HPS.ComponentPath.PathType.Complete).GetComponents();
									if (components.Any())
									{
										var componentDescriptionList = new List<string>();

										foreach (var component in components)
										{
											var currentComponent = component.GetComponentType();
											IntPtr entity = default;
											if (currentComponent == HPS.Component.ComponentType.ExchangeModelFile)
											{
												entity = new HPS.Exchange.CADModel(cadModel).GetExchangeEntity();
											}
											else if (currentComponent != HPS.Component.ComponentType.ExchangeView &&
														currentComponent != HPS.Component.ComponentType.ExchangeFilter)
											{
												entity = new HPS.Exchange.Component(component).GetExchangeEntity();
											}

											int entityID = supermodel.CADModel.GetCADEntityID(entity);
											componentDescriptionList.Insert(0, entityID.ToString());
										}
										var compName = string.Join("/", componentDescriptionList);

										// The selection position in world space.
										selItem.ShowSelectionPosition(out WorldPoint worldPos);
										var selPointWorld = worldPos.GetNVector();
										NUnitVector closestNormalCad = null;

										// The normal comes from the first selected face only, and
										// is moved by the path's net modelling matrix into world
										// orientation.
										if (isPart && selIKey is ShellKey)
										{
											var shell = new ShellKey(selIKey);
											if (shell.GetFaceCount() > 0)
											{
												ulong[] selFaceInds = null;
												if (selItem.ShowFaces(out selFaceInds) && selFaceInds.HasElements())
												{
													int[] faceList = null;
													if (shell.ShowFacelist(out faceList) && faceList.HasElements() && faceList.Length >= (int)selFaceInds[0])
													{
														Vector[] faceNormals = null;
														if (shell.ShowNetFaceNormalsByRange(selFaceInds[0], 1, ref faceNormals) &&
															faceNormals.HasElements() &&
															selKeyPath.ShowNetModellingMatrix(out MatrixKit netModelingMatrix) && netModelingMatrix != null
														)
														{
															closestNormalCad = netModelingMatrix.Transform(faceNormals[0]).GetNUnitVector();
														}
													}
												}
											}
										}

										// The entity type follows the component of the selected
										// key; any other component type stays Invalid.
										CADModelEntity.EntityType entityType = CADModelEntity.EntityType.Invalid;
										if (components[0].GetComponentType() == HPS.Component.ComponentType.ExchangeTopoFace)
										{
											entityType = CADModelEntity.EntityType.Face;
										}
										else if (components[0].GetComponentType() == HPS.Component.ComponentType.ExchangeTopoEdge)
										{
											entityType = CADModelEntity.EntityType.Edge;
										}
										else if (components[0].GetComponentType() == HPS.Component.ComponentType.ExchangeRIPolyBRepModel)
										{
											entityType = CADModelEntity.EntityType.PolyBrep;
										}

										// Cache key, for example "model3:1/7/42"; the same face
										// picked again maps to the same wrapper.
										string cadID = supermodel.ID + ":" + compName;

										HOOPSGraphicsCADModelEntity hoCADEntity = null;
										// A wrapper is created only the first time its cadID is
										// seen; later picks reuse it with its earlier extract
										// results and override entity.
										lock (_cadEntityGraphics)
										{
											if (!_cadEntityGraphics.TryGetValue(cadID, out hoCADEntity))
											{
												hoCADEntity = new HOOPSGraphicsCADModelEntity(_graphicsProvider)
												{
													EntityKeyPath = completeKeyPath,
													EntityInModel = new CADModelEntity(supermodel.CADModel, compName, entityType, null),
													HighlightHOK = _graphicsProvider.HighlightCADEntityHOK,
													SelectHOK = _graphicsProvider.SelectCADEntityHOK,
												};
												_cadEntityGraphics[cadID] = hoCADEntity;
											}
										}

										// Geometry is extracted only while the cached entity has
										// no results. A NaN or infinite world position skips the
										// CAD query and stores null results, so a later pick of
										// the same entity tries again.
										if (selectionModeFeatures.GeomExtract)
										{
											if (hoCADEntity.EntityInModel.ExtractResults == null)
											{
												CADGeometryExtractResults extractResults = null;
												if (!double.IsNaN(worldPos.x) && !double.IsNaN(worldPos.y) && !double.IsNaN(worldPos.z) &&
													!double.IsInfinity(worldPos.x) && !double.IsInfinity(worldPos.y) && !double.IsInfinity(worldPos.z)
												)
												{
													extractResults = supermodel.CADModel.ExtractGeometryFromCAD(_graphicsProvider.GraphicsUnitsProfile, worldPos.GetNVector(), compName, selectionModeFeatures.GeomExtractSlotSearch);
												}
												hoCADEntity.EntityInModel = new CADModelEntity(supermodel.CADModel, compName, entityType, extractResults);
												// A circle or slot found in the CAD geometry gets a
												// non-hit-testable overlay entity, created once per
												// cached wrapper, so the overlay cannot be picked
												// itself.
												if (extractResults?.GotGeometry == true && hoCADEntity.OverrideEntity == null)
												{
													if (extractResults.SelectionGeometry is GARSALIA.Geometry.Circle circle)
													{
														var hoCircle = _graphicsProvider.AddCircle() as HOOPSGraphicsCircle;
														hoCircle.Frame = new NTransform(circle.Frame);
														hoCircle.Radius = circle.Radius;
														hoCircle.HighlightHOK = _graphicsProvider.HighlightCADEntityHOK;
														hoCircle.SelectHOK = _graphicsProvider.SelectCADEntityHOK;
														hoCircle.Overlay = true;
														hoCircle.ZDisplacement = -1;
														hoCircle.HitTestable = false;
														hoCADEntity.OverrideEntity = hoCircle;
													}

													if (extractResults.SelectionGeometry is GARSALIA.Geometry.Slot slot)
													{
														var hoSlot = _graphicsProvider.AddSlot() as HOOPSGraphicsSlot;
														hoSlot.Frame = new NTransform(slot.Frame);
														hoSlot.Shape = slot.SlotType == GARSALIA.Geometry.Slot.TypeOfSlot.Round ? SlotShape.Round : SlotShape.Square;
														hoSlot.Length = slot.Length;
														hoSlot.Width = slot.Width;
														hoSlot.HighlightHOK = _graphicsProvider.HighlightCADEntityHOK;
														hoSlot.SelectHOK = _graphicsProvider.SelectCADEntityHOK;
														hoSlot.Overlay = true;
														hoSlot.ZDisplacement = -1;
														hoSlot.HitTestable = false;
														hoCADEntity.OverrideEntity = hoSlot;
													}

												}

											}
										}

										CADEdgePoint featureEdgePoint = null;
										// A closest edge point is computed for faces only, and a
										// non-null result is stored as a new CADEdgePoint built
										// from it.
										if (isPart && selectionModeFeatures.OnFaceSelectionExtractClosestEdgePoint)
										{
											featureEdgePoint = supermodel.CADModel.ExtractClosestEdgePointFromCADFaceSelection(_graphicsProvider.GraphicsUnitsProfile, worldPos.GetNVector(), compName);
											if (featureEdgePoint != null)
											{
												featureEdgePoint = new CADEdgePoint(featureEdgePoint);
											}
										}

										NVector exactPoint = null;
										NUnitVector exactNormal = null;
										if (selectionModeFeatures.SelectedPointAndNormalOnCADModelUseExactGeometry)
										{
											var approxExactPointNormal = supermodel.CADModel.GetExactPointAndNormalOnCADFeatureFromApproximation(_graphicsProvider.GraphicsUnitsProfile, worldPos.GetNVector(), compName);
											if (approxExactPointNormal != null)
											{
												exactPoint = approxExactPointNormal.Item1;
												exactNormal = approxExactPointNormal.Item2;
											}
										}

										// When exact CAD values are available they replace the
										// tessellated selection position and the face normal.
										if(exactPoint is not null)
										{
											selPointWorld = new NVector(exactPoint);
										}
										if (exactNormal is not null)
										{
											closestNormalCad = new NUnitVector(exactNormal);
										}

										// Entity is the whole CAD model and SubEntity the cached
										// face or edge wrapper; returning here skips the
										// scene-object check.
										var selItemInfo = new SelectedCADModelInfo()
										{
											Entity = supermodel,
											SubEntity = hoCADEntity,
											SelectedPointOnModel = selPointWorld,
											SelectedNormalOnModel = closestNormalCad,
											EdgePoint = featureEdgePoint
										};
										selResults.Add(selItemInfo);
										return;
									}
								}
							}
						}
					}

					// When a CAD model was found but its hit was filtered out, graphicsScene is
					// still null, so nothing is added. The scene-object check tests HitTestable
					// only.
					if (graphicsScene != null && (graphicsScene.HitTestable || includeNonHitTestableEntities))
					{
						var selItemInfo = new SelectedEntityInfo()
						{
							Entity = hoEntity
						};
						selResults.Add(selItemInfo);
					}
				}
			}
		}

		/// <summary>
		/// Builds HPS selection options at entity level. With proximity on, the inch radius goes
		/// through UnitOfLength to feet and is divided by the display scale factor before being
		/// set: 0.015 in becomes 0.00125 ft, then 0.001 at a scale of 1.25. With proximity off the
		/// radius is 0. The limits default to ulong.MaxValue.
		/// </summary>
		HPS.SelectionOptionsKit GetSelectionOptions(Selection.Algorithm algo, bool useSelectionProximity, double? selectionProximityInchesOverride = null, bool sorting = true, ulong relatedLimit = ulong.MaxValue, ulong internalLimit = ulong.MaxValue)
		{
			var selOptsKit = new HPS.SelectionOptionsKit();
			selOptsKit.SetLevel(Selection.Level.Entity);

			if (useSelectionProximity)
			{
				var selectionProximityInches = _graphicsProvider.SelectionProximityInInches;
				if (selectionProximityInchesOverride != null)
				{
					selectionProximityInches = (double)selectionProximityInchesOverride;
				}

				var selectionProximityInDisplayUnits = UnitOfLength.Convert(selectionProximityInches, UnitOfLength.UnitType.Inch, UnitOfLength.UnitType.Foot);

				var selectionProximityInPixels = selectionProximityInDisplayUnits / _graphicsProvider.GetContainer().DisplayScaleFactor;

				selOptsKit.SetProximity((float)selectionProximityInPixels);
			}
			else
			{
				selOptsKit.SetProximity(0.0f);
			}

			selOptsKit.SetAlgorithm(algo);
			selOptsKit.SetGranularity(Selection.Granularity.General);
			selOptsKit.SetRelatedLimit(relatedLimit);
			selOptsKit.SetInternalLimit(internalLimit);

			selOptsKit.SetSorting(sorting ? Selection.Sorting.Default : Selection.Sorting.Off);

			return selOptsKit;
		}

		/// <summary>
		/// Converts the window point at inner-window depths -1 and 0.9 into world space; the ray
		/// starts at the first point and points toward the second along the normalized difference.
		/// </summary>
		protected Ray ComputeSelectionRay(WindowPoint windowPt)
		{
			var baseKeyPath = _graphicsProvider.GetBaseKeyPath();
			baseKeyPath.ConvertCoordinate(Coordinate.Space.InnerWindow, new HPS.Point(windowPt.x, windowPt.y, -1), Coordinate.Space.World, out HPS.Point start);
			baseKeyPath.ConvertCoordinate(Coordinate.Space.InnerWindow, new HPS.Point(windowPt.x, windowPt.y, +0.9f), Coordinate.Space.World, out HPS.Point end);

			return new Ray(start.GetNVector(), new NUnitVector((end.GetNVector() - start.GetNVector())), 1.0);
		}

		/// <summary>
		/// Labels a request in LogSelectionResults.
		/// </summary>
		private enum SelReqType
		{
			Invalid,
			Point,
			Box,
			Poly
		}


		/// <summary>
		/// Compiled only when ENABLE_BRIEF_SELECTION_RESULT_LOGGING is defined. It logs the
		/// request, then at most the first 10 results, adding point counts for clouds and CAD
		/// details for model hits.
		/// </summary>
		[Conditional("ENABLE_BRIEF_SELECTION_RESULT_LOGGING")]
		void LogSelectionResults(SelReqType selReqType, IEnumerable<SelectedEntityInfo> selEntityInfoList, SelectionModeFeatures selectionModeFeatures)
		{
			var selLogId = ++_selLogIdx;

			logger.Trace($"({selLogId}) SELECTION REQUEST: selReqType={selReqType}, selectionModeFeatures={selectionModeFeatures}");

			if (!selEntityInfoList.HasElements())
			{
				logger.Trace($"({selLogId}) SELECTION RESULT:  empty, no results");
			}
			else
			{
				int iCountSelResults = selEntityInfoList.Count();
				int maxNumSelResultsToLog = 10;

				if(iCountSelResults > 1)
				{
					logger.Trace($"({selLogId}) SELECTION RESULTS: numRes={iCountSelResults}, maxNumSelResultsToLog={maxNumSelResultsToLog}");
				}

				int iSelResultsLogged = 0;
				foreach (var selEntityInfo in selEntityInfoList)
				{
					if(iSelResultsLogged >= maxNumSelResultsToLog)
					{
						break;
					}

					var sb = new StringBuilder();
					sb.Append($"({selLogId}) SELECTION RESULT:  ");
					sb.Append(selEntityInfo?.Entity?.GetType()?.Name ?? "no entity");

					if (selEntityInfo is SelectedCloudPointsInfo scpi)
					{
						sb.Append($", {scpi.Points?.Count ?? -1} points");
					}
					else if (selEntityInfo is SelectedCADModelInfo scadmi)
					{
						sb.Append($", SelectedPointOnModel={scadmi.SelectedPointOnModel?.ToString() ?? "null"}, SelectedNormalOnModel={scadmi.SelectedNormalOnModel?.ToString() ?? "null"}");
						sb.Append($", EntityType={scadmi.SubEntity?.EntityInModel?.TypeOfEntity.ToString() ?? "null"}, EntityPath={scadmi.SubEntity?.EntityInModel?.EntityPath ?? "null"}");
						sb.Append($", SelectionGeometryType={scadmi.SubEntity?.EntityInModel?.ExtractResults?.SelectionGeometry?.GetType()?.Name ?? "null"}");
						sb.Append($", SelectionGeometry={scadmi.SubEntity?.EntityInModel?.ExtractResults?.SelectionGeometry?.ToString() ?? "null"}");
						
						if (scadmi.EdgePoint != null)
						{
							sb.Append($", EdgePoint=(point={scadmi.EdgePoint.EdgePoint}, normal={scadmi.EdgePoint.EdgeNormal})");
						}
						else
						{
							sb.Append($", EdgePoint=null");
						}
					}

					logger.Trace(sb.ToString());

					iSelResultsLogged++;
				}
			}
		}

		/// <summary>
		/// Returns an empty SelectedEntityInfo rather than null when nothing is found or the
		/// provider is inactive, and selRay stays null unless a pass returned hits. The general
		/// pass uses the provider's proximity; when PointSelection is set, a second pass with the
		/// narrower point radius runs, and ExtractPointSelectionResults merges both. Each pass is
		/// limited to 100 related and 100 internal results.
		/// </summary>
		protected void DoPointSelection(WindowPoint windowPt, out SelectedEntityInfo selEntityInfo, SelectionModeFeatures selectionModeFeatures, out Ray selRay)
		{
			selEntityInfo = new SelectedEntityInfo();
			selRay = null;

			if (!_graphicsProvider.Active)
			{
				return;
			}

			var selOptsKit = GetSelectionOptions(Selection.Algorithm.Analytic, true, null, true, 100, 100);
			var selOptsKitPts = GetSelectionOptions(Selection.Algorithm.Analytic, true, _pointSelectProximityOverrideForPointsInches, true, 100, 100);

			var selTimer = Stopwatch.StartNew();
			SelectionResults selResults = null;
			_graphicsProvider.WindowKey.GetSelectionControl().SelectByPoint(new HPS.Point(windowPt), selOptsKit, out selResults);
			SelectionResults selResultsPts = null;
			if (selectionModeFeatures.PointSelection)
			{
				_graphicsProvider.WindowKey.GetSelectionControl().SelectByPoint(new HPS.Point(windowPt), selOptsKitPts, out selResultsPts);
			}
			selTimer.Stop();

			if ((selResults?.GetCount() ?? 0) > 0 || (selResultsPts?.GetCount() ?? 0) > 0)
			{
				selRay = ComputeSelectionRay(windowPt);

				SelectionModeFeatures extractModeFeatures;
				// The caller's features are copied before extraction.
				extractModeFeatures = new SelectionModeFeatures(selectionModeFeatures);
				selTimer = Stopwatch.StartNew();
				SelectedEntityInfo entityInfo = ExtractPointSelectionResults(selResults, selResultsPts, selRay, extractModeFeatures);
				selTimer.Stop();

				if (entityInfo != null)
				{
					selEntityInfo = entityInfo;
				}
			}
		}

		/// <summary>
		/// Area selection uses no proximity and no sorting. The ray is cast from the top-left
		/// corner of the rectangle, and the timings of the HPS query and of the extraction are
		/// logged.
		/// </summary>
		protected void DoBoxSelection(HPS.Rectangle windowRect, out List<SelectedEntityInfo> selEntityInfoList, SelectionModeFeatures selectionModeFeatures, out Ray selRay)
		{
			selEntityInfoList = new List<SelectedEntityInfo>();
			selRay = null;

			if (!_graphicsProvider.Active)
			{
				return;
			}

			selRay = ComputeSelectionRay(new WindowPoint(windowRect.left, windowRect.top));

			System.Diagnostics.Stopwatch selTimer;
			var selOptsKit = GetSelectionOptions(Selection.Algorithm.Analytic, false, null, false);
			SelectionResults selResults = null;
			selTimer = Stopwatch.StartNew();
			_graphicsProvider.WindowKey.GetSelectionControl().SelectByArea(windowRect, selOptsKit, out selResults);
			logger.Trace($"DoBoxSelection: HPS area select took {selTimer.Elapsed.TotalMilliseconds} ms");

			if (selResults != null)
			{
				selResults.GetCount();
				// There are some entities inside the selection rectangle

				selTimer = Stopwatch.StartNew();
				ExtractGeomSelectionResults(selResults, out selEntityInfoList, selectionModeFeatures);
				logger.Trace($"DoBoxSelection: extract area select results took {selTimer.Elapsed.TotalMilliseconds} ms");
			}
		}

		/// <summary>
		/// The ray is cast from the first polygon vertex, and it stays null when no vertices are
		/// given. Proximity and sorting are off, as in box selection.
		/// </summary>
		protected void DoPolygonSelection(HPS.Point[] windowPts, out List<SelectedEntityInfo> selEntityInfoList, SelectionModeFeatures selectionModeFeatures, out Ray selRay)
		{
			selEntityInfoList = new List<SelectedEntityInfo>();
			selRay = null;

			if (!_graphicsProvider.Active)
			{
				return;
			}

			if (windowPts.HasElements())
			{
				selRay = ComputeSelectionRay(new WindowPoint(windowPts[0]));
			}

			var selOptsKit = GetSelectionOptions(Selection.Algorithm.Analytic, false, null, false);
			SelectionResults selResults = null;
			_graphicsProvider.WindowKey.GetSelectionControl().SelectByPolygon(windowPts, selOptsKit, ref selResults);

			if (selResults != null)
			{
				selResults.GetCount();
				// There are some entities inside the selection polygon
				ExtractGeomSelectionResults(selResults, out selEntityInfoList, selectionModeFeatures);
			}
		}
	}
}
