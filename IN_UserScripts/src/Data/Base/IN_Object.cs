using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Data.Base
{
    /// <summary>
    /// Base for all script-visible objects; facade and logger are looked up per calling thread so
    /// scripts on different threads see their own building.
    /// </summary>
    public abstract class ScriptableObject : ViewModelBase
    {
        public ScriptableObject() : base(true, true, true, true)
        {
            // Every instance is kept until Reset, which disposes them all.
            _scriptObjects.Add(this);
        }

        /// <summary>
        /// Weak references stop this static map from keeping a closed facade alive.
        /// </summary>
        private static readonly GarsaliaThreadSafeDictionary<int, WeakReference<IFacade>> _threadIdToFacade =
            new GarsaliaThreadSafeDictionary<int, WeakReference<IFacade>>();

        private static readonly GarsaliaThreadSafeDictionary<WeakReference<IFacade>, IScriptOutputLogger> _scriptLoggers =
            new GarsaliaThreadSafeDictionary<WeakReference<IFacade>, IScriptOutputLogger>();

        private static readonly GarsaliaThreadSafeList<ScriptableObject> _scriptObjects = new GarsaliaThreadSafeList<ScriptableObject>();

        /// <summary>
        /// The object list is cleared under its own lock so no instance is added while disposal is
        /// in progress.
        /// </summary>
        public static void Reset()
        {
            lock (_scriptObjects.GetLockObject())
            {
                foreach (var item in _scriptObjects)
                    item?.Dispose();

                _scriptObjects.Clear();
            }

            _threadIdToFacade.Clear();
            _scriptLoggers.Clear();
        }

        public static void SetFacade(IFacade facade, ISupportScriptOutput receiver = null)
        {
            if (facade == null)
                return;

            // SafeAdd fails when the thread already has an entry, so the entry is overwritten with
            // the new facade.
            if (!_threadIdToFacade.SafeAdd(Thread.CurrentThread.ManagedThreadId,
                new WeakReference<IFacade>(facade)))
                _threadIdToFacade[Thread.CurrentThread.ManagedThreadId] = new WeakReference<IFacade>(facade);

            if (receiver != null)
            {
                // The logger is keyed by the same weak reference stored for this thread, so
                // ScriptLogger can find it from the thread id.
                var weakRefFacade = _threadIdToFacade[Thread.CurrentThread.ManagedThreadId];

                var logger = Injector.GetInstance<IScriptOutputLogger>();
                logger.Receiver = receiver;

                // If the key already has a logger, SafeAdd keeps the old one and the new receiver
                // is not used.
                _scriptLoggers.SafeAdd(weakRefFacade, logger);
            }
        }

        protected static IFacade CurrentFacade
        {
            get
            {
                if (_threadIdToFacade.TryGetValue(Thread.CurrentThread.ManagedThreadId, out var arg) &&
                    arg.TryGetTarget(out var outFacade))
                {
                    return outFacade;
                }

                // Falls back to the active facade when this thread has none or the facade has been
                // collected.
                return ActiveFacade;
            }
        }

        protected static MetrologyBuilding CurrentBuilding => CurrentFacade?.Building;

        public override IFacade Facade
        {
            get => CurrentFacade;
            // Ignores writes; the facade always comes from the calling thread.
            set { }
        }

        private class DummyWriter : IScriptOutputLogger
        {
            public void Log(string message)
            {
            }

            public void Error(string message, Exception ex)
            {
            }

            public ISupportScriptOutput Receiver { get; set; }
        }

        public static IScriptOutputLogger ScriptLogger
        {
            get
            {
                // In unit tests, or with no logger for this thread, output goes to a shared writer
                // that drops every message.
                if (!Globals.InUnitTest &&
                    _threadIdToFacade.TryGetValue(Thread.CurrentThread.ManagedThreadId, out var arg) &&
                    _scriptLoggers.TryGetValue(arg, out var result))
                {
                    return result;
                }

                return _scriptLogger ?? (_scriptLogger = new DummyWriter());
            }
        }

        private static IScriptOutputLogger _scriptLogger = null;

        protected static Cubby FindCubby(string cubbyPath)
        {
            // A blank path means the root of the current building.
            return string.IsNullOrWhiteSpace(cubbyPath) ? CurrentFacade?.Building.Root : CurrentFacade?.Building.FindCubby(cubbyPath);
        }

        protected static Toy FindToy(string toyPath)
        {
            return string.IsNullOrWhiteSpace(toyPath) ? CurrentFacade?.Building.Root.GetToy() : CurrentFacade?.Building.FindToy(toyPath);
        }

        protected static void RunSync(ICommandBase command)
        {
            if (command == null) return;

            using (ManualResetEvent allDone = new ManualResetEvent(false))
            {
#pragma warning disable 1998
                // Runs the command on a pool thread and blocks the caller until it ends; finally
                // makes sure the wait ends even when the command throws.
                var runLocalThing = System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        await command.Run();
                    }
                    finally
                    {
                        allDone.Set();
                    }
                });
#pragma warning restore 1998

                allDone.WaitOne();
                // Rethrows what the command threw, so the caller's catch sees it.
                runLocalThing.GetAwaiter().GetResult();
            }
        }
        
        /// <summary>
        /// This method will block until the command queue is empty and the building change queue is empty.
        /// </summary>
        public void WaitForChanges()
        {
            using (ManualResetEvent allDone = new ManualResetEvent(false))
            {
                // Captured once so both waits use the same facade even if the thread's mapping
                // changes.
                var facade = CurrentFacade;
#pragma warning disable 1998
                var runLocalThing = System.Threading.Tasks.Task.Run( async () =>
                {
                    try
                    {
                        await facade.CommandRunner.WaitForQueueToEmpty();
                        await facade.WaitForBuildingChangeQueueToCatchUp();
                    }
                    finally
                    {
                        allDone.Set();
                    }
                });
#pragma warning restore 1998

                allDone.WaitOne();
            }
        }
        
    }

    /// <summary>
    /// A Scriptable object is an object intended to be used by IronPython
    /// scripts, that can set up a <see cref="UI.Interfaces.Commands.Base.ICommandBase"/>,
    /// run it and return results.
    /// Anything in the "Data" namespace of UserScripts that is of the format "IN_xxx" will be made
    /// available to be consumed by IronPython automatically as "xxx" regardless of which project
    /// it's in.
    /// Items need to have the "Parameter" attribute in order to be seen by the runtime environment.
    /// Items can have a signature like:
    /// <code>
    ///bool GetSomething<input list of types only the audience should know here>
    ///</code>
    ///OR
    ///<code>
    ///void WriteSomething<input list of types only the audience should know here>
    ///</code>
    /// These will be recognized as scriptable methods and made available.
    /// When hiding things from autocomplete, make sure to override the DisplayName property in the form:
    /// <code>[Parameter] public new string Name { get; set; }</code>
    /// </summary>
    /// <typeparam name="TType"></typeparam>
    public abstract class IN_Object<TType> : ScriptableObject where TType : class
    {
        protected IN_Object() { }

        protected IN_Object(TType obj)
        {
            Object = obj;
        }

        // This object exists as a convenience for extending existing actions in Quantum. An example might
        // be a script that would create a comparison but doesn't accept the ComparisonToy as a parameter.
        // The fully featured AddComparison command takes a parameter for the parent for the comparison, but then
        // returns the ComparisonToy. Lets say you want to set a baseline comparison, as opposed to running the original code.
        // You could just new up or otherwise get an IN_Comparison and set this optional Object so the consumer doesn't have to remember
        // the path of the Comparison, in case it doesn't exist in the root of the part.
        public TType Object { get; protected set; }
    }
}
