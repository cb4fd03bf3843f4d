using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Core.Locale;
using Melmedex.Core.Commands;
using Melmedex.Study.IoC;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.Common.Helpers;
using Melmedex.Study.Core.PartManagement.Contracts;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Core.ExtensionMethods;
using _MeshingProcessState = Melmedex.Common.Interop.DortaVel._MeshingProcessState;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation
{
    /// <summary>
    ///   Management state engine class for each configuration for entities 
    /// </summary>
    public class AimMeshingStateEngine : IAimMeshingStateEngine
    {
        /// <summary>
        /// One wrapped engine per configuration id, created lazily by InitializeConfigurationState
        /// or SaveToFile and replaced wholesale by LoadFromFile.
        /// </summary>
        private readonly IDictionary<uint, IMeshingStateEngine> _configurationIdToMeshingStateEngine;
        /// <summary>
        /// Keyed by meshing context; a true value forces the reported configuration state to
        /// NeedsMeshed regardless of what the engine says.
        /// </summary>
        private readonly IDictionary<MeshingContext, bool> _entityRemovedFlags;
        /// <summary>
        /// Dirtied flags are only read by IsEntityDirtiedOrRemovedFlagSet; they do not affect the
        /// state returned by GetStateEngineConfigurationState.
        /// </summary>
        private readonly IDictionary<MeshingContext, bool> _entityDirtiedFlags;
        private IMeshingStateEngineInitializer _meshingStateEngineInitializer;

        /// <summary>
        /// Static, so it reflects the last constructed instance; every constructor resets it to
        /// false before reloading the tables.
        /// </summary>
        public static bool IsTranslationInitialized { get; private set; }

        /// <summary>
        /// Constructor. Initialize empty dictionaries.
        /// </summary>
        public AimMeshingStateEngine()
        {
            _configurationIdToMeshingStateEngine = new Dictionary<uint, IMeshingStateEngine>();
            _entityRemovedFlags = new Dictionary<MeshingContext, bool>();
            _entityDirtiedFlags = new Dictionary<MeshingContext, bool>();
            IsTranslationInitialized = false;
            // Throws UserReadableFailureException if either translation table fails to load, so
            // construction fails before the initializer is resolved.
            InitializeTranslations();
            _meshingStateEngineInitializer = AimDependencyResolver.Resolver.Resolve<IMeshingStateEngineInitializer>();
        }

        /// <summary>
        /// Initialize New MeshingState for given configuration
        /// </summary>
        /// <param name="configuration">Configuration</param>
        /// <param name="modelMeshId">ModelMesh ID</param>
        public void InitializeConfigurationState(IConfiguration configuration, uint modelMeshId)
        {
            // check if context is valid
            if (!configuration.TryGetMeshingContext(modelMeshId, out MeshingContext context))
            {
                // A configuration without a meshing context for this mesh id gets no engine and no
                // flags, so later calls for it return early or report Undefined.
                return;
            }

            // Create new MeshingStateEngine wrapper for given configuration if not created
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                _configurationIdToMeshingStateEngine.Add(configuration.Id, new MeshingStateEngine());
            }

            // Runs on every call, including for an engine that already exists; the engine itself
            // skips reattaching the part manager once it is initialized.
            _meshingStateEngineInitializer.Initialize(configuration, _configurationIdToMeshingStateEngine[configuration.Id], context);

            // Add entity dirtied flag
            if (!_entityDirtiedFlags.ContainsKey(context))
            {
                // Existing flags are kept, so reinitializing a context does not clear a pending
                // dirtied or removed mark.
                _entityDirtiedFlags.Add(context, false);
            }

            // Add entity removed flag
            if (!_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags.Add(context, false);
            }
        }

        /// <summary>
        /// Update mesh state by the given state for given context
        /// </summary>
        /// <param name="context">MeshingContext</param>
        /// <param name="state">Meshing state</param>
        public void UpdateConfigurationState(MeshingContext context, MeshingProcessState state)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return;
            }

            if (!_configurationIdToMeshingStateEngine[context.ConfigurationId].IsMeshStateDefined(context))
            {
                // Not-yet-defined states are silently ignored rather than stored for later.
                return; // Meshing state will be defined later on, just return now. MeshingStateEngine will take care of marking the meshing state to NeedsMeshed
            }

            var meshingState = GetMeshingState(context);
            if (meshingState is null)
            {
                return;
            }

            meshingState.SetConfigurationState(state);
        }

        /// <summary>
        /// Get Configuration mesh state for the given context
        /// </summary>
        /// <param name="context">MeshingContext</param>
        /// <returns>Mesh state for given context</returns>
        public MeshingProcessState GetStateEngineConfigurationState(MeshingContext context)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return MeshingProcessState.Undefined;
            }

            if (!_configurationIdToMeshingStateEngine[context.ConfigurationId].IsMeshStateDefined(context))
            {
                return MeshingProcessState.Undefined; // Meshing state will be defined later on, just return now. MeshingStateEngine will take care of marking the meshing state to NeedsMeshed
            }

            var meshingState = GetMeshingState(context);
            if (meshingState is null)
            {
                return MeshingProcessState.Undefined;
            }

            // local variable to hold removed flag value
            _entityRemovedFlags.TryGetValue(context, out bool entityRemovedFlag);
            // A pending removed flag overrides the engine's own state, so a part removal is
            // reported as NeedsMeshed even if the engine still says Meshed.
            return entityRemovedFlag ? MeshingProcessState.NeedsMeshed : meshingState.GetConfigurationState();
        }

        /// <summary>
        /// Get Configuration mesh state for the given context and given reference list
        /// </summary>
        /// <param name="context">MeshingContext</param>
        /// <param name="referencesToCheck">Reference list to be checked</param>
        /// <returns>Mesh state for given context and reference list</returns>
        public MeshingProcessState GetStateEngineConfigurationState(MeshingContext context, ICollection<uint> referencesToCheck)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return MeshingProcessState.Undefined;
            }

            if (!_configurationIdToMeshingStateEngine[context.ConfigurationId].IsMeshStateDefined(context))
            {
                return MeshingProcessState.Undefined; // Meshing state will be defined later on, just return now. MeshingStateEngine will take care of marking the meshing state to NeedsMeshed
            }

            var meshingState = GetMeshingState(context);
            if (meshingState is null)
            {
                return MeshingProcessState.Undefined;
            }

            // local variable to hold removed flag value
            _entityRemovedFlags.TryGetValue(context, out bool entityRemovedFlag);

            if (entityRemovedFlag)
            {
                return MeshingProcessState.NeedsMeshed;
            }

            // Unlike the overload without references, this never returns the engine's own state;
            // only Meshed or NeedsMeshed once the state is defined.
            return meshingState.IsEntityListMeshed(referencesToCheck) ? MeshingProcessState.Meshed : MeshingProcessState.NeedsMeshed;
        }

        /// <summary>
        /// Maps between GeneratedDataState and MeshingProcessState.
        /// </summary>
        /// <param name="context">The meshing context representing the configuration and mesh</param>
        /// <returns>Generated data state</returns>
        public WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context)
        {
            // NeedsMeshed maps to NeedsGenerated and Meshed to UpToDate; every other state,
            // Undefined among them, maps to WrappedGeneratedDataState_Undefined.
            return MapMeshingStateToGeneratedDataState((_MeshingProcessState)GetStateEngineConfigurationState(context));
        }

        /// <summary>
        /// Maps between GeneratedDataState and MeshingProcessState for given references.
        /// </summary>
        /// <param name="context">The meshing context representing the configuration and mesh</param>
        /// <param name="referencesToCheck">Reference list to be checked</param>
        /// <returns>Generated data state</returns>
        public WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context, ICollection<uint> referencesToCheck)
        {
            return MapMeshingStateToGeneratedDataState((_MeshingProcessState)GetStateEngineConfigurationState(context, referencesToCheck));
        }

        /// <summary>
        /// Get Meshing state for the given context
        /// </summary>
        /// <param name="context">MeshingContext</param>
        /// <returns>Meshing state for given context</returns>
        public IMeshingState GetMeshingState(MeshingContext context)
        {
            // Contexts with a zero configuration id or zero mesh id are treated as invalid and
            // yield null.
            if (!IsContextValid(context))
            {
                return null;
            }

            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return null;
            }

            return _configurationIdToMeshingStateEngine[context.ConfigurationId].GetMeshingState(context);
        }

        /// <summary>
        /// Delete meshing state of given context 
        /// </summary>
        /// <param name="context">MeshingContext</param>
        public void DeleteMeshingState(MeshingContext context)
        {
            if (!IsContextValid(context))
            {
                return;
            }

            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return;
            }

            // Flags are removed after the engine delete, and even if the engine had no defined
            // state for the context.
            _configurationIdToMeshingStateEngine[context.ConfigurationId].DeleteMeshingState(context);

            // Remove dirty flag if exist
            if (_entityDirtiedFlags.ContainsKey(context))
            {
                _entityDirtiedFlags.Remove(context);
            }

            // Remove entity removed flag if exist
            if (_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags.Remove(context);
            }
        }

        /// <summary>
        /// Update MeshingState with new MeshingContext
        /// </summary>
        /// <param name="currentMeshContext">Current MeshingContext</param>
        /// <param name="newMeshContext">New MeshingContext</param>
        public void UpdateMeshingContext(MeshingContext currentMeshContext, MeshingContext newMeshContext)
        {
            // Without an engine for the old context's configuration nothing is moved, so flags
            // stay keyed by the old context.
            if (!_configurationIdToMeshingStateEngine.ContainsKey(currentMeshContext.ConfigurationId))
            {
                return;
            }

            // The engine skips the rename if the old context has no defined state, but the flags
            // below are still moved.
            _configurationIdToMeshingStateEngine[currentMeshContext.ConfigurationId].UpdateMeshingContext(currentMeshContext, newMeshContext);

            // Move dictionary entry from current to new context. If there are any entry, move it to new context
            if (_entityRemovedFlags.TryGetValue(currentMeshContext, out bool entityRemovedFlag))
            {
                // Remove current context key
                _entityRemovedFlags.Remove(currentMeshContext);
            }

            // Add newly generated context
            _entityRemovedFlags[newMeshContext] = entityRemovedFlag;

            // A missing old entry leaves the out value false, so the new context always ends up
            // with an entry, false by default.
            if (_entityDirtiedFlags.TryGetValue(currentMeshContext, out bool entityDirtiedFlag))
            {
                // Remove current context key
                _entityDirtiedFlags.Remove(currentMeshContext);
            }

            // Add newly generated context
            _entityDirtiedFlags[newMeshContext] = entityDirtiedFlag;
        }

        /// <summary>
        /// Insert entity removed flag
        /// </summary>
        /// <param name="context">Meshing context</param>
        public void InsertEntityRemovedFlag(MeshingContext context, bool setFlag)
        {
            // Adds the key if absent, unlike ClearEntityRemovedFlag which only touches existing
            // keys.
            _entityRemovedFlags[context] = setFlag;
        }

        /// <summary>
        /// Insert entity dirtied flag
        /// </summary>
        /// <param name="context">Meshing context</param>
        public void InsertEntityDirtiedFlag(MeshingContext context, bool setFlag)
        {
            _entityDirtiedFlags[context] = setFlag;
        }


        /// <summary>
        /// Clear entity removed flags of given context
        /// </summary>
        /// <param name="context">Meshing context</param>
        public void ClearEntityRemovedFlag(MeshingContext context)
        {
            // Only existing keys are reset, so clearing never creates a flag entry.
            if (_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags[context] = false;
            }
        }

        /// <summary>
        /// Clear entity dirtied flags of given context
        /// </summary>
        /// <param name="context">Meshing context</param>
        public void ClearEntityDirtiedFlag(MeshingContext context)
        {
            if (_entityDirtiedFlags.ContainsKey(context))
            {
                _entityDirtiedFlags[context] = false;
            }
        }

        /// <summary>
        /// Clear entity dirtied and removed flags of given context.
        /// </summary>
        public void ClearEntityDirtiedAndRemovedFlags(MeshingContext context)
        {
            ClearEntityRemovedFlag(context);
            ClearEntityDirtiedFlag(context);
        }

        /// <summary>
        /// Update dirty flags from configurations to flags
        /// </summary>
        public void UpdateDirtyFlags(IConfiguration configuration)
        {
            // A dirty component marks every context of this configuration as removed, not as
            // dirtied, which forces NeedsMeshed in the state queries.
            if (AreAnyConfigurationComponentsDirty(configuration.ConfigurationComponents))
            {
                InsertEntityRemovedFlag(configuration, true);
            }
        }

        /// <summary>
        /// Check if dirtied flag set for given key.
        /// </summary>
        /// <param name="context">The context object.</param>
        public bool IsEntityDirtiedOrRemovedFlagSet(MeshingContext context)
        {
            // local variable to hold dirtied flag value
            _entityDirtiedFlags.TryGetValue(context, out bool entityDirtiedFlag);

            if (entityDirtiedFlag)
            {
                return true;
            }

            _entityRemovedFlags.TryGetValue(context, out bool entityRemovedFlag);

            return entityRemovedFlag;
        }

        /// <summary>
        /// Collects generated meshing messages on a given context 
        /// </summary>
        /// <param name="context">The context object</param>
        /// <returns>Collection of meshing feedback messages</returns>
        public IEnumerable<MeshingMessageInformation> CollectFeedbackMessagesFromMesher(MeshingContext context)
        {
            // Not initialized for a given context?
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                // Returns null when the configuration is unknown, but the engine returns an empty
                // sequence when the state is undefined; callers must handle both.
                return null;
            }

            return _configurationIdToMeshingStateEngine[context.ConfigurationId].CollectFeedbackMessagesFromMesher(context);
        }

        public void ClearFeedbackMessages(MeshingContext context)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return;
            }

            _configurationIdToMeshingStateEngine[context.ConfigurationId].ClearFeedbackMessages(context);
        }

        /// <summary>
        /// Receives an update topology state request for given id list and desired state.
        /// </summary>
        /// <param name="context">The context object</param>
        /// <param name="referenceIds">A collection of reference ids to set the state</param>
        /// <param name="meshState">Mesh state</param>
        public void UpdateTopologyState(MeshingContext context, ICollection<ulong> referenceIds, MeshingProcessState meshState)
        {
            // Not initialized for a given context?
            if (!_configurationIdToMeshingStateEngine.ContainsKey(context.ConfigurationId))
            {
                return;
            }

            // Need to inform meshing state engine for any topology modification coming from driver side ex: GetTopologyState, EvaluateOutputState and DriverContext boolean changes
            if (!_configurationIdToMeshingStateEngine[context.ConfigurationId].IsMeshStateDefined(context))
            {
                return; // Meshing state will be defined later on, just return now. MeshingStateEngine will take care of marking the meshing state to NeedsMeshed
            }

            var meshingState = GetMeshingState(context);
            if (meshingState is null)
            {
                // Unlike the other state methods, a defined but unreadable state throws here
                // instead of being ignored.
                throw new InvalidOperationException("Not able to get meshing state interface.");
            }

            foreach (var id in referenceIds)
            {
                // States other than the five listed are ignored for every id; an empty id list
                // changes nothing.
                switch (meshState)
                {
                    case MeshingProcessState.Meshed:
                        meshingState.SetMeshed(id);
                        break;
                    case MeshingProcessState.NeedsMeshed:
                        meshingState.SetNeedsMeshed(id);
                        break;
                    case MeshingProcessState.Suppressed:
                        meshingState.SetSuppressed(id);
                        break;
                    case MeshingProcessState.Unsuppressed:
                        meshingState.SetUnSuppressed(id);
                        break;
                    case MeshingProcessState.NeedsConnected:
                        meshingState.SetNeedsConnected(id);
                        break;
                }
            }
        }

        /// <summary>
        /// Update configuration mesh state. Called by model manager every time when update model management is done.
        /// to keep the statuses of mesh state engine and model manager in sync
        /// </summary>
        public void UpdateConfigurationMeshingStates(IConfiguration configuration)
        {
            // Not initialized?
            if (configuration is null)
            {
                return;
            }

            // Not initialized?
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                return;
            }

            var meshingStateEngine = _configurationIdToMeshingStateEngine[configuration.Id];
            // The dictionary never stores null through this class, so this guards only against
            // values added elsewhere.
            if (meshingStateEngine is null)
            {
                return;
            }

            // Refresh returns true when any meshing context of the configuration is suppressed,
            // which is treated like a removal.
            if (meshingStateEngine.Refresh(configuration))
            {
                InsertEntityRemovedFlag(configuration, true);
            }

            // Update configuration dirty flags to component management flags
            UpdateDirtyFlags(configuration);
        }

        public void SetConfigurationToNeedsMeshed(IConfiguration configuration)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                return;
            }

            _configurationIdToMeshingStateEngine[configuration.Id].SetConfigurationToNeedsMeshed(configuration);
        }

        public void SetReferenceToNeedsMeshed(uint partReferenceId, IConfiguration configuration)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                return;
            }

            _configurationIdToMeshingStateEngine[configuration.Id].SetReferenceToNeedsMeshed(partReferenceId, configuration);
        }

        public void SetReferencesToNeedsMeshed(ICollection<uint> referenceIds, IConfiguration configuration)
        {
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                return;
            }

            _configurationIdToMeshingStateEngine[configuration.Id].SetReferencesToNeedsMeshed(referenceIds, configuration);
        }

        public void SaveToFile(string filePath, IConfiguration configuration)
        {
            if (configuration is null)
            {
                return;
            }

            // Saving creates an engine for an unknown configuration so a file is written even
            // before initialization.
            if (!_configurationIdToMeshingStateEngine.ContainsKey(configuration.Id))
            {
                _configurationIdToMeshingStateEngine.Add(configuration.Id, new MeshingStateEngine());
            }
            _configurationIdToMeshingStateEngine[configuration.Id].SaveToFile(filePath, configuration);
        }

        /// <summary>
        /// Load MeshingState data from file
        /// </summary>
        /// <param name="filePath">File full path where MesingState is stored.</param>
        /// <param name="modelManagement">Model management</param>
        /// <param name="configuration">Configuration</param>
        public void LoadFromFile(string filePath, IModelManagement modelManagement, IConfiguration configuration)
        {
            // Create a new Meshing State Engine to replace any existing Meshing State Engine.
            MeshingStateEngine meshingStateEngine = new MeshingStateEngine();

            // A null path leaves the existing engine in place; the fresh engine is only installed
            // after the loader returns.
            if (filePath is not null)
            {
                var loader = AimDependencyResolver.Resolver.Resolve<IMeshingStateEngineLoader>();
                // If the loader throws, the old engine stays registered.
                loader.LoadFromFile(filePath, meshingStateEngine, modelManagement, configuration);

                _configurationIdToMeshingStateEngine[configuration.Id] = meshingStateEngine;
            }
        }

        /// <summary>
        /// Only the passed engine is reset; the engines held in this instance are untouched, and
        /// null does nothing.
        /// </summary>
        public void Reset(IMeshingStateEngine meshingStateEngine = null)
        {
            if (meshingStateEngine is null)
            {
                return;
            }

            meshingStateEngine.IsPartManagerInitialized = false;
        }

        public void Clear()
        {
            // Only engines are dropped; removed and dirtied flags remain and apply again if the
            // same contexts are reinitialized.
            _configurationIdToMeshingStateEngine.Clear();
        }

        #region Private Methods

        private bool IsContextValid(MeshingContext context)
        {
            return context.ConfigurationId != 0 && context.MeshId != 0;
        }

        /// <summary>
        /// Takes the interop enum; MeshingProcessState values passed in are cast by number by the
        /// callers.
        /// </summary>
        private static WrappedGeneratedDataState MapMeshingStateToGeneratedDataState(_MeshingProcessState state)
        {
            switch (state)
            {
                case _MeshingProcessState.MeshingProcessState_NEED_MESHED:
                    return WrappedGeneratedDataState.WrappedGeneratedDataState_NeedsGenerated;
                case _MeshingProcessState.MeshingProcessState_Meshed:
                    return WrappedGeneratedDataState.WrappedGeneratedDataState_UpToDate;
                default:
                    return WrappedGeneratedDataState.WrappedGeneratedDataState_Undefined;
            }
        }

        /// <summary>
        /// Iterate through configuration components to see any dirty flag set
        /// </summary>
        /// <param name="components">Configuration components</param>
        private bool AreAnyConfigurationComponentsDirty(ICollection<IConfigurationComponent> components)
        {
            if (components is null)
            {
                return false;
            }

            // Reached only when no component in this list is dirty; a dirty sub component is
            // remembered and the loop continues until the end.
            bool isSubComponentDirty = false;

            // Check all components including sub components
            foreach (IConfigurationComponent component in components)
            {
                if (component.IsDirty)
                {
                    // Found one. No need to check further
                    return true;
                }

                // Check sub components, if any
                if (AreAnyConfigurationComponentsDirty(component.ConfigurationComponents))
                {
                    isSubComponentDirty = true;
                }
            }

            return isSubComponentDirty;
        }

        /// <summary>
        /// Insert entity removed flag
        /// </summary>
        /// <param name="configuration">Configuration object</param>
        /// <param name="setFlag">Status</param>
        private void InsertEntityRemovedFlag(IConfiguration configuration, bool setFlag)
        {
            // ToList copies the matching keys first, because assigning through the indexer while
            // enumerating the Keys view would invalidate the enumerator.
            foreach (MeshingContext key in _entityRemovedFlags.Keys.Where(key => key.ConfigurationId == configuration.Id).ToList())
            {
                _entityRemovedFlags[key] = setFlag;
            }
        }

        private void InitializeTranslations()
        {
            try
            {
                DirectoryHelper.LoadTranslation(DirectoryHelper.GetTranslationPath("Melmedex.Study.Services.MeshingProgress.ts"));
                DirectoryHelper.LoadTranslation(DirectoryHelper.GetTranslationPath("Melmedex.Study.Services.MeshingFeedback.ts"));
            }
            catch (Exception ex)
            {
                // The original exception is reduced to its message appended after a newline.
                throw new UserReadableFailureException(Message.Format("Failed to load the Meshing translation tables.") + "\n" + ex.Message);
            }

            IsTranslationInitialized = true;
        }
        #endregion
    }
}
