using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// The host's only door to the add-in store: finds the add-ins under a pipeline root, activates one
    /// through its pipeline, and shuts it down again.
    /// </summary>
    public static class HostAddInWrapper
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HostAddInWrapper));

        /// <summary>
        /// Rebuilds the store under the pipeline root and returns every add-in reachable as T.
        /// An unusable root gives an empty list.
        /// </summary>
        public static List<AddInInfo> InitializeStore<T>(string pipelineRoot)
        {
            try
            {
                foreach (var warning in AddInStore.Rebuild(pipelineRoot))
                    logger.Warn("AddInStore: " + warning);
                return AddInStore.FindAddIns(typeof(T), pipelineRoot)
                    .Select(token => new AddInInfo { AddIn = token, FullName = token.AddInFullName, Name = token.Name, Version = token.Version })
                    .ToList();
            }
            catch (Exception ex)
            {
                logger.Error("Could not build the add-in store under " + pipelineRoot, ex);
                return new List<AddInInfo>();
            }
        }

        /// <summary>
        /// Activates the add-in behind a token from InitializeStore; null when the token is no token or activation fails.
        /// </summary>
        public static T LoadInstrumentAddIn<T>(object token, MafIsolation isolation) where T : class
        {
            if (!(token is AddInToken addInToken))
            {
                logger.Error("LoadInstrumentAddIn: not an add-in token: " + token);
                return null;
            }
            try
            {
                var level = isolation == MafIsolation.InPartialTrust ? AddInSecurityLevel.Internet : AddInSecurityLevel.FullTrust;
                return addInToken.Activate<T>(level);
            }
            catch (Exception ex)
            {
                logger.Error("Could not activate add-in " + addInToken.Name, ex);
                return null;
            }
        }

        /// <summary>
        /// Shuts the add-in behind a host view down; false when it was not loaded through the store.
        /// </summary>
        public static bool UnLoadInstrumentAddIn<T>(T addInView) where T : class
        {
            try
            {
                AddInController.GetAddInController(addInView).Shutdown();
                return true;
            }
            catch (Exception ex)
            {
                logger.Debug("UnLoadInstrumentAddIn failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Hands the isolation level and the host/add-in folders to the add-in (its dispatcher, exception
        /// hooks, assembly resolution and logging set-up).
        /// </summary>
        public static void EstablishIsolationSafeguards<T>(T addInView, MafIsolation isolation, string hostAssemblyDirectory, string addInAssemblyDirectory)
            where T : IGarsaliaMainHostView
        {
            addInView.InitializeIsolationSafeguards((int)isolation, hostAssemblyDirectory, addInAssemblyDirectory);
        }
    }
}
