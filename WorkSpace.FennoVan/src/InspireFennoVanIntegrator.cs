/*
 * Bridges Inspire building objects and FennoVan metrology objects in both directions. Going out,
 * geometry constructions, CAD toys and the building root become FennoVan features, CAD primitives
 * and a project, with lengths and angles converted from building units to the FennoVanUnits
 * profile. Each created object is kept in one thread-safe dictionary keyed by the Inspire serial
 * number, so later calls can reuse, update or remove it. Coming in, FennoVan scan lines are
 * converted to building units and held in a ScanBuffer under a simulator instrument, and a
 * one-second timer flushes that buffer into a new measured point cloud. The active facade is
 * resolved from the IoC container on each use, and several methods return false, null or zero when
 * there is none.
 */
using System;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Backplane;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UI.BusinessLogic;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Settings.Base;
using UI.Settings;
using LanreFen.A2M.API;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Model.Primitives;
using LanreFen.FennoVan.Core.Math;
using FennoVanColor = LanreFen.FennoVan.Core.Data.Color;
using LanreFen.A2M.API.Interfaces;

namespace WorkSpace.FennoVan
{
    public class InspireFennoVanIntegrator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InspireFennoVanIntegrator");

        /// <summary>
        /// Target units for all outgoing conversions and source units for incoming scan points and
        /// transforms. As a public mutable field, changing it changes every later conversion. For
        /// example, a building in inches sends a radius of 2 as 50.8, because LengthUnits is
        /// Millimeter.
        /// </summary>
        public UnitsProfile FennoVanUnits = new UnitsProfile()
        {
            AngleUnits = UnitOfAngle.UnitType.Radian,
            LengthUnits = UnitOfLength.UnitType.Millimeter,
            TemperatureUnits = UnitOfTemperature.UnitType.Celsius,
            PressureUnits = UnitOfPressure.UnitType.Kilopascal,
            TimeUnits = UnitOfTime.UnitType.Seconds
        };

        /// <summary>
        /// Exact name that CheckOrAddFennoVanInstrument and GetFennoVanInstrument match when
        /// searching below the building root; IsAlignmentInstrumentFennoVan depends on that lookup.
        /// </summary>
        public readonly string BFInstrumentName = "FennoVan Simulator";
        /// <summary>
        /// Name given to the cloud bundle that EmptyScanBuffer adds when the root has no cloud
        /// bundle, and used to find that bundle again right after adding it.
        /// </summary>
        public readonly string BFCloudBundleName = "FennoVan CloudBundle";

        /// <summary>
        /// One map from Inspire serial number to the FennoVan object made for it: a
        /// MetrologyProject for the building root, a MetrologyFeature per construction, a
        /// MetrologyCadPrimitive per CAD toy, or any object passed to InjectFennoVanObject. Readers
        /// cast with as, so a key that holds a different type reads back as null.
        /// </summary>
        private GarsaliaThreadSafeDictionary<Guid, object> InspireToFennoVanMapping = new GarsaliaThreadSafeDictionary<Guid, object>();

        /// <summary>
        /// Serialises UpdateFennoVan so the nominal and actual updates of two constructions never
        /// interleave.
        /// </summary>
        private readonly object _FennoVanUpdateLock = new object();
        /// <summary>
        /// Raises OnFlushScanBufferTimer. EnsureValidScanBuffer sets it up and starts it. CleanUp
        /// stops it, and so does the idle check after ten minutes without data.
        /// </summary>
        private System.Timers.Timer _scanBufferFlushTimer = new System.Timers.Timer();
        /// <summary>
        /// Flush period in milliseconds, applied to the timer's Interval when the buffer is first
        /// created.
        /// </summary>
        private readonly double SCANBUFFER_FLUSH_TIMER_INTERVAL_MS = 1000;

        /// <summary>
        /// Time of the last tick that found data. It is null until the first such tick and is reset
        /// to null when the timer stops for idleness. OnFlushScanBufferTimer only stops the timer
        /// while this holds a value.
        /// </summary>
        private DateTime? lastIncomingDataReceived;

        /// <summary>
        /// Resolved from the container on every access rather than cached, so it follows whichever
        /// facade is current at the moment of the call. Methods that need one facade across several
        /// steps copy it into a local.
        /// </summary>
        public IFacade ActiveFacade
        {
            get
            {
                return IoC.Current.Container.GetInstance<IFacade>();
            }
        }

        public InspireFennoVanIntegrator()
        {
        }

        /// <summary>
        /// Clears every mapping and stops flushing. IncomingScanBuffer and its Elapsed subscription
        /// are kept, so a later EnsureValidScanBuffer only re-enables the timer without creating a
        /// buffer or adding a second handler.
        /// </summary>
        public void CleanUp()
        {
            InspireToFennoVanMapping.Clear();
            _scanBufferFlushTimer.Enabled = false;
        }

        /// <summary>
        /// Registers an object created elsewhere under an Inspire id. Returns false and leaves the
        /// existing entry in place when the id is already mapped, so it never replaces a mapping.
        /// </summary>
        public bool InjectFennoVanObject(Guid guid, object fennoVanObj)
        {
            bool bSuc = false;
            if (!InspireToFennoVanMapping.ContainsKey(guid))
            {
                InspireToFennoVanMapping.Add(guid, fennoVanObj);
                bSuc = true;
            }

            return bSuc;
        }

        /// <summary>
        /// Keys the project on the building root's serial number, so one building maps to one
        /// project. projectName is used only on creation, and an existing project keeps its name.
        /// If the key holds something other than a MetrologyProject, the result is null and
        /// bNewProject stays false.
        /// </summary>
        public MetrologyProject AddOrGetFennoVanProject(IFacade facade, string projectName, out bool bNewProject)
        {
            MetrologyProject bfProj = null;
            bNewProject = false;

            Guid guid = facade.Building.Root.SerialNumber;
            if (InspireToFennoVanMapping.ContainsKey(guid))
            {
                logger.Info("AddOrGetFennoVanProject found previously created BF Project for " + guid.ToString());
                bfProj = InspireToFennoVanMapping[guid] as MetrologyProject;
            }
            else
            {
                logger.Info("AddOrGetFennoVanProject creating BF Project for " + guid.ToString());
                MetrologyProject newProj = new MetrologyProject(guid);
                newProj.Name = projectName;
                bfProj = newProj;
                InspireToFennoVanMapping.Add(guid, bfProj);
                bNewProject = true;
            }

            return bfProj;
        }

        /// <summary>
        /// Returns null only when the construction's computation is not valid; otherwise it returns
        /// true unless an active criterion evaluates outside tolerance. Inactive criteria, criteria
        /// without a ToleranceResult, and a toy that is never wrapped (null list) all leave the
        /// answer true. Example: A active and within tolerance, B inactive and out of tolerance, C
        /// active and out of tolerance gives false at C. Without C it gives true.
        /// </summary>
        public async Task<bool?> IsConstructionInTolerance(GeometryConstruction construction)
        {
            bool? inTolerance = null;
            // Evaluate the Tolerances
            if (construction.ComputationValid)
            {
                inTolerance = true;
                // The wait happens against the facade that is current at this moment.
                var criteriaDetails = await GetWrappedCriteriaDetails(ActiveFacade, construction);
                if(criteriaDetails != null)
                {
                    foreach (var criterion in criteriaDetails)
                    {
                        if (criterion.Active)
                        {
                            // EvaluateTolerance runs before ToleranceResult is read, so the check
                            // reflects current values. The loop stops at the first failure, and
                            // later criteria are left unevaluated.
                            criterion.Criteria.EvaluateTolerance();
                            if (criterion.Criteria.ToleranceResult != null && criterion.Criteria.ToleranceResult.Result != GARSALIA.Core.ToleranceDouble.TolResult.WithinTol)
                            {
                                inTolerance = false;
                                break;
                            }
                        }
                    }
                }
            }

            return inTolerance;
        }

        /// <summary>
        /// Waits for queued building changes and view refreshes first, so the criteria list matches
        /// the latest building state. Returns null if the toy is never wrapped, and throws when a
        /// view model exists but is not ICriteria.
        /// </summary>
        public static async Task<IList<ICriteriaDetail>> GetWrappedCriteriaDetails(IFacade facade, Toy toyWithCriteria)
        {
            await facade.WaitForBuildingChangeQueueToCatchUp();
            await facade.WaitForRefreshesToComplete();

            if (facade.WaitForToyToBeWrapped(toyWithCriteria) == null)
            {
                return null;
            }

            var criteria = toyWithCriteria.GetViewModel() as ICriteria;
            if (criteria == null)
            {
                throw new InvalidOperationException("We expect viewModel for the toy to be of type ICriteria");
            }

            return criteria.Criteria.CriteriaItems;
        }


        /// <summary>
        /// The nominal is written before the actual, both under _FennoVanUpdateLock, so a second
        /// caller waits until this feature is fully updated.
        /// </summary>
        private void UpdateFennoVan(GeometryConstruction geom, MetrologyFeature fennoVanFeature)
        {
            // Only one construction can be updated at a time
            lock (_FennoVanUpdateLock)
            {
                UpdateFennoVanPrimative(geom, fennoVanFeature, true);
                UpdateFennoVanPrimative(geom, fennoVanFeature, false);
            }
        }

        /// <summary>
        /// Builds a fresh FennoVan primitive from the construction's nominal or actual toy and
        /// attaches it to the feature on that side. It removes that side when the toy is missing or
        /// invalid. Circle, plane, cylinder, cone, sphere, slot and line behaviours are handled.
        /// Any other behaviour leaves the primitive null, which removes the side just as an invalid
        /// toy does.
        /// </summary>
        private void UpdateFennoVanPrimative(GeometryConstruction geom, MetrologyFeature fennoVanFeature, bool bNominalUpdate)
        {
            // Get Nominal vs Actual
            PhysicalToy tPhys = ((bNominalUpdate) ? geom.GetNominal() : geom.GetActual()) as PhysicalToy;

            MetrologyPrimitive fennoVanFeatureGeometry = null;
            // A null or invalid toy skips conversion. The else branch keeps the primitive null, so
            // the nominal or actual is removed below.
            if ((tPhys != null) && tPhys.Valid)
            {
                //**********
                // Create/Update fennovan primative
                UnitsProfile unitsProf = tPhys.GetBuildingUnits();  // Building Units of the Inspire toy

                // Lengths are converted from the toy's own building units to FennoVanUnits.
                // fennoVanFeatureGeometry is still null at each ternary below, so every branch
                // creates a new primitive keyed by the toy's serial number, and its name is
                // refreshed from the toy on each update.
                if (geom.Behavior is CircleBehavior)
                {
                    MetrologyCircle fennoVanCircle = (fennoVanFeatureGeometry == null) ? new MetrologyCircle(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologyCircle;

                    // Nominal and Geometry have different names
                    fennoVanCircle.Name = tPhys.Name;

                    // Model Data
                    CircleToy circleToy = tPhys as CircleToy;

                    // Only the radius is set here; position and orientation come from the
                    // transform applied after the branches.
                    fennoVanCircle.Radius = circleToy.Radius.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanCircle.Color = InspireColorToFennoVan(circleToy);

                    fennoVanFeatureGeometry = fennoVanCircle;
                }
                else if (geom.Behavior is PlaneBehavior)
                {
                    // Create/Update
                    MetrologyPlane fennoVanPlane = (fennoVanFeatureGeometry == null) ? new MetrologyPlane(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologyPlane;

                    // Nominal and Geometry have different names
                    fennoVanPlane.Name = tPhys.Name;

                    PlaneToy planeToy = tPhys as PlaneToy;
                    // Boundary points are taken in the plane frame from a copy of the bounded
                    // plane and converted one coordinate at a time. The list is cleared first so
                    // only the current boundary is sent.
                    BoundedPlane bndPlane = planeToy.BoundedPlaneGeom.MakeCopy();
                    fennoVanPlane.Points.Clear();   // May be fennovan primative we are updating or brand new
                    foreach (NVector vec in bndPlane.BoundingXYPointsInPlaneFrame)
                    {
                        // Convert each point
                        double x = vec.x.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                        double y = vec.y.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                        double z = vec.z.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);

                        LanreFen.FennoVan.Core.Math.Point p = new LanreFen.FennoVan.Core.Math.Point(x, y, z);
                        fennoVanPlane.Points.Add(p);
                    }

                    fennoVanPlane.Color = InspireColorToFennoVan(planeToy);
                    fennoVanFeatureGeometry = fennoVanPlane;
                }
                else if (geom.Behavior is CylinderBehavior)
                {
                    // Create/Update
                    MetrologyCylinder fennoVanCylinder = (fennoVanFeatureGeometry == null) ? new MetrologyCylinder(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologyCylinder;

                    // Nominal and Geometry have different names
                    fennoVanCylinder.Name = tPhys.Name;

                    CylinderToy cylToy = tPhys as CylinderToy;
                    fennoVanCylinder.Radius = cylToy.Radius.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanCylinder.Length = cylToy.Length.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanCylinder.Color = InspireColorToFennoVan(cylToy);

                    fennoVanFeatureGeometry = fennoVanCylinder;
                }
                else if (geom.Behavior is ConeBehavior)
                {
                    // Create/Update
                    MetrologyCone fennoVanCone = (fennoVanFeatureGeometry == null) ? new MetrologyCone(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologyCone;

                    // Nominal and Geometry have different names
                    fennoVanCone.Name = tPhys.Name;

                    ConeToy coneToy = tPhys as ConeToy;
                    // The included angle uses AngleUnits, while the radii and length use
                    // LengthUnits. The top radius is fixed at 0, and the bottom radius is taken at
                    // the cone's full Length from the vertex.
                    fennoVanCone.AngleInside = coneToy.ConeGeom.IncludedAngle.Convert(unitsProf.AngleUnits, FennoVanUnits.AngleUnits);
                    fennoVanCone.TopRadius = 0;
                    double bottomRadius = coneToy.ConeGeom.GetRadiusAtDistanceFromVertex(coneToy.ConeGeom.Length);
                    fennoVanCone.BottomRadius = bottomRadius.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanCone.Length = (coneToy.Length).Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanCone.Color = InspireColorToFennoVan(coneToy);

                    fennoVanFeatureGeometry = fennoVanCone;
                }
                else if (geom.Behavior is SphereBehavior)
                {
                    // Create/Update
                    MetrologySphere fennoVanSphere = (fennoVanFeatureGeometry == null) ? new MetrologySphere(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologySphere;

                    // Nominal and Geometry have different names
                    fennoVanSphere.Name = tPhys.Name;

                    SphereToy sphereToy = tPhys as SphereToy;
                    fennoVanSphere.Radius = sphereToy.Radius.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanSphere.Color = InspireColorToFennoVan(sphereToy);

                    fennoVanFeatureGeometry = fennoVanSphere;
                }
                else if (geom.Behavior is SlotBehavior)
                {
                    // Create/Update
                    MetrologySlot fennoVanSlot = (fennoVanFeatureGeometry == null) ? new MetrologySlot(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologySlot;

                    // Nominal and Geometry have different names
                    fennoVanSlot.Name = tPhys.Name;

                    SlotToy slotToy = tPhys as SlotToy;
                    fennoVanSlot.Length = slotToy.Length.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanSlot.Width = slotToy.SlotGeom.Width.Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    // Slot type defaults to Arc and changes to Linear only for a linear Inspire
                    // slot, so any other Inspire slot type is sent as Arc.
                    fennoVanSlot.Type = global::FennoVan.Core.Data.Primitives.SlotType.Arc;
                    if (slotToy.SlotGeom.SlotType == Slot.TypeOfSlot.Linear)
                    {
                        fennoVanSlot.Type = global::FennoVan.Core.Data.Primitives.SlotType.Linear;
                    }

                    fennoVanSlot.Color = InspireColorToFennoVan(slotToy);

                    fennoVanFeatureGeometry = fennoVanSlot;
                }
                else if (geom.Behavior is LineBehavior)
                {
                    // Create/Update
                    MetrologyLine fennoVanLine = (fennoVanFeatureGeometry == null) ? new MetrologyLine(tPhys.SerialNumber) : fennoVanFeatureGeometry as MetrologyLine;

                    // Nominal and Geometry have different names
                    fennoVanLine.Name = tPhys.Name;

                    LineToy lineToy = tPhys as LineToy;
                    fennoVanLine.Length = (lineToy.Length).Convert(unitsProf.LengthUnits, FennoVanUnits.LengthUnits);
                    fennoVanLine.Color = InspireColorToFennoVan(lineToy);

                    fennoVanFeatureGeometry = fennoVanLine;
                }

                // Convert Transform
                if (fennoVanFeatureGeometry != null)
                {
                    // Set Transform
                    NTransform inspireTransform = tPhys.Transform;
                    // Translation and rotation are converted from building units to the FennoVan
                    // profile of millimetres and radians.
                    fennoVanFeatureGeometry.Transform = InspireToFennoVanTransform(inspireTransform, tPhys.GetBuildingUnits());
                }
            }
            else
            {
                // Clear out what was there
                fennoVanFeatureGeometry = null;
            }

            // On the nominal side, a missing primitive removes the feature's nominal. SetNominal
            // is skipped when the feature already holds this same primitive object, and the log
            // line is written either way.
            if (bNominalUpdate)
            {
                //*****************
                // Check the FennoVan feature
                if (fennoVanFeatureGeometry == null)
                {
                    fennoVanFeature.RemoveNominal();
                    logger.Info($"RemoveNominal for {geom.Name}");
                }
                else
                {
                    // Set Nominal Primitive
                    if (fennoVanFeatureGeometry != fennoVanFeature.Nominal)
                    {
                        fennoVanFeature.SetNominal(fennoVanFeatureGeometry);
                    }
                    logger.Info($"SetNominal for {geom.Name}");
                }
            }
            else
            {
                //*************************
                // Actual - Update fennovan feature

                // Set Actual Primitive - Is the geometry in tolerance
                var taskInTolerance = IsConstructionInTolerance(geom);

                // The tolerance task is started for every actual update, even when no primitive
                // was built. Reading Result blocks this thread, still inside _FennoVanUpdateLock,
                // until the check finishes. A null result, meaning the computation is not valid,
                // removes the actual just as a missing primitive does. An actual is set only when
                // both the toy and the computation are valid.
                if ((fennoVanFeatureGeometry == null) ||
                    (taskInTolerance.Result == null))
                {
                    fennoVanFeature.RemoveActual();
                    logger.Info($"RemoveActual for {geom.Name}");
                }
                else
                {
                    //**********
                    // Create/Update fennovan feature
                    bool bInTolerance = taskInTolerance.Result.Value;

                    // The in-tolerance flag travels with the actual primitive. A construction with
                    // no active failing criterion is sent as in tolerance.
                    fennoVanFeature.SetActual(fennoVanFeatureGeometry, bInTolerance);

                    logger.Info($"SetActual for {geom.Name} {bInTolerance}");
                }
            }
        }

        /// <summary>
        /// Finds or creates the feature for a construction, keyed by its serial number, then
        /// refreshes its nominal and actual through UpdateFennoVan on both paths. The feature's
        /// name is set only on creation, so later name changes reach the primitives but not the
        /// feature.
        /// </summary>
        public MetrologyFeature AddOrUpdateFennoVanGeometryConstruction(GeometryConstruction geom)
        {
            MetrologyFeature fennoVanFeature = null;
            if (InspireToFennoVanMapping.ContainsKey(geom.SerialNumber))
            {
                logger.Info("AddOrUpdateFennoVanGeometryConstruction found previously created BF Object for " + geom.Name);
                fennoVanFeature = InspireToFennoVanMapping[geom.SerialNumber] as MetrologyFeature;
            }
            else
            {
                logger.Info("AddOrUpdateFennoVanGeometryConstruction creating BF Object for " + geom.Name);
                // The feature, the construction and the mapping key share one serial number. The
                // primitives built for it carry the nominal or actual toy's serial number instead.
                MetrologyFeature newBFFeature = new MetrologyFeature(geom.SerialNumber);
                newBFFeature.Name = geom.Name;
                fennoVanFeature = newBFFeature;
                InspireToFennoVanMapping.Add(geom.SerialNumber, fennoVanFeature);
            }

            // Update it
            UpdateFennoVan(geom, fennoVanFeature);

            return fennoVanFeature;
        }

        /// <summary>
        /// Finds or creates the CAD primitive for a CAD toy. For a model file models\bracket.step,
        /// Name becomes bracket and CadId becomes bracket.step. The path is captured by the request
        /// handler, and the bytes are read only when FennoVan raises RequestCadModelFromMetrology.
        /// The file must still exist at that path then, and a read failure surfaces inside that
        /// handler.
        /// </summary>
        public MetrologyCadPrimitive AddOrGetFennoVanCAD(CADToy cadToy)
        {
            MetrologyCadPrimitive fennoVanCad = null;
            if (InspireToFennoVanMapping.ContainsKey(cadToy.SerialNumber))
            {
                logger.Info("AddOrGetFennoVanCAD found previously created BF Object for " + cadToy.Name);
                fennoVanCad = InspireToFennoVanMapping[cadToy.SerialNumber] as MetrologyCadPrimitive;
            }
            else
            {
                logger.Info("AddOrGetFennoVanCAD creating BF Object for " + cadToy.Name);

                // Note: Send the name without extension and the Exact CAD LocalName 
                string cadFullPath = cadToy.Model.FileName;
                string cadNameOnly = Path.GetFileNameWithoutExtension(cadFullPath);
                string cadNameAndExt = Path.GetFileName(cadFullPath);
                MetrologyCadPrimitive newBFCad = new MetrologyCadPrimitive(cadToy.SerialNumber);
                newBFCad.Name = cadNameOnly;
                newBFCad.CadId = cadNameAndExt;
                // FennoVan asks for the model through the CAD primitive; the file is the answer.
                newBFCad.RequestCadModelFromMetrology += (s, e) => newBFCad.SetCadObject(File.ReadAllBytes(cadFullPath));
                fennoVanCad = newBFCad;
                InspireToFennoVanMapping.Add(cadToy.SerialNumber, fennoVanCad);
            }

            return fennoVanCad;
        }

        //*****************
        // Buffered Data Section

        public bool CheckOrAddFennoVanInstrument()
        {
            // Returns true when the simulator instrument already exists or was just added under
            // the active building, and false only when there is no active facade.
            bool bConnectSuccess = false;

            IFacade theFacade = ActiveFacade;
            if (theFacade != null)
            {
                MetrologyBuilding bld = theFacade.Building;

                // Create/get Instrument using the demo one at Building Root
                Instrument bfInst = CheckOrAddFennoVanInstrument(theFacade.Building);

                bConnectSuccess = (bfInst != null);
            }

            return bConnectSuccess;
        }

        /// <summary>
        /// Searches the root's descendant instruments for BFInstrumentName and adds one under the
        /// root if none matches. A newly added instrument gets an identity InstTrans, so it has no
        /// offset or rotation; an existing one keeps its transform. AddLines and
        /// UpdateScanBufferGraphics call this on every packet.
        /// </summary>
        public GARSALIA.Data.Metrology.Instrument CheckOrAddFennoVanInstrument(MetrologyBuilding bld)
        {
            //***************
            // Add Projector Mode Instrument
            Instrument bfInst = bld.Root.GetSpecificDescendentToys<Instrument>().
                                        FirstOrDefault(b => b.Name == BFInstrumentName);

            if (bfInst == null)
            {
                Instrument realInst = new Instrument()
                {
                    Name = "FennoVan Test Instrument",
                    InterfacePlugInID = "Fake_Tracker",
                };

                // Insert in Building
                bfInst = bld.AddInstrument(bld.Root, BFInstrumentName, realInst).GetToy() as Instrument;
                bfInst.InstTrans.SetIdentity();
            }

            return bfInst;
        }

        /// <summary>
        /// True only for an active alignment whose instrument is the same object as the FennoVan
        /// instrument. If either lookup returns null, two nulls compare equal.
        /// </summary>
        public bool IsAlignmentInstrumentFennoVan(Alignment alignment)
        {
            bool bBF = false;

            // For an inactive alignment, neither instrument is looked up and the result stays
            // false.
            if (alignment.Active)
            {
                Instrument bfInstrument = GetFennoVanInstrument();

                // Alignment may not be up to date (dirty)
                Instrument alignInstrument = alignment.GetInstrument();
                if (alignInstrument == bfInstrument)
                {
                    bBF = true;
                }
            }

            return bBF;
        }

        /// <summary>
        /// Lookup only. Unlike CheckOrAddFennoVanInstrument, it never creates the instrument, and
        /// it returns null when there is no facade or no instrument named BFInstrumentName.
        /// </summary>
        public Instrument GetFennoVanInstrument()
        {
            Instrument bf = null;
            IFacade facade = ActiveFacade;
            if (facade != null)
            {
                bf = facade.Building.Root.GetSpecificDescendentToys<Instrument>()
                                  .FirstOrDefault(b => b.Name == BFInstrumentName);
            }

            return bf;
        }

        /// <summary>
        /// Created once by EnsureValidScanBuffer for the first instrument passed in, and kept
        /// afterwards, including across CleanUp.
        /// </summary>
        public ScanBuffer IncomingScanBuffer { get; private set; }

        /// <summary>
        /// Zero while no buffer has been created.
        /// </summary>
        public ulong ScanBufferPointCount
        {
            get { return IncomingScanBuffer?.ComputeTotalPointCount() ?? 0; }
        }

        /// <summary>
        /// The first call subscribes the flush handler, sets the one-second interval, creates the
        /// buffer and starts the timer. Later calls only restart a stopped timer, and they ignore
        /// the instrument argument, so the buffer stays built from the first instrument.
        /// </summary>
        internal void EnsureValidScanBuffer(Instrument inst)
        {
            // Initialize temporary cloud bundle to hold trace data
            if (IncomingScanBuffer == null)
            {
                _scanBufferFlushTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnFlushScanBufferTimer);
                _scanBufferFlushTimer.Interval = SCANBUFFER_FLUSH_TIMER_INTERVAL_MS;
                IncomingScanBuffer = new ScanBuffer(inst);
                _scanBufferFlushTimer.Enabled = true;
            }
            else
            {
                if (!_scanBufferFlushTimer.Enabled)
                    _scanBufferFlushTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread each second. A tick that finds data records the time and
        /// flushes. An empty tick stops the timer once ten minutes have passed since the last tick
        /// with data. Example: data flushed at 12:00:00 and nothing after means the first empty
        /// tick at or after 12:10:00 disables the timer and clears the timestamp. If no tick has
        /// ever found data, the timestamp stays null and the timer keeps running.
        /// </summary>
        private void OnFlushScanBufferTimer(object sender, EventArgs e)
        {
            if (IncomingScanBuffer?.HasData() ?? false)
            {
                lastIncomingDataReceived = DateTime.Now;
                EmptyScanBuffer();
            }
            else
            {
                if (lastIncomingDataReceived.HasValue && (DateTime.Now - lastIncomingDataReceived)?.TotalMinutes >= 10)
                {
                    _scanBufferFlushTimer.Enabled = false;
                    lastIncomingDataReceived = null;
                }
            }
        }

        /// <summary>
        /// Moves buffered points into a new measured cloud named Pass1 in the bundle's scan bucket,
        /// so every call that finds data adds another cloud. Returns true only when the cloud was
        /// created and the transfer made. It returns false when the buffer is empty, there is no
        /// facade, or no cloud toy comes back. The buffer is read without a null check, so
        /// EnsureValidScanBuffer must have run first.
        /// </summary>
        internal bool EmptyScanBuffer()
        {
            bool transferSuccess = false;

            if (IncomingScanBuffer.HasData())
            {
                IFacade facade = ActiveFacade;
                if (facade != null)
                {
                    MetrologyBuilding bld = facade.Building;
                    // Uses the first cloud bundle under the root whatever its name. The
                    // FennoVan-named bundle is only created when no bundle exists at all.
                    CloudBundle cloudBundle = facade.Building.Root.GetSpecificDescendentToys<CloudBundle>()
                                                     .FirstOrDefault();
                    // The voxelize choice is read from the application settings when the bundle is
                    // added. The bundle is then found again by BFCloudBundleName, since the value
                    // returned by AddCloudBundle is not used.
                    if (cloudBundle == null)
                    {
                        // Add CloudBundle and Trace
                        facade.Building.AddCloudBundle(facade.Building.Root, BFCloudBundleName, OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelizeNewClouds, false);
                        cloudBundle = facade.Building.Root.GetSpecificDescendentToys<CloudBundle>()
                                                  .FirstOrDefault(b => b.Name == BFCloudBundleName);
                    }

                    var cloudToy = facade.Building.AddMeasuredPointCloud(cloudBundle.GetScanBucket(), "Pass1").GetToy() as MeasuredCloudToy;
                    if (cloudToy != null)
                    {
                        // Transfer Buffered Data
                        bld.TransferMeasuredCloudData(cloudToy, IncomingScanBuffer);

                        logger.Debug($"Points added to cloud {cloudToy.Name}, {cloudToy.ComputePointCount()}");

                        // Request Dirty Sweep
                        facade.RequestDirtSweep();

                        // Enqueue the Graphics Update
                        UpdateScanBufferGraphics();
                        transferSuccess = true;
                    }
                }
            }

            return transferSuccess;
        }

        /// <summary>
        /// Converts one packet of FennoVan scan lines into building-unit points and adds them to
        /// the scan buffer as one cloud stamped with the current time; the timer flushes it later.
        /// Returns the number of points added, or 0 with no facade or when every line is empty.
        /// Example: lines [p1,p2], [] and [p3] pass the packet check, the empty line is skipped,
        /// the cloud gets two scan lines, and 3 is returned.
        /// </summary>
        public int AddLines(MeasurementLinesEventArgs e)
        {
            int pntsAdded = 0;
            IFacade facade = ActiveFacade;
            if (facade != null)
            {
                // Skip packets that only have empty lines
                if (!e.Lines.Any(l => l.Any()))
                {
                    logger.Warn("Skipped Empty Scan Packet!");
                    return 0;
                }

                // Use new method that buffers instead
                MetrologyBuilding bld = facade.Building;

                // Create/get Instrument using the demo one at Building Root
                Instrument bfInst = CheckOrAddFennoVanInstrument(facade.Building);

                // ***********************************
                // *******                     *******
                // *******    MEASUREMENT      *******
                // *******                     *******
                // ***********************************
                // Update the Details in the Building
                UnitsProfile bldUnitsProfile = bld.Converter.BuildingUnits;

                // Make sure the incoming scan buffer valid
                EnsureValidScanBuffer(bfInst);

                // ************************
                // Acquire/Create Cloud Bundle and add cloud **Replacing with dissociated clouds**
                NScannedPointCloud cloud = new NScannedPointCloud();
                // Each line is enumerated several times (Any, Count and foreach), so e.Lines must
                // yield sequences that can be enumerated again.
                foreach (IEnumerable<LanreFen.FennoVan.Core.Math.Point> line in e.Lines)
                {
                    // Skip Empty Lines
                    if (!line.Any())
                    {
                        continue;
                    }

                    // Counts incoming points before unit conversion. Every point of a non-empty
                    // line is added, so the count matches what is buffered.
                    pntsAdded += line.Count();
                    NScanLine scanLine = new NScanLine();
                    foreach (LanreFen.FennoVan.Core.Math.Point tP in line)
                    {
                        NPoint point = new NPoint(tP.X, tP.Y, tP.Z);
                        // Incoming points are in FennoVan millimetres and are converted to the
                        // building's length units before buffering.
                        point = point.Convert(FennoVanUnits, bldUnitsProfile);
                        scanLine.points.Add(point);
                    }
                    cloud.AddScanLine(scanLine);
                }

                // Add data to buffer
                IncomingScanBuffer.AddMeasuredCloudData(bfInst, cloud, DateTime.Now);
                // A scan-buffer graphics update is queued for every packet as well as after each
                // successful flush.
                UpdateScanBufferGraphics();
            }

            return pntsAdded;
        }

        /// <summary>
        /// Creates the FennoVan instrument if it is missing. Does nothing when the instrument has
        /// no IInstrumentToyViewModel.
        /// </summary>
        private void UpdateScanBufferGraphics()
        {
            // Uses the facade without a null check, so an active facade is expected here.
            // ActiveFacade is resolved again for the view model lookup, and the packet is enqueued
            // as constructed.
            IFacade facade = ActiveFacade;
            Instrument bfInst = CheckOrAddFennoVanInstrument(facade.Building);

            InstPakScanBufferUpdate pak = new InstPakScanBufferUpdate();
            IInstrumentToyViewModel vm = ActiveFacade.ViewModelForToy(bfInst) as IInstrumentToyViewModel;
            if (vm == null)
                return;

            vm.Graphics.GraphicQueue.Enqueue(pak);
        }

        /// <summary>
        /// Creates a nominal-only feature for circle, plane, cylinder, cone or sphere
        /// constructions. It returns null for any other behaviour, including slots and lines, which
        /// only AddOrUpdateFennoVanGeometryConstruction handles.
        /// </summary>
        public MetrologyFeature AddNewFeature(GeometryConstruction geom)
        {
            MetrologyFeature bfFeature = null;
            if (geom.Behavior is CircleBehavior)
            {
                bfFeature = AddCircle(geom);
            }
            else if (geom.Behavior is PlaneBehavior)
            {
                bfFeature = AddPlane(geom);
            }
            else if (geom.Behavior is CylinderBehavior)
            {
                bfFeature = AddCylinder(geom);
            }
            else if (geom.Behavior is ConeBehavior)
            {
                bfFeature = AddCone(geom);
            }
            else if (geom.Behavior is SphereBehavior)
            {
                bfFeature = AddSphere(geom);
            }

            return bfFeature;
        }

        /// <summary>
        /// Unlike AddOrUpdateFennoVanGeometryConstruction, the Add methods do not check for an
        /// existing mapping before adding. Only the nominal is set.
        /// </summary>
        public MetrologyFeature AddPlane(GeometryConstruction plane)
        {
            // Get Building Units
            UnitsProfile bldUnits = plane.GetMetrologyBuilding().Converter.BuildingUnits;

            // Create the MetrologyFeature
            MetrologyFeature bfFeature = new MetrologyFeature(plane.SerialNumber);
            bfFeature.Name = plane.Name;

            // Get Geometry
            PlaneToy toy = (plane.GetNominal() as PlaneToy);
            // Unlike the update path, units come from the construction's metrology building
            // converter. The primitive's transform is the bounded plane's own transform rather
            // than the toy's, and the primitive is named after the construction, not the toy.
            BoundedPlane bndPlane = toy.BoundedPlaneGeom.MakeCopy();

            // Create the Primitive
            MetrologyPlane bfPlane = new MetrologyPlane(toy.SerialNumber);
            bfPlane.Name = plane.Name;

            foreach (NVector vec in bndPlane.BoundingXYPointsInPlaneFrame)
            {
                // Convert each point
                double x = vec.x.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);
                double y = vec.y.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);
                double z = vec.z.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);

                LanreFen.FennoVan.Core.Math.Point p = new LanreFen.FennoVan.Core.Math.Point(x, y, z);
                bfPlane.Points.Add(p);
            }

            NTransform bndPlaneTransform = bndPlane.Transform;
            bfPlane.Transform = InspireToFennoVanTransform(bndPlaneTransform, bldUnits);

            // Assign Primitive to feature
            bfFeature.SetNominal(bfPlane);

            // Add to Mappings
            InspireToFennoVanMapping.Add(plane.SerialNumber, bfFeature);

            return bfFeature;
        }

        /// <summary>
        /// Nominal-only circle: the radius is converted to FennoVan length units and the toy's
        /// transform is converted. The feature is mapped under the construction's serial number,
        /// while the primitive uses the nominal toy's serial number and the construction's name.
        /// </summary>
        public MetrologyFeature AddCircle(GeometryConstruction circle)
        {
            // Get Building Units
            UnitsProfile bldUnits = circle.GetMetrologyBuilding().Converter.BuildingUnits;

            // Create the MetrologyFeature
            MetrologyFeature bfFeature = new MetrologyFeature(circle.SerialNumber);
            bfFeature.Name = circle.Name;

            // Get Geometry
            CircleToy toy = (circle.GetNominal() as CircleToy);

            // Create the Primitive
            MetrologyCircle bfCircle = new MetrologyCircle(toy.SerialNumber);
            bfCircle.Name = circle.Name;

            // Get Radius
            bfCircle.Radius = toy.Radius.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);

            // Convert Transform
            NTransform toyTransform = toy.Transform;
            bfCircle.Transform = InspireToFennoVanTransform(toyTransform, bldUnits);

            // Assign Primitive to feature
            bfFeature.SetNominal(bfCircle);

            // Add to Mappings
            InspireToFennoVanMapping.Add(circle.SerialNumber, bfFeature);

            return bfFeature;
        }

        /// <summary>
        /// Same pattern as AddCircle: a sphere needs only a radius and a transform.
        /// </summary>
        public MetrologyFeature AddSphere(GeometryConstruction sphere)
        {
            // Get Building Units
            UnitsProfile bldUnits = sphere.GetMetrologyBuilding().Converter.BuildingUnits;

            // Create the MetrologyFeature
            MetrologyFeature bfFeature = new MetrologyFeature(sphere.SerialNumber);
            bfFeature.Name = sphere.Name;

            // Get Geometry
            SphereToy toy = (sphere.GetNominal() as SphereToy);

            // Create the Primitive
            MetrologySphere bfSphere = new MetrologySphere(toy.SerialNumber);
            bfSphere.Name = sphere.Name;

            // Get Radius
            bfSphere.Radius = toy.Radius.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);

            // Convert Transform
            NTransform toyTransform = toy.Transform;
            bfSphere.Transform = InspireToFennoVanTransform(toyTransform, bldUnits);

            // Assign Primitive to feature
            bfFeature.SetNominal(bfSphere);

            // Add to Mappings
            InspireToFennoVanMapping.Add(sphere.SerialNumber, bfFeature);

            return bfFeature;
        }

        /// <summary>
        /// Radius and length both go through LengthUnits; the nominal toy's transform is converted
        /// as in the other Add methods.
        /// </summary>
        public MetrologyFeature AddCylinder(GeometryConstruction cylinder)
        {
            // Get Building Units
            UnitsProfile bldUnits = cylinder.GetMetrologyBuilding().Converter.BuildingUnits;

            // Create the MetrologyFeature
            MetrologyFeature bfFeature = new MetrologyFeature(cylinder.SerialNumber);
            bfFeature.Name = cylinder.Name;

            // Get Geometry
            CylinderToy toy = (cylinder.GetNominal() as CylinderToy);

            // Create the Primitive
            MetrologyCylinder bfCylinder = new MetrologyCylinder(toy.SerialNumber);
            bfCylinder.Name = cylinder.Name;

            // Get Radius
            bfCylinder.Radius = toy.Radius.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);
            bfCylinder.Length = (toy.Length).Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);

            // Convert Transform
            NTransform toyTransform = toy.Transform;
            bfCylinder.Transform = InspireToFennoVanTransform(toyTransform, bldUnits);

            // Assign Primitive to feature
            bfFeature.SetNominal(bfCylinder);

            // Add to Mappings
            InspireToFennoVanMapping.Add(cylinder.SerialNumber, bfFeature);

            return bfFeature;
        }

        public MetrologyFeature AddCone(GeometryConstruction cone)
        {
            // Get Building Units
            UnitsProfile bldUnits = cone.GetMetrologyBuilding().Converter.BuildingUnits;

            // Create the MetrologyFeature
            MetrologyFeature bfFeature = new MetrologyFeature(cone.SerialNumber);
            bfFeature.Name = cone.Name;

            // Get Geometry
            ConeToy toy = (cone.GetNominal() as ConeToy);

            // Create the Primitive
            MetrologyCone bfCone = new MetrologyCone(toy.SerialNumber);
            bfCone.Name = cone.Name;

            // Get Cone heights
            bfCone.AngleInside = (toy.ConeGeom.IncludedAngle).Convert(bldUnits.AngleUnits, FennoVanUnits.AngleUnits);
            // Top radius 0 and a bottom radius at the cone's full length from the vertex, matching
            // the cone branch in UpdateFennoVanPrimative.
            bfCone.TopRadius = 0.0;
            double bottomRadius = toy.ConeGeom.GetRadiusAtDistanceFromVertex(toy.ConeGeom.Length);
            bfCone.BottomRadius = bottomRadius.Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);
            bfCone.Length = (toy.Length).Convert(bldUnits.LengthUnits, FennoVanUnits.LengthUnits);

            // Convert Transform
            NTransform toyTransform = toy.Transform;
            bfCone.Transform = InspireToFennoVanTransform(toyTransform, bldUnits);

            // Assign Primitive to feature
            bfFeature.SetNominal(bfCone);

            // Add to Mappings
            InspireToFennoVanMapping.Add(cone.SerialNumber, bfFeature);

            return bfFeature;
        }

        /// <summary>
        /// Splits the transform into translation and rotation. The translation is converted from
        /// building units to FennoVanUnits, then Set receives x, y and z followed by rX, rY and rZ.
        /// Example: a translation of (1, 0, 0) in a metre building becomes (1000, 0, 0)
        /// millimetres.
        /// </summary>
        public Transform InspireToFennoVanTransform(NTransform t, UnitsProfile bldUnitsProfile)
        {
            NVector trans = t.GetTranslation();
            trans = trans.Convert(bldUnitsProfile, FennoVanUnits);

            NAngleVector rot = t.GetRotation();
            rot.Convert(bldUnitsProfile, FennoVanUnits);

            Transform newT = new Transform();
            newT.Set(trans.x, trans.y, trans.z, rot.rX, rot.rY, rot.rZ);

            return newT;
        }

        /// <summary>
        /// The conversion runs from FennoVan units into the active building's units, ignoring the
        /// bldUnitsProfile argument.
        /// </summary>
        public NTransform FennoVanToInspireTransform(Transform t, UnitsProfile bldUnitsProfile)
        {
            NTransform newT = new NTransform();
            // The FennoVan transform is copied element by element through a column-major array of
            // doubles, so both types must read that array in the same column-major order.
            double[] tCol = t.ColMajorArrayDoublePrecision();
            newT.SetFromColMajorArray(tCol);

            return newT.Convert(FennoVanUnits, ActiveFacade.Building.Converter.BuildingUnits);
        }

        public FennoVanColor InspireColorToFennoVan(PhysicalToy toy)
        {
            // Inspire colors start with Alpha as the highest byte, not blue
            uint colArgb = (uint)toy.ObjectColor.ToArgb();
            // The int is cast to uint so the alpha byte in the top bits survives as an unsigned
            // value. An opaque colour, whose alpha of 0xFF sets the sign bit, would otherwise be
            // negative.
            return FennoVanColor.FromInt(colArgb);
        }

        /// <summary>
        /// RemoveFennoVanObject removes the object from this class mappings and returns the fennovan object if found
        /// </summary>
        /// <param name="guid">The id of the mapped object</param>
        /// <param name="bfItem">The removed fennovan object, if any</param>
        /// <returns></returns>
        public bool RemoveFennoVanObject(Guid guid, out MetrologyItem bfItem)
        {
            bool bSucc = false;
            bfItem = null;

            if (InspireToFennoVanMapping.ContainsKey(guid))
            {
                // bfItem is null when the mapped object is not a MetrologyItem, yet the entry is
                // still removed and true can be returned.
                bfItem = InspireToFennoVanMapping[guid] as MetrologyItem;

                // Remove from list
                bSucc = InspireToFennoVanMapping.Remove(guid);
                logger.Info($"RemoveFennoVanObject Removing {bfItem?.Name}: {bSucc}");
            }

            return bSucc;
        }

    }
}
