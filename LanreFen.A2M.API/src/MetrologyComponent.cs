/*
 * Bridges the metrology API to the FennoVan bus. Connect builds the bus, subscribes the handlers
 * and pings until a pong arrives. Only then does it create the event processor, converter, project
 * and measurement containers and announce itself alive. The EventProcessor is given this instance
 * as its data-event processor, and the Process* methods mirror creations, deletions, property,
 * list and transform changes into MetrologyItem objects held in the static Bf2Metrology map. Load,
 * save, cleanup, exit and context-switch messages become .NET events, while the public methods
 * publish the matching requests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FennoVan.API.Common;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Communication.Messaging.Services.Sensors;
using FennoVan.Communication.Messaging.Services.Status;
using FennoVan.Communication.Processing;
using FennoVan.Core.Data;
using Common.Logging;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Messages;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Model.Primitives;
using LanreFen.FennoVan.Core;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Logging;
using LanreFen.FennoVan.Core.Services.Serialization;
using LanreFen.FennoVan.Core.Services.Serialization.JSon;
using LanreFen.FennoVan.Core.StatusObjects;
using AppContext = FennoVan.Communication.Messaging.Services.Metrology.AppContext;

namespace LanreFen.A2M.API
{
    public class MetrologyComponent : IMetrologyComponent, IDataEventProcessor
    {
        private readonly ILog _logger;
        /// <summary>
        /// Static, so each Connect replaces it for every instance, and Dispose on any instance
        /// disposes this shared publisher.
        /// </summary>
        internal static IPublisher Publisher;
        /// <summary>
        /// _subscriber carries control and data events; _pointSubscriber, bus subscriber 1, is used
        /// only for cloud-line events.
        /// </summary>
        private ISubscriber _subscriber;
        private ISubscriber _pointSubscriber;
        protected EventProcessor EventProcessor;
        private readonly IBusFactory _busFactory;
        private readonly ISerializer _serializer;
        /// <summary>
        /// Static like Publisher and created in Connect only after a successful ping.
        /// </summary>
        internal static MetrologyConverter MetrologyConverter;

        private readonly string[] _args;
        /// <summary>
        /// Milliseconds each ping attempt waits for a pong; with four attempts Connect can block
        /// about 4 s before failing.
        /// </summary>
        private const int PING_TIMEOUT = 1000;

        /// <summary>
        /// Both flags are set when a load starts; _metrologyLoading is cleared by SetLoadFinished
        /// and _bfLoading by ProcessLoadFinishedChanged.
        /// </summary>
        private bool _metrologyLoading;
        private bool _bfLoading;

        /// <summary>
        /// Assigned only in Connect after a successful ping, so both are null before that.
        /// </summary>
        public MetrologyProjects Projects { get; private set; }
        public MetrologyMeasurements Measurements { get; private set; }

        /// <summary>
        /// Copied from the pong reply; stays false until a pong arrives.
        /// </summary>
        public bool CanRunMetrologyExternalComponent { get; private set; }


        /// <summary>
        /// Supplies a new BusFactory built on the same logger.
        /// </summary>
        public MetrologyComponent(ILog logger, string[] args) : this(logger, args, new BusFactory(logger))
        {
            _args = args;
        }

        /// <summary>
        /// Signalled by OnPongEvent and waited on by PingToBF, which resets it first so an earlier
        /// pong cannot satisfy a new round.
        /// </summary>
        private readonly ManualResetEventSlim _pingSync = new ManualResetEventSlim();

        public MetrologyComponent(ILog logger, string[] args, IBusFactory busFactory)
        {
            _busFactory = busFactory;
            // A missing logger is replaced with a test double, so the logging calls below need no
            // null checks.
            _logger = logger ?? new ILogTestDouble();
            _serializer = new JsonSerializationService(_logger);
            
        }
        public async Task<Success> Connect(CancellationToken token)
        {
            _logger.Info(f => f("Connect to FennoVan"));
            // Runs on a pool thread because PingToBF blocks on the wait handle; the token only
            // prevents the work if it is cancelled before the task starts.
            return await Task.Run(() =>
            {
                // Subscriptions must exist before pinging, otherwise OnPongEvent would not be
                // attached when the pong arrives and every attempt would time out.
                CreateCommunication(_busFactory, _args);
                SubscribeEvents();

                if (!PingToBF())
                {
                    return false;
                }

                // On ping failure Connect returns false before this point, leaving the processor,
                // converter and containers unset.
                EventProcessor = new EventProcessor(this, _subscriber, Publisher, _logger, "Metrology DAL Queue");
                MetrologyConverter = new MetrologyConverter(_logger, Publisher, Bf2Metrology);
                Projects = new MetrologyProjects();
                Measurements = new MetrologyMeasurements();
                // Readiness is announced only after everything above has been built.
                Publisher.Publish(new NotifyAliveEvent());
                return true;
            }, token)
            .ConfigureAwait(false);
        }

        private bool PingToBF()
        {
            _logger.Info(f => f("Pinging to BF"));
            _pingSync.Reset();
            const int MAX_PING_RETRIES = 4;
            var pongReceived = false;

            // Example: with no pong at all this sends four PingEvents and waits 1000 ms after
            // each, about 4 s in total, then returns false; a pong during the second wait ends the
            // loop after two pings.
            for (var i = 0; i < MAX_PING_RETRIES; i++)
            {
                Publisher.Publish(new PingEvent());
                if (_pingSync.Wait(PING_TIMEOUT))
                {
                    pongReceived = true;
                    break;
                }
                _logger.Info(f => f("Pinging to BF. Request timed out."));
            }

            if (!pongReceived)
            {
                _logger.Error(f => f("Ping  to BF Failed."));
                return false;
            }

            return true;
        }

        private void CreateCommunication(IBusFactory busFactory, string[] args)
        {
            // Publisher 0 is wrapped so every outgoing event carries Sender Metrology, which the
            // Process* methods compare to drop their own echoes.
            var bus = busFactory.Create(args);
            Publisher = new MetrologyPublisher(bus.GetPublisher(0));
            _subscriber = bus.GetSubscriber(0);
            _pointSubscriber = bus.GetSubscriber(1);
        }

        private void SubscribeEvents()
        {
            _subscriber.Subscribe<MeasurementPointEvent>(OnMeasurementPointEvent);
            _subscriber.Subscribe<MeasurementPointGroupEvent>(OnMeasurementPointGroupEvent);
            _subscriber.Subscribe<MeasurementCloudEvent>(OnMeasurementCloudEvent);
            _subscriber.Subscribe<MeasurementCloudLineEvent>(OnMeasurementCloudLine);
            // Cloud lines are taken from both subscribers, so lines arriving on either channel
            // reach Measurements.FireMeasurementLines.
            _pointSubscriber.Subscribe<MeasurementCloudLineEvent>(OnMeasurementCloudLine);
            _subscriber.Subscribe<PongEvent>(OnPongEvent);
            _subscriber.Subscribe<CleanUpEvent>(OnCleanUpEvent);
            _subscriber.Subscribe<ExitEvent>(OnExitEvent);
            _subscriber.Subscribe<MetrologyRequestCadEvent>(OnMetrologyRequestCad);
            _subscriber.Subscribe<RequestAppContextSwitchEvent>(OnContextSwitchRequested);
            _subscriber.Subscribe<SaveEvent>(OnSaveEvent);
            _subscriber.Subscribe<LoadEvent>(OnLoadEvent);
        }

        public void Dispose()
        {
            // The processor is stopped before the transports it uses; because Publisher is static,
            // this also disposes the publisher shared with other instances.
            EventProcessor?.Dispose();
            Publisher?.Dispose();
            _subscriber?.Dispose();
            _pointSubscriber?.Dispose();
        }

        public void Notify(StatusObject status)
        {
            Publisher.Publish(new StatusEvent(status));
        }

        /// <summary>
        /// Marks only the metrology side as done and tells the bus; BF completion arrives
        /// separately through ProcessLoadFinishedChanged.
        /// </summary>
        public void SetLoadFinished()
        {
            _metrologyLoading = false;
            Publisher.Publish(new MetrologyLoadFinishedEvent());
        }

        public void RequestContextSwitch(AppContext context)
        {
            Publisher.Publish(new RequestAppContextSwitchEvent(context));
        }

        public void Save(string fileName)
        {
            Publisher.Publish(new SaveEvent(fileName));
        }

        public void SetLoadingStart(string fileName)
        {
            _bfLoading = true;
            _metrologyLoading = true;
            // Both loading flags are set before the load is announced with the file name.
            Publisher.Publish(new LoadEvent(fileName, -1));
        }

        public event EventHandler<EventArgs> OnCleanUp;
        public event EventHandler<EventArgs> OnExit;
        public event EventHandler<SaveEventArgs> OnSave;
        public event EventHandler<LoadEventArgs> OnLoad;
        public event EventHandler<EventArgs> OnLoadFinished;
        public event EventHandler<AppContext> OnSwitchContext;

        private void OnCleanUpEvent(CleanUpEvent obj)
        {
            // Handlers run while Bf2Metrology still holds the items, and the map is emptied
            // afterwards.
            OnCleanUp?.Invoke(this, EventArgs.Empty);
            Bf2Metrology.Clear();
        }

        private void OnExitEvent(ExitEvent obj)
        {
            // Unlike cleanup, the map is emptied before OnExit handlers run, and the event
            // processor is disposed last.
            Bf2Metrology.Clear();
            OnExit?.Invoke(this, EventArgs.Empty);
            EventProcessor.Dispose(); 
        }

        private void OnLoadEvent(LoadEvent e)
        {
            // A load request from the bus starts both loading phases, as SetLoadingStart does, and
            // passes the file name to OnLoad.
            _bfLoading = true;
            _metrologyLoading = true;
            OnLoad?.Invoke(this, new LoadEventArgs{Filename = e.FileName});
        }

        private void OnSaveEvent(SaveEvent e)
        {
            OnSave?.Invoke(this, new SaveEventArgs { Filename = e.FileName});
        }

        private void OnPongEvent(PongEvent msg)
        {
            // The capability flag is stored before the wait handle is released, so it is already
            // set when PingToBF returns.
            CanRunMetrologyExternalComponent = msg.CanRunMetrologyExternalComponent;
            _pingSync.Set();
        }

        private void OnMetrologyRequestCad(MetrologyRequestCadEvent e)
        {
            // Only mapped CAD primitives answer the request; unknown ids and other item types are
            // ignored.
            if (Bf2Metrology.TryGetValue(e.Item.Id, out var item) && item is MetrologyCadPrimitive cad)
            {
                cad.FireRequestCadModelFromMetrology();
            }
        }

        private void OnContextSwitchRequested(RequestAppContextSwitchEvent e)
        {
            OnSwitchContext?.Invoke(this, e.ChangeToContext);
        }

        private void OnMeasurementCloudEvent(MeasurementCloudEvent e)
        {
            // The measurement handlers forward payloads unchanged to Measurements, which Connect
            // creates after the ping.
            Measurements.FireMeasurementPoints(e.Info, e.Points);
        }

        private void OnMeasurementCloudLine(MeasurementCloudLineEvent e)
        {
            Measurements.FireMeasurementLines(new MeasurementLinesEventArgs(e.Info, e.Lines));
        }

        private void OnMeasurementPointGroupEvent(MeasurementPointGroupEvent e)
        {
            Measurements.FireMeasurementStreamPoints(e.Info, e.Points);
        }

        private void OnMeasurementPointEvent(MeasurementPointEvent e)
        {
            Measurements.FireMeasurementPoint(e.Info, e.Point);
        }

        /// <summary>
        /// Compared with each event's Sender so that the Process* methods skip events this
        /// component published itself.
        /// </summary>
        public SenderComponent Component => SenderComponent.Metrology;

        public void ProcessItemCreated(ItemCreatedEvent createdMsg)
        {
            // Echoes of this component's own publications are skipped.
            if (createdMsg.Sender == Component)
            {
                return;
            }

            // An id that is already mapped means the item exists locally, so it is not converted a
            // second time.
            if (Bf2Metrology.TryGetValue(createdMsg.ItemId, out _))
            {
                return;
            }
            
            // TryConvert also registers the new item in Bf2Metrology; data types with no model
            // mapping return false and are ignored.
            if (MetrologyConverter.TryConvert(createdMsg.Item, out var metrologyItem))
            {
                if(metrologyItem is MetrologyProject mp)
                {
                    Projects.AddProjectInternal(mp);
                }
                else
                {
                    // Non-project items need a mapped physical parent; without one the method
                    // returns before initialisation, although the converter has already registered
                    // the item.
                    if (!TryGetParent(createdMsg.Item, out var parent))
                    {
                        return;
                    }

                    // Primitives attach to a feature parent, and features or CAD primitives to a
                    // project parent; other combinations are not attached but are still
                    // initialised.
                    if (metrologyItem is MetrologyPrimitive primitive && parent is MetrologyFeature feature)
                    {
                        feature.AddPrimitiveInternal(primitive);
                    }

                    if (parent is MetrologyProject project)
                    {
                        if (metrologyItem is MetrologyFeature f)
                        {
                            project.Features.AddFeatureInternal(f);
                        }
                        else if (metrologyItem is MetrologyCadPrimitive cad)
                        {
                            project.Cads.AddCadInternal(cad);
                        }
                    }
                }

                // Initialisation happens only after the item has been placed under its parent.
                metrologyItem.SetInitializeInternal();
            }
        }

        private bool TryGetParent(Item item, out MetrologyItem parent)
        {
            parent = null;
            // Only VisualItem data carries a PhysicalParent; any other item yields false with
            // parent null.
            return item is VisualItem visualItem 
   && Bf2Metrology.TryGetValue(visualItem.PhysicalParent, out parent);
        }

        public void ProcessItemDeleted(ItemDeletedEvent deletedMsg)
        {
            if (deletedMsg.Sender == Component)
            {
                return;
            }

            if (Bf2Metrology.TryGetValue(deletedMsg.Item.Id, out var item))
            {
                // The item deletes itself with the map passed in; ids that are not mapped are
                // ignored.
                item.Delete(Bf2Metrology);
            }
        }

        public void ProcessItemPropertyChanged(PropertyChangedEvent propertyChangedMsg)
        {
            if (propertyChangedMsg.Sender == Component)
            {
                return;
            }

            if (Bf2Metrology.TryGetValue(propertyChangedMsg.ItemId, out var metrologyItem))
            {
                // Forwards the property name and new value to the mapped item; unknown ids are
                // ignored.
                metrologyItem.OnPropertyChanged(propertyChangedMsg.PropertyName, propertyChangedMsg.NewValue);
            }
        }

        public void ProcessItemListChanged(ListChangedEvent listChangedMsg)
        {
            if (listChangedMsg.Sender == Component)
            {
                return;
            }

            // Parts is the project list: an added project is reparented to Projects and announced,
            // and a removal is applied only when ItemId is also set.
            if (listChangedMsg.ListName.Equals("Parts"))
            {
                if (listChangedMsg is ListItemAddedEvent itemAdded
                    && Bf2Metrology.TryGetValue(itemAdded.Item, out var metrologyProject))
                {
                    metrologyProject.Parent = Projects;
                    // The as cast yields null when the mapped item is not a MetrologyProject.
                    Projects.FireProjectAdded(metrologyProject as MetrologyProject);
                }
                else if (listChangedMsg is ListItemRemovedEvent itemRemoved
                         && Bf2Metrology.TryGetValue(itemRemoved.Item, out var project) && itemRemoved.ItemId != null)
                {
                    Projects.RemoveProjectInternal(project as MetrologyProject);
                }
            }
            else if (listChangedMsg.ListName.Equals("Features") || listChangedMsg.ListName.Equals("Primitives"))
            {
                // For Features and Primitives, ItemId names the list owner and Item the entry;
                // single additions are not handled here because ProcessItemCreated attaches new
                // items to their parent.
                if (listChangedMsg is ListItemRemovedEvent itemRemove)
                {
                    if (Bf2Metrology.TryGetValue(itemRemove.Item, out var item)
                        && Bf2Metrology.TryGetValue(itemRemove.ItemId, out var parent))
                    {
                        // A project owner loses a CAD or a feature, and a feature owner loses a
                        // primitive; other owners are ignored.
                        switch (parent)
                        {
                            case MetrologyProject metrologyProject:
                            {
                                if (item is MetrologyCadPrimitive cad)
                                {
                                    metrologyProject.Cads.RemoveCadInternal(cad);
                                }
                                else if (item is MetrologyFeature feature)
                                {
                                    metrologyProject.Features.RemoveFeatureInternal(feature);
                                }

                                break;
                            }
                            case MetrologyFeature metrologyFeature:
                                metrologyFeature.RemovePrimitiveInternal(item as MetrologyPrimitive);
                                break;
                        }
                    }
                }
                else if (listChangedMsg is ListRangeAddedEvent rangeAdded
                         && Bf2Metrology.TryGetValue(rangeAdded.ItemId, out var owner))
                {
                    // Range additions only attach CAD primitives to a project owner; ids not yet
                    // mapped and all other types are skipped.
                    foreach (var i in rangeAdded.Items)
                    {
                        if (Bf2Metrology.TryGetValue(i, out var addedItem))
                        {
                            if (owner is MetrologyProject project)
                            {
                                if (addedItem is MetrologyCadPrimitive cad)
                                {
                                    project.Cads.AddCadInternal(cad);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void ProcessItemTransformChanged(TransformChangedEvent transformMsg)
        {
            if (transformMsg.Sender == Component)
            {
                return;
            }

            if (Bf2Metrology.TryGetValue(transformMsg.ItemId, out var metrologyItem))
            {
                // Only visual items carry a transform; Transform is set first so that
                // property-changed handlers read the new value.
                if (metrologyItem is MetrologyVisualItem visual)
                {
                    visual.Transform = transformMsg.Transform;
                    metrologyItem.OnPropertyChanged("Transform", transformMsg.Transform);
                }
            }
        }

        /// <summary>
        /// Shadow and parent transform changes are accepted without any action.
        /// </summary>
        public void ProcessItemShadowTransformChanged(ShadowTransformChangedEvent transformMsg)
        {
        }

        public void ProcessItemParentTransformChanged(DependencyChanged parentChangedMsg)
        {
        }

        /// <summary>
        /// Other messages and batch completion need no handling here.
        /// </summary>
        public void ProcessOtherMessages(Event message)
        {
            
        }

        public void OnBatchProcessingFinished(bool isQueueEmpty)
        {
            
        }

        public void ProcessLoadFinishedChanged(BfLoadFinishedEvent loadFinishedEvent)
        {
            // Only the BF side has finished loading here; metrology completion is tracked
            // separately by SetLoadFinished.
            _bfLoading = false;
            OnLoadFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared by all instances and handed to MetrologyConverter, which adds entries. Maps bus
        /// keys to local model items and is the lookup behind every Process* method.
        /// </summary>
        internal static Dictionary<BfKey, MetrologyItem> Bf2Metrology = new Dictionary<BfKey, MetrologyItem>();
    }
}
