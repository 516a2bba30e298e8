using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using HarmonyLib;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// Mono's WindowsBase has DispatcherSynchronizationContext but every member throws NotImplementedException. The
    /// tracker add-ins (AlrinorTrackerAddIn, AlrinorATScannerAddIn) install one in Connect so that LMF raises its events on the add-in's dispatcher.
    /// Under Mono the members are filled in here as on .NET Framework: posts go to the dispatcher. On .NET Framework
    /// nothing is patched.
    /// </summary>
    internal static class MonoDispatcherShim
    {
        private static readonly ConditionalWeakTable<DispatcherSynchronizationContext, Dispatcher> Owners = new ConditionalWeakTable<DispatcherSynchronizationContext, Dispatcher>();

        private static readonly Lazy<bool> Applied = new Lazy<bool>(() =>
        {
            if (Type.GetType("Mono.Runtime") == null)
                return false;
            var t = typeof(DispatcherSynchronizationContext);
            var harmony = new Harmony("AlrinorAddIns.Tests");
            void Patch(MethodBase original, string prefix) =>
                harmony.Patch(original, prefix: new HarmonyMethod(typeof(MonoDispatcherShim).GetMethod(prefix, BindingFlags.NonPublic | BindingFlags.Static)));
            Patch(t.GetConstructor(new[] { typeof(Dispatcher) }), nameof(Construct));
            Patch(t.GetMethod(nameof(SynchronizationContext.CreateCopy)), nameof(CreateCopy));
            Patch(t.GetMethod(nameof(SynchronizationContext.Post)), nameof(Post));
            Patch(t.GetMethod(nameof(SynchronizationContext.Send)), nameof(Send));
            return true;
        });

        internal static void Ensure() => _ = Applied.Value;

        private static bool Construct(DispatcherSynchronizationContext __instance, Dispatcher dispatcher)
        {
            Owners.Add(__instance, dispatcher);
            return false;
        }

        private static bool CreateCopy(DispatcherSynchronizationContext __instance, ref SynchronizationContext __result)
        {
            __result = __instance;
            return false;
        }

        private static bool Post(DispatcherSynchronizationContext __instance, SendOrPostCallback d, object state)
        {
            Owners.GetValue(__instance, _ => Dispatcher.CurrentDispatcher).BeginInvoke(d, state);
            return false;
        }

        private static bool Send(DispatcherSynchronizationContext __instance, SendOrPostCallback d, object state)
        {
            Owners.GetValue(__instance, _ => Dispatcher.CurrentDispatcher).Invoke(d, state);
            return false;
        }
    }
}
