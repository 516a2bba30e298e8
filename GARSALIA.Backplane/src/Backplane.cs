/*
 * Routes packets from instrument connectors into a metrology building and sends replies back out.
 * OnInstrumentPacketsReceived first merges the batch's probe-measurement packets and then
 * dispatches each packet by type. Many packets are only echoed to the sending connector's outgoing
 * queue. Measurement, scan, mesh and level packets add items to the building and post notices on
 * BuildingChangeQueueOut. Handlers that change the building set a flag, and
 * OnInstrumentPacketBatchFinished turns that flag into a single request on the sweep queue.
 * BuildingSweeper drains that queue on its own processor and calls back into SweepDirtInBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Logging;

namespace GARSALIA.Backplane
{
    public class Backplane
    {
        /// <summary>
        /// Assigned in SetBuilding and set to null by ShutDown; RequestDirtSweep uses a
        /// null-conditional, but the other members dereference it directly.
        /// </summary>
        internal MetrologyBuilding bld;
        /// <summary>
        /// Holds BuildingSweepRequest objects and queue markers; it is consumed only by
        /// sweepQueueProcessor.
        /// </summary>
        private GarsaliaQueue sweepQueue;
        private BuildingSweeper sweepQueueProcessor;
        /// <summary>
        /// Receives change notices from this class and, through SetChangedThingQueueDestination,
        /// from the building itself.
        /// </summary>
        public GarsaliaQueueEx BuildingChangeQueueOut { get; } = new GarsaliaQueueEx("Bld Change OUT");
        public GarsaliaQueueEx BuildingNotificationQueueOut { get; } = new GarsaliaQueueEx("Bld Notification OUT");
        /// <summary>
        /// In the shown code the list is read only by ShutDown, which shuts each connector down.
        /// </summary>
        private List<InstrumentConnector> Connectors { get; } = new List<InstrumentConnector>();

        /* ======================================================================*/
        public Backplane(MetrologyBuilding theBuilding)
        {
            SetBuilding(theBuilding);
        }

        /* ======================================================================*/
        public void ShutDown()
        {
            // The sweeper is disposed first, then both outgoing queues are shielded, then every
            // registered connector is shut down, and last the building reference is dropped.
            sweepQueueProcessor.Dispose();
            BuildingChangeQueueOut.ActivateShield();
            BuildingNotificationQueueOut.ActivateShield();
            foreach (InstrumentConnector connector in Connectors)
            {
                connector.ShutDown();
            }
            bld = null;
        }

        private void SetBuilding(MetrologyBuilding building)
        {
            // The sweeper is created before bld is assigned, but it only calls back after a
            // request is queued, and RequestDirtSweep queues requests only when bld is set.
            sweepQueue = new GarsaliaQueue("Sweep Q");
            sweepQueueProcessor = new BuildingSweeper(sweepQueue, this);

            bld = building;
            // From here on, the building posts its own changes and notifications into the two
            // public outgoing queues.
            bld.SetChangedThingQueueDestination(BuildingChangeQueueOut);
            bld.SetNotificationQueueDestination(BuildingNotificationQueueOut);
        }

        public void AddInstrumentConnection(InstrumentConnector connector)
        {
            Connectors.Add(connector);
        }

        /* ======================================================================*/
        public void RequestDirtSweep()
        {
            // this is used when we need the dirt to be swept up AFTER the stuff on the queue is processed.
            // which may involve computations that create new dirt.
            if (bld?.AreThereAffectedThings() == true)
            {
                // Nothing is queued when the building reports no affected things, so calling this
                // repeatedly on a clean building costs no sweep.
                sweepQueue.Enqueue(new BuildingSweepRequest());
            }
        }

        public void CancelDirtSweep()
        {
            logger.Info("cancelling dirt sweep");
            // After the building's sweep is cancelled, DequeueAll discards every pending request
            // still on the sweep queue.
            bld.CancelSweep(false);

            sweepQueue.DequeueAll();
        }

        public async Task DemandDirtSweepNow()
        {
            // Resumes the processor before queuing, so the request and the marker queued after it
            // can be processed.
            ResumeSweepProcessor();
            RequestDirtSweep();

            // wait for the queue to be processed
            sweepQueue.MarkQueueAndWaitForMarkerToBeProcessed();
        }

        public bool IsDirtSweepPending()
        {
            // Reads a copy of the queue, so the result is a snapshot: true while at least one
            // request has not yet been taken for processing.
            return sweepQueue.GetCopyOfQueueData().OfType<BuildingSweepRequest>().Any();
        }

        public void PauseSweepProcessor()
        {
            sweepQueueProcessor?.PauseThread(true);
        }

        public void ResumeSweepProcessor()
        {
            sweepQueueProcessor?.ResumeThread(false);
        }

        /// <summary>
        /// Invoked from BuildingSweeper.OnProcessData on the sweeper's processor. The method has no
        /// await, so it runs synchronously.
        /// </summary>
        internal async Task SweepDirtInBuilding()
        {
            bld.SweepUpAccumulatedDirt(true);
        }

        /* ======================================================================*/
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Backplane");

        /// <summary>
        /// The packets are handled in list order after coalescing. A null shieldActive never stops
        /// the loop; otherwise the delegate is checked before each packet, and the remaining
        /// packets are dropped once it returns true.
        /// </summary>
        public void OnInstrumentPacketsReceived(List<object> data, System.Func<bool> shieldActive)
        {
            // Runs before the shield check, so merging happens even for a batch that is then
            // abandoned.
            CoalesceInstrumentPackets(data);
            foreach (var packet in data)
            {
                // When the queue is interrupted/shielded then get out now.
                if ((shieldActive != null) && shieldActive()) return;

                // Packet types without a case, such as InstPakDriveCompleted, fall through to
                // default and are only logged. QueueMarker is skipped silently.
                switch (packet)
                {
                    // This guy is more complicated than a directed access to the BUL

                    case InstPakProbeMeasurement pak:
                        HandleProbeMeasurementWithPlacement(pak);
                        break;

                    case InstPakProbeMeasurementAsUpdateLatch pak:
                        HandleProbeMeasurementAsUpdateLatch(pak);
                        break;

                    case InstPakProbeUpdate pak:
                        HandleProbeUpdate(pak);
                        break;

                    case InstPakProbeUpdateLatch pak:
                        HandleProbeUpdateLatch(pak);
                        break;

                    case InstPakStatusChanged pak:
                        HandleStatusChange(pak);
                        break;

                    case InstPakPowerSourceUpdate pak:
                        HandlePowerSourceInfo(pak);
                        break;

                    case InstPakConnectionAttributesUpdate pak:
                        HandleConnectionAttributesInfo(pak);
                        break;

                    case InstPakPopUIwithOkButton pak:
                        HandleOnPopUIwithOkButton(pak);
                        break;

                    case InstPakNextFeature pak:
                        HandleOnNextFeature(pak);
                        break;

                    case InstPakScanMeasurement pak:
                        HandleScanMeasurement(pak);
                        break;

                    case InstPakScanUpdate pak:
                        HandleScanUpdate(pak);
                        break;

                    case InstPakMeshData pak:
                        HandleMeshData(pak);
                        break;

                    case InstPakScanSignal pak:
                        HandleScanSignal(pak);
                        break;

                    case InstPakPointScanSignal pak:
                        pak.Connector.AddToOutgoingQueue(pak);
                        break;

                    case InstPakPointProbingSignal pak:
                        HandleProbeSignal(pak);
                        break;

                    case InstPakScanBufferAction pak:
                        HandleCommitScanBufferWithPlacement(pak);
                        break;

                    case InstPakModelUpdate pak:
                        HandleModelUpdate(pak);
                        break;

                    case InstPakWeatherReport pak:
                        HandleWeatherReport(pak);
                        break;

                    case InstPakLevelMeasurement pak:
                        HandleLevelMeasurement(pak);
                        break;

                    case InstPakProbeButton pak:
                        pak.Connector.AddToOutgoingQueue(pak);
                        break;

                    case InstPakProbeTipChange pak:
                        pak.Connector.AddToOutgoingQueue(pak);
                        break;

                    case InstPakMeasureProfileChange pak:
                        pak.Connector.AddToOutgoingQueue(pak);
                        break;

                    case QueueMarker _:
                        break;

                    default:
                        logger.Warn($"Backplane.OnInstrumentPacketReceived - UNKNOWN PACKET! {packet.GetType()}");
                        break;
                }
            }
        }

        /// <summary>
        /// Every InstPakProbeMeasurement after the first one in the list is folded into the first
        /// one and removed. For example, [M1, S, M2, M3] becomes [M1, S] with coalescedCount 2. The
        /// points of M2 and M3 are passed to Append on M1's pointData, so they are handled at M1's
        /// position, before S.
        /// </summary>
        private void CoalesceInstrumentPackets(List<object> data)
        {
            // Set only once, to the first probe measurement, and never advanced afterwards.
            var previousInstMeas = (InstPakProbeMeasurement)null;
            var coalescedCount = 0;
            for (var lcv = 0; lcv < data.Count; lcv++)
            {
                var currentMeasBatch = data[lcv] as InstPakProbeMeasurement;
                if (currentMeasBatch != null)
                {
                    if (previousInstMeas == null)
                    {
                        previousInstMeas = currentMeasBatch;
                        continue;
                    }
                    // Reference equality: a packet sharing the first packet's pointData instance
                    // is removed without appending anything, but it still counts as coalesced.
                    if (previousInstMeas.data.pointData == currentMeasBatch.data.pointData)
                    {
                        logger.Warn("CoalesceInstrumentPackets - same point data in list twice!  Ignoring!");                        
                    }
                    else
                    {
                        // append new measurement to the one on the queue to reduce iterations over entire queue...
                        previousInstMeas.data.pointData.Append(currentMeasBatch.data.pointData);
                    }
                    // The post-decrement keeps lcv on the same index after the removal, so the
                    // element that shifted into that slot is examined next.
                    data.RemoveAt(lcv--); // remove and reset to the next item in the queue
                    coalescedCount++;
                }
            }
            if(coalescedCount > 0)
            {
                logger.Trace($"Coalesce inst packets: {coalescedCount}");
            }
        }

        /// <summary>
        /// Set by the probe-measurement, scan-commit and level handlers. Because it is cleared on
        /// batch end, many changes in one batch lead to only one sweep request.
        /// </summary>
        private bool SweepNeededWhenBatchDone { get; set; }

        /// <summary>
        /// Expected to be called once per batch after OnInstrumentPacketsReceived. connector must
        /// be non-null, because it is dereferenced without a check.
        /// </summary>
        public void OnInstrumentPacketBatchFinished(InstrumentConnector connector)
        {
            if (SweepNeededWhenBatchDone)
            {
                RequestDirtSweep();
                SweepNeededWhenBatchDone = false;
            }

            if (connector.MeasurementDestinationChangedInProcessor)
            {
                // technically, this should be done AFTER all the bumps and placements complete...
                // But, until someone says otherwise, just do it after the batch.
                connector.MeasurementDestinationChangedInProcessor = false;
            }
        }

        /* ======================================================================*/
        private void HandleStatusChange(InstPakStatusChanged pak)
        {
            pak.Connector.AddToOutgoingQueue(pak);
        }

        private void HandlePowerSourceInfo(InstPakPowerSourceUpdate pak)
        {
            pak.Connector.AddToOutgoingQueue(pak);
        }

        private void HandleConnectionAttributesInfo(InstPakConnectionAttributesUpdate pak)
        {
            pak.Connector.AddToOutgoingQueue(pak);
        }

        private void HandleOnPopUIwithOkButton(InstPakPopUIwithOkButton pak)
        {
            pak.Connector.AddToOutgoingQueue(pak);
        }

        private void HandleOnNextFeature(InstPakNextFeature nextFeature)
        {
            nextFeature.Connector.AddToOutgoingQueue(nextFeature);
        }

        /// <summary>
        /// An empty pointData returns early: the packet is not echoed, and no sweep flag is set.
        /// </summary>
        private void HandleProbeMeasurementWithPlacement(InstPakProbeMeasurement pak)
        {
            if (pak.data.pointData.Count < 1) return;

            var connector = pak.Connector;
            // The packet is echoed before any placement happens, so the connector sees the raw
            // measurement whether or not any point is placed.
            connector.AddToOutgoingQueue(pak);

            var measuredPoints = new List<TargetToy>();
            // The offsets are fetched once per packet and shared by every point in it.
            var targetOffset = connector.MeasurementPlacement.GetMeasuredPointTargetOffsets();
            var meas = pak.data;
            foreach (var pointMeasurement in meas.pointData)
            {
                var obs = MakeObservationFromProbeMeasurement(connector, pointMeasurement, targetOffset);
                var parent = (Toy)null;
                var name = "";
                if (connector.MeasurementPlacement.GetMeasuredPointPlacement(obs, out parent, out name))  // THIS IS THE PENDING DIALOGUE - blocking fn call....
                {
                    // A placement that returns true with a null parent skips the point without
                    // error, as MeasurementPlacementTestDouble always does.
                    if (parent != null)
                    {
                        var cub = bld.AddMeasurement(parent, name, obs, connector.BuildingInstrument);
                        var ttoy = cub?.GetToy() as TargetToy;
                        if (ttoy != null)
                        {
                            measuredPoints.Add(ttoy);

                            // The new target is computed right away with a fresh change list and
                            // marked clean, so the later dirt sweep does not recompute it.
                            ttoy.Compute(new List<SpawnedChange>());
                            ttoy.Dirty = false;
                            connector.MeasurementPlacement.OnMeasuredPointPlaced(ttoy);
                        }
                    }
                }
            }

            if (measuredPoints.Any())
            {
                // Posted only when at least one target was placed, and then once for the whole
                // packet, not once per point.
                BuildingChangeQueueOut.Enqueue(new BuildingComputationsFinished(measuredPoints));
            }

            // Changes in the building should subsequently sweep up dirt...
            SweepNeededWhenBatchDone = true;

            // The position update uses only the last point of the merged measurement; on success
            // an empty InstPakProbeUpdate is echoed to the connector.
            if (UpdateProbe(connector, meas))
            {
                connector.AddToOutgoingQueue(new InstPakProbeUpdate());
            }
        }

        private void HandleProbeMeasurementAsUpdateLatch(InstPakProbeMeasurementAsUpdateLatch pak)
        {
            // Only sets the connector flag; the packet is not echoed.
            pak.Connector.AllowLastUpdateAsMeasurement = true;
        }

        private void HandleProbeUpdate(InstPakProbeUpdate pak)
        {
            if (pak?.Connector == null || pak?.data == null) return;

            // Updates pass only while the latch is open. For example, after latch, failed update,
            // successful update, later update: the second update is applied and the third is
            // ignored until another InstPakProbeUpdateLatch arrives.
            if (!pak.Connector.AllowUpdatesLatch) return;

            var updated = UpdateProbe(pak.Connector, pak.data);
            if (updated == true)
            {
                // now throw the 1-shot back into the sink...
                pak.Connector.AllowUpdatesLatch = false;
                pak.Connector.AddToOutgoingQueue(new InstPakProbeUpdate());
            }
        }

        private void HandleProbeUpdateLatch(InstPakProbeUpdateLatch pak)
        {
            pak.Connector.AllowUpdatesLatch = true;
        }

        private void HandleMeshData(InstPakMeshData pak)
        {
            // data is dereferenced without a null check; only the connector is checked.
            var data = pak.data;
            var connector = pak.Connector;
            if (connector == null) return;

            if (data.meshData != null)
            {
                // Scales the packet's mesh in place into building length units before the
                // transfer.
                data.meshData.Scale(connector.InstrumentToBuildingLengthUnits);

                var parent = bld.Root.GetToy();
                // Every mesh packet creates a new mesh under the root rather than reusing an
                // existing one.
                var subcub = bld.AddMesh(parent, Strings.Mesh);
                var toy = subcub.GetToy() as MeshToy;
                lock (toy)
                {
                    bld.TransferMeasuredMeshData(toy, data.meshData, pak.Connector.BuildingInstrument.InstTrans);
                }
                // The new destination goes to InstrumentChangeQueueOut, not to the outgoing queue
                // used by the other handlers. Unlike the probe and cloud handlers, this handler
                // sets no sweep flag.
                connector.InstrumentChangeQueueOut.Enqueue(new InstPakMadeNewMeshDestination() { newDestination = subcub });
                BuildingChangeQueueOut.Enqueue(new BuildingThingsChanged(toy));
            }
        }

        private void HandleScanMeasurement(InstPakScanMeasurement pak)
        {
            var data = pak.data;
            var connector = pak.Connector;
            if (data.cloudData?.HasData() != true) return;
            if (connector == null) return;
            // ScanningInProcess is toggled only by HandleScanSignal, so scan data that arrives
            // before ScanStarted or after ScanStopped is dropped.
            if (!connector.ScanningInProcess)
            {
                logger.Warn("REJECTED Scan data since Scanning is not in progress....");
                return;
            }

            pak.Connector.AddToOutgoingQueue(pak);
            data.cloudData.Scale(connector.InstrumentToBuildingLengthUnits);

            connector.EnsureValidScanBuffer();
            // When the scan has no timestamp, the local receive time is used instead.
            connector.IncomingScanBuffer.AddMeasuredCloudData(connector.BuildingInstrument, data.cloudData, data.scanInfo?.timeStamp ?? System.DateTime.Now);

            // A patch is still added to the buffer; only the buffer-update packet and the
            // scan-line update are skipped.
            if (data.isPatch == true)
            {
                logger.Trace($"Scan PATCH measurement received.  Scan buffer and line update skipped.");
                return; // don't stuff the pak into the BUL - since a scan isn't really happening (it causes the Scan Status View to get updated - which it shouldn't)
            }

            // let the instrument process the scan buffer changes before saving it over to the BUL
            connector.AddToOutgoingQueue(new InstPakScanBufferUpdate());

            // update our stuff after the line gets rendered...
            if (UpdateScan(pak.Connector, pak.data))
            {
                pak.Connector.AddToOutgoingQueue(new InstPakScanUpdate());
            }
        }

        /// <summary>
        /// The operation field is not read, so every InstPakScanBufferAction that reaches here is
        /// treated as a commit of the connector's buffer.
        /// </summary>
        private void HandleCommitScanBufferWithPlacement(InstPakScanBufferAction pak)
        {
            var connector = pak.Connector;
            if (connector == null) return;

            connector.EnsureValidScanBuffer();
            // An empty buffer returns before the entitlement check and before placement.
            if (!connector.IncomingScanBuffer.HasData()) return;

            // NOTE - separate criteria - entitlement stated that the instruments are allow - thus, the stock instruments will emit data...
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                logger.Error($"SCAN DATA REJECTED 2!");
                // Inside the app, this is 1:1 with plugin instances, so having the connector clear the instruments' incoming data should be ok
                connector.IncomingScanBuffer.Clear();
                // Both the local buffer and the instrument side are told to clear, and then an
                // entitlement issue is reported to the connector.
                connector.AddToOutgoingQueue(new InstPakScanBufferAction() { operation = InstPakScanBufferAction.Operation.Clear });
                connector.AddToOutgoingQueue(new InstPakEntitlementIssue() { issue = EntitlementIssues.ScanningBlocked });
                return;
            }

            var parent = null as Toy;
            var name = "";
            // On failure the local buffer is cleared, but no Clear action is sent to the
            // connector, unlike in the entitlement and success paths.
            if (!connector.MeasurementPlacement.GetMeasuredCloudPlacement(out parent, out name) || parent == null)
            {
                // Failure to send data to a feature is signaled by a null Parent.
                connector.IncomingScanBuffer.Clear();
                return;
            }

            var measCloud = bld.AddMeasuredPointCloud(parent, name).GetToy() as MeasuredCloudToy;
            bld.TransferMeasuredCloudData(measCloud, connector.IncomingScanBuffer);
            BuildingChangeQueueOut.Enqueue(new BuildingThingsChanged(measCloud));

            var bundle = (measCloud as CloudToy)?.GetCloudBundle(true);
            // Recomputes the cloud's point count after the transfer so that the bundle reflects
            // the new data.
            bundle?.ComputeAndSetPointCount();
            // Changes in the building should subsequently sweep up dirt...
            SweepNeededWhenBatchDone = true;
            // The Clear action goes out before OnMeasuredCloudPlaced is called, so the placement
            // callback runs after the instrument has been told to drop its buffer.
            connector.AddToOutgoingQueue(new InstPakScanBufferAction() { operation = InstPakScanBufferAction.Operation.Clear });
            connector.MeasurementPlacement.OnMeasuredCloudPlaced(measCloud);
        }

        private void HandleScanUpdate(InstPakScanUpdate pak)
        {
            var inst = pak.Connector?.BuildingInstrument;
            if (inst == null) return;

            // Only the last scan line is used. Missing lines clear LastScanLine, so a stale line
            // is not kept.
            var lastScan = pak?.data?.cloudData?.Lines?.LastOrDefault();
            if (lastScan == null)
            {
                inst.LastScanLine = null;
                return;
            }
            // Scales the packet's whole cloud in place before the frame is read from the last
            // line.
            pak.data.cloudData.Scale(pak.Connector.InstrumentToBuildingLengthUnits);

            var newScanFrame = lastScan.scannerFrame;
            if (newScanFrame == null) return;

            // The reply is a new empty InstPakScanUpdate, not this packet. The same frame-and-line
            // update is done by UpdateScan for scan measurements, but UpdateScan does no scaling
            // and no clearing.
            inst.LastFrameUpdate = new NTransform(newScanFrame);
            inst.LastScanLine = lastScan;
            pak.Connector.AddToOutgoingQueue(new InstPakScanUpdate());
        }

        private void HandleScanSignal(InstPakScanSignal pak)
        {
            if (pak.Connector != null)
            {
                // Only ScanStarted and ScanStopped change ScanningInProcess; the packet is echoed
                // whatever its signal.
                if (pak.signal == InstPakScanSignal.Signal.ScanStarted)
                {
                    pak.Connector.ScanningInProcess = true;
                }
                if (pak.signal == InstPakScanSignal.Signal.ScanStopped)
                {
                    pak.Connector.ScanningInProcess = false;
                }
            }
            pak.Connector.AddToOutgoingQueue(pak);
        }

        /// <summary>
        /// Any signal other than ProbingStarted, including ones added later, is treated as the end
        /// of a probe scan.
        /// </summary>
        private void HandleProbeSignal(InstPakPointProbingSignal pak)
        {
            var connector = pak.Connector;
            switch (pak.signal)
            {
                case InstPakPointProbingSignal.Signal.ProbingStarted:
                    connector.MeasurementPlacement.OnBeginProbeScan();
                    break;

                default:
                    connector.MeasurementPlacement.OnEndProbeScan();
                    break;
            }
        }

        private void HandleLevelMeasurement(InstPakLevelMeasurement pak)
        {
            logger.Debug($"level measurement received. {pak.levelFrame}");
            // Works on a copy so the packet's frame stays in instrument units. Only the
            // translation is scaled, since the rotation has no length unit.
            var frame = pak.levelFrame.MakeCopy();
            frame.ScaleTranslation(pak.Connector.InstrumentToBuildingLengthUnits);

            var leveledtrans = pak.Connector.BuildingInstrument.InstTrans * frame;
            // Each level packet adds another frame named Level_Frame under the root.
            bld.AddFrame(bld.Root, Strings.Level_Frame, leveledtrans);
            // Changes in the building should subsequently sweep up dirt...
            SweepNeededWhenBatchDone = true;
        }

        private void HandleModelUpdate(InstPakModelUpdate pak)
        {
            if (pak.transforms != null)
            {
                // ToList stores a new list, so later changes to the packet's collection do not
                // alter the instrument's stored model.
                var copy = pak.transforms.ToList();
                pak.Connector.BuildingInstrument.LastKinematicModel = copy;
            }
            pak.Connector.AddToOutgoingQueue(pak);
        }

        private void HandleWeatherReport(InstPakWeatherReport pak)
        {
            pak.Connector.AddToOutgoingQueue(pak);
        }

        /// <summary>
        /// Copies every vector out of the measurement, so scaling the observation leaves the
        /// packet's point untouched.
        /// </summary>
        private static ObservationXyz MakeObservationFromProbeMeasurement(InstrumentConnector connector, ProbeMeasurement meas, TargetOffsets offsets)
        {
            var probePoint = meas;
            var observation = new ObservationXyz
            {
                Measurement = probePoint.point3d.MakeCopy(),
                ProbingDirection = probePoint.probingDirection?.MakeCopy(),
                ApproachDirection = probePoint.approachVector?.MakeCopy(),
                Temperature = probePoint.temperature,
                Pressure = probePoint.pressure,
                Humidity = probePoint.humidity,
                SamplingRms = probePoint.rms,
            };
            if (probePoint.timeStamp.HasValue)
            {
                observation.TimeStamp = probePoint.timeStamp.Value;
            }
            observation.Scale(connector.InstrumentToBuildingLengthUnits);
            // With null offsets the observation keeps whatever Offsets value ObservationXyz gives
            // it by default.
            if (offsets != null) observation.Offsets = offsets;

            return observation;
        }

        /// <summary>
        /// Uses the 6-DOF pose when one is present. Otherwise the pose is built from the 3D point,
        /// with the point's unit vector as the Z-axis argument and (0, 0, 1) as the Y-axis
        /// argument.
        /// </summary>
        private static NTransform MakeProbeTransformFromProbeMeasurement(InstrumentConnector connector, ProbeMeasurement meas)
        {
            var trans = meas.point6d?.MakeCopy(); 
            if (trans == null)
            {
                trans = new NTransform();
                trans.SetTranslation(meas.point3d);
                trans.SetRotationZAxisYAxis(meas.point3d.ToUnitVector(), new NUnitVector(0.0, 0, 1));
            }
            trans.ScaleTranslation(connector.InstrumentToBuildingLengthUnits);
            return trans;
        }

        /// <summary>
        /// Uses only the most recent point: for a measurement with three points, only the third one
        /// feeds the update. On failure nothing on the instrument or the connector is changed.
        /// </summary>
        private bool UpdateProbe(InstrumentConnector connector, Measurement instMeas)
        {
            var meas = instMeas.pointData.LastOrDefault(); // grab most recent...
            if (meas == null) return false;

            var instr = connector.BuildingInstrument;

            var targetOffset = connector.MeasurementPlacement.GetMeasuredPointTargetOffsets();
            var observation = MakeObservationFromProbeMeasurement(connector, meas, targetOffset);

            TargetToy updatetarget;
            if (!bld.ComputePositionUpdate(observation, instr, out updatetarget)) return false;

            // These three values are written only after ComputePositionUpdate succeeds, so they
            // always come from the same measurement.
            instr.LastPositionUpdate = updatetarget;                
            connector.LastUpdatesMeasurement = instMeas;
            instr.LastFrameUpdate = MakeProbeTransformFromProbeMeasurement(connector, meas);
            return true;
        }

        private static bool UpdateScan(InstrumentConnector connector, Measurement data)
        {
            var lastline = data?.cloudData?.Lines?.LastOrDefault();
            var newScanFrame = lastline?.scannerFrame;
            var inst = connector?.BuildingInstrument;
            // All three of the last line, its scanner frame and the instrument are required; if
            // any is missing, the instrument is left unchanged.
            if (lastline == null || newScanFrame == null || inst == null) return false;

            inst.LastFrameUpdate = new NTransform(newScanFrame);
            inst.LastScanLine = lastline; 
            return true;
        }
    }

    /* ======================================================================*/
    public class BuildingSweeper : GarsaliaQueueProcessor
    {
        private readonly Backplane backplane;
        public BuildingSweeper(GarsaliaQueue sweepQueue, Backplane backplane) : base(sweepQueue)
        {
            this.backplane = backplane;
            // Started right away by the constructor, which runs inside Backplane.SetBuilding.
            StartProcessor(ThreadPriority.Normal, true);
        }

        /// <summary>
        /// However many requests are in a batch, at most one sweep runs. A shielded queue skips the
        /// sweep. Markers are handled after the sweep, so a batch of [request, request, marker]
        /// sweeps once and then releases whoever waits on the marker.
        /// </summary>
        public override async Task OnProcessData(List<object> data)
        {
            if (data.OfType<BuildingSweepRequest>().Any() && !QueueShieldActive)
            {
                await backplane.SweepDirtInBuilding();
            }
            GarsaliaQueue.ProcessQueueMarkers(data);
        }
    }

    public class BuildingSweepRequest
    {
        // This class does the trick on the platforms that don't allow equality checks on "types".
        // it can be extended to request a "destinationTag" or a "sweep" that doesn't send down the pipe
    }

    /* ======================================================================*/
    public class MeasurementPlacementTestDouble : IMeasurementPlacement
    {
        public bool GetMeasuredPointPlacement(ObservationXyz observation, out Toy parent, out string name)
        {
            parent = null;
            name = "Default Name";
            return true;
        }

        public TargetOffsets GetMeasuredPointTargetOffsets() { return null; }

        public void OnBeginProbeScan() { }

        public void OnEndProbeScan() { }

        public void OnMeasuredPointPlaced(TargetToy newPoint) { }

        public bool GetMeasuredCloudPlacement(out Toy parent, out string name)
        {
            parent = null;
            name = "Default Cloud Name";
            return true;
        }

        public void OnMeasuredCloudPlaced(MeasuredCloudToy newCloud) { }
    }
}
