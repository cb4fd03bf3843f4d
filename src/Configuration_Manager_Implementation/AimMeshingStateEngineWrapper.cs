using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.Common.Helpers;
using Melmedex.Study.Core.ExtensionMethods;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.IoC;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using MeshingState = Melmedex.Study.Meshing.DortaVel.Contracts.Enums.MeshingProcessState;
using WBConfigMgr = Melmedex.Common.Interop.WBConfigMgr;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation
{
    using DortaVel = Melmedex.Common.Interop.DortaVel;

    /// <summary>
    /// This is the meshing state engine.
    /// </summary>
    public class AimMeshingStateEngineWrapper : IAimMeshingStateEngine, IMeshingStateEngine
    {
        /// <summary>
        /// Load the .ts files so that our messages will have the correct language translations
        /// </summary>
        private void InitializeTranslations()
        {
            try
            {
                // Both translation tables must load before the flag below is set; a failure in
                // either leaves IsTranslationInitialized false and surfaces as a user-readable
                // failure that carries the inner message.
                var progressTranslationPath = DirectoryHelper.GetTranslationPath(@"Melmedex.Study.Services.MeshingProgress.ts");
                DirectoryHelper.LoadTranslation(progressTranslationPath);
                var feedbackTranslationPath = DirectoryHelper.GetTranslationPath(@"Melmedex.Study.Services.MeshingFeedback.ts");
                DirectoryHelper.LoadTranslation(feedbackTranslationPath);
            }
            catch (Exception ex)
            {
                throw new Melmedex.Core.Commands.UserReadableFailureException(Melmedex.Core.Locale.Message.Format("Failed to load the Meshing translation tables.") + "\n" + ex.Message);
            }
            // The flag is static, so it is shared by every instance, and it is only set once both
            // loads succeed.
            IsTranslationInitialized = true;
        }
        public AimMeshingStateEngineWrapper()
        {
            // The native engine is created here and is never replaced. The null checks on it
            // elsewhere therefore guard nothing this constructor can produce.
            _iMeshingStateEngine = new DortaVel.MeshingStateEngine();
            _entityRemovedFlags = new Dictionary<MeshingContext, bool>();
            _entityDirtiedFlags = new Dictionary<MeshingContext, bool>();

            IsTranslationInitialized = false;
            // Translations load before the initializer is resolved, so a missing translation table
            // stops construction before any dependency lookup.
            InitializeTranslations();
            _meshingStateEngineInitializer = AimDependencyResolver.Resolver.Resolve<IMeshingStateEngineInitializer>();
        }

        #region Interface IMeshingStateEngine
        public static bool IsTranslationInitialized { get; private set; }

        /// <summary>
        /// Determine if context is valid
        /// </summary>
        /// <param name="context">The context to check</param>
        /// <returns>true if neither the configuration id nor the mesh id equals 0</returns>
        private bool IsContextValid(MeshingContext context)
        {
            // Zero in either id marks an unset context. Every public query goes through this check
            // before touching the native engine, so a zeroed context never reaches native code.
            return context.ConfigurationId != 0 && context.MeshId != 0;
        }

        /// <summary>
        /// Initialize the configuration state of the meshing state engine.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="modelMeshId">The model mesh id.</param>
        public void InitializeConfigurationState(IConfiguration configuration, uint modelMeshId)
        {
            // A configuration with no context for this mesh id is skipped silently, with no flags
            // added and no native state created.
            if (!configuration.TryGetMeshingContext(modelMeshId, out MeshingContext context))
            { 
                return;
            }
            // The initializer runs before the flags are seeded, so if it throws, the context never
            // gets flag entries.
            _meshingStateEngineInitializer.Initialize(configuration, this, context);

            // Existing flags are kept, so calling this again for the same context does not reset a
            // pending removed or dirtied state.
            if (!_entityDirtiedFlags.ContainsKey(context))
            {
                _entityDirtiedFlags.Add(context, false);
            }

            if (!_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags.Add(context, false);
            }
        }

        public void UpdateConfigurationState(MeshingContext context, MeshingState state)
        {
            if (!IsMeshStateDefined(context))
            {
                return;
            }

            var meshingState = _iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context));
            meshingState?.SetConfigurationState(DortaVelWrapperFactory.Convert(state));
        }

        /// <summary>
        /// Get the configuration state
        /// </summary>
        /// <returns>
        /// MeshingState determined by the following map:<para/>
        /// IMeshingState.NEEDS_MESHED, need to update mesh<para/>
        /// IMeshingState.MESHED, mesh is up to date<para/>
        /// IMeshingState.FAILED_MESHING, there was a problem meshing the model in the past<para/>
        /// IMeshingState.FAILED_MESHING_UPDATE, there was a problem updating the mesh in the past<para/>
        /// </returns>
        public MeshingState GetStateEngineConfigurationState(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return MeshingState.FailedMeshing;
            }
            var meshingState = GetMeshingState(context);
            if (meshingState == null)
            {
                return MeshingState.FailedMeshing;
            }
            // A removed flag overrides whatever the native engine reports, so a context the engine
            // calls Meshed still reads NeedsMeshed until the flag is cleared.
            if (_entityRemovedFlags.TryGetValue(context, out var isRemoved) && isRemoved)
            {
                return MeshingState.NeedsMeshed;
            }
            return meshingState.GetConfigurationState();
        }

        /// <summary>
        /// This is the same as the overload above, but instead of the configuration-wide state it
        /// only reports Meshed when every listed reference is meshed. An undefined or null state
        /// still maps to FailedMeshing.
        /// </summary>
        public MeshingState GetStateEngineConfigurationState(MeshingContext context, ICollection<uint> referencesToCheck)
        {
            if (!IsMeshStateDefined(context)) //invalid context or no mesh state defined
            {
                return MeshingState.FailedMeshing;
            }
            var meshingState = GetMeshingState(context);
            if (meshingState == null)
            {
                return MeshingState.FailedMeshing;
            }

            if (_entityRemovedFlags.TryGetValue(context, out var isRemoved) && isRemoved)
            {
                return MeshingState.NeedsMeshed;
            }

            if (meshingState.IsEntityListMeshed(referencesToCheck))
            {
                return MeshingState.Meshed;
            }

            return MeshingState.NeedsMeshed;
        }

        public WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context)
        {
            // The cast relies on the managed and native enums sharing numeric values. Any state
            // other than Meshed or NeedsMeshed, including FailedMeshing, maps to Unknown.
            return MapMeshingStateToGeneratedDataState((DortaVel._MeshingProcessState)GetStateEngineConfigurationState(context));
        }

        public WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context, ICollection<uint> referencesToCheck)
        {
            return MapMeshingStateToGeneratedDataState((DortaVel._MeshingProcessState)GetStateEngineConfigurationState(context, referencesToCheck));
        }

        public IMeshingState GetMeshingState(MeshingContext context)
        {
            if (!IsContextValid(context))
            {
                return null;
            }
            return DortaVelWrapperFactory.Convert(_iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context)));
        }

        public void DeleteMeshingState(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return;
            }
            // The native state is deleted first, then both flag entries are dropped, so a later
            // InitializeConfigurationState starts the context with both flags false.
            _iMeshingStateEngine.DeleteMeshingState(DortaVelWrapperFactory.Convert(context));
            if (_entityDirtiedFlags.ContainsKey(context))
            {
                _entityDirtiedFlags.Remove(context);

            }
            if (_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags.Remove(context);
            }
        }

        /// <summary>
        /// Update the context altered by the meshing state engine with a new context.
        /// </summary>
        /// <param name="currentMeshContext">The existing context of a mesh in the meshing state engine.</param>
        /// <param name="newMeshContext">The new mesh context to use for referendcing the mesh.</param>
        public void UpdateMeshingContext(MeshingContext currentMeshContext, MeshingContext newMeshContext)
        {
            if (!IsMeshStateDefined(currentMeshContext))
            {
                return;
            }
            _iMeshingStateEngine.UpdateMeshingContext(DortaVelWrapperFactory.Convert(currentMeshContext), DortaVelWrapperFactory.Convert(newMeshContext));
            // TryGetValue leaves the flag false when no entry exists. The new context therefore
            // always gets both entries, defaulting to false, even if the old one had none.
            if (_entityRemovedFlags.TryGetValue(currentMeshContext, out var entityRemovedFlag))
            {
                _entityRemovedFlags.Remove(currentMeshContext);
            }
            _entityRemovedFlags[newMeshContext] = entityRemovedFlag;
            if (_entityDirtiedFlags.TryGetValue(currentMeshContext, out var entityDirtiedFlag))
            {
                _entityDirtiedFlags.Remove(currentMeshContext);
            }
            _entityDirtiedFlags[newMeshContext] = entityDirtiedFlag;
        }

        /// <summary>
        /// Insert if an entity removed flag in the meshing context.
        /// </summary>
        /// <param name="context">The meshing context to set the flag</param>
        /// <param name="setFlag">true if we want to set the flag; false otherwise.</param>
        public void InsertEntityRemovedFlag(MeshingContext context, bool setFlag)
        {
            // This adds the key if it is missing, unlike the Clear methods, which only change
            // entries that already exist.
            _entityRemovedFlags[context] = setFlag;
        }

        /// <summary>
        /// Insert an entity dirtied flag in the meshing context.
        /// </summary>
        /// <param name="context">The meshing context to set the flag</param>
        /// <param name="setFlag">true if we want to set the flag; false otherwise.</param>
        public void InsertEntityDirtiedFlag(MeshingContext context, bool setFlag)
        {
            /*
             * If the part manager regenerates the data it calls the entity removed event
             * but not the entity dirtied event. Thus:
             * 1. If part manager regenerates their data, the mesh state engine should be Removed.
             * 2. If accessStudy.UpdateAllPoints is called, the maintenance tasks command is updated,
             * call task.defaultTask.Process becomes stale, consequently, the mesh state engine should be Dirtied.
             * 
             * There are cases where the mesh state engine is Removed and then it will be Dirtied.
             * The mesh state engine should be Removed not Dirtied if all the flags are True (issue DEVTIME-9820)
             * The fix is to clear the entityRemovedFlag when calling InsertEntityDirtiedFlag
             */
            if (_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags[context] = false;
            }
            _entityDirtiedFlags[context] = setFlag;
        }

        /// <summary>
        /// Clear the removed entity flag of the meshing context.
        /// </summary>
        /// <param name="context">The meshing context of the flag to clear.</param>
        /// <remarks>
        /// Sets the flag to false.
        /// </remarks>
        public void ClearEntityRemovedFlag(MeshingContext context)
        {
            if (_entityRemovedFlags.ContainsKey(context))
            {
                _entityRemovedFlags[context] = false;
            }
        }

        /// <summary>
        /// Clear the dirtied entity flag of the meshing context.
        /// </summary>
        /// <param name="context">The meshing context of the flag to clear.</param>
        /// <remarks>
        /// Sets the flag to false.
        /// </remarks>
        public void ClearEntityDirtiedFlag(MeshingContext context)
        {
            if (_entityDirtiedFlags.ContainsKey(context))
            {
                _entityDirtiedFlags[context] = false;
            }
        }

        public void ClearEntityDirtiedAndRemovedFlags(MeshingContext context)
        {
            ClearEntityRemovedFlag(context);
            ClearEntityDirtiedFlag(context);
        }

        /// <summary>
        /// Update flags of the mesh state engine.
        /// </summary>
        /// <remarks>
        /// If any configuration component is dirty, the mesh state engine removed flag is set to true
        /// </remarks>
        public void UpdateDirtyFlags(IConfiguration configuration)
        {
            // The removed flag is set for every context of the configuration, not the dirtied
            // flag, so any dirty component anywhere in the tree forces NeedsMeshed.
            if (AreAnyConfigurationComponentsDirty(configuration.ConfigurationComponents))
            {
                InsertEntityRemovedFlag(configuration, true);
            }
        }

        /// <summary>
        /// Check if the meshing context has entity dirtied or remmoved flags that are true.
        /// </summary>
        /// <param name="context">The meshing context of the flags to check.</param>
        /// <returns>True if either of the flags are true.</returns>
        public bool IsEntityDirtiedOrRemovedFlagSet(MeshingContext context)
        {
            if (_entityDirtiedFlags.TryGetValue(context, out var isDirty) && isDirty)
            {
                return true;
            }
            return _entityRemovedFlags.TryGetValue(context, out var isRemoved) && isRemoved;
        }
        /// <summary>
        /// Retrieve feedback messages out of the meshing state engine.
        /// </summary>
        /// <returns>
        /// A collection of meshing message summaries that have feedback information from the meshing process.
        /// </returns>
        public IEnumerable<MeshingMessageInformation> CollectFeedbackMessagesFromMesher(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }

            var meshingState = _iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context));
            if (meshingState == null)
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }
            var numMessages = meshingState.GetNumberofMessageInfo();
            if (numMessages == 0)
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }
            HashSet<MeshingMessageInformation> messageInfoList = new HashSet<MeshingMessageInformation>();
            // Native message indices are 1-based, so with 3 messages the loop reads indices 1, 2
            // and 3. The HashSet drops duplicate messages, so fewer entries than numMessages may
            // come back.
            for (uint messageIndex = 1; messageIndex <= numMessages; ++messageIndex)
            {
                messageInfoList.Add(DortaVelWrapperFactory.Convert(meshingState.GetMessageInfoByIndex(messageIndex)));
            }
            return messageInfoList;
        }

        /// <summary>
        /// Clear all of the messages from the meshing state engine.
        /// </summary>
        public void ClearFeedbackMessages(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return;
            }
            var meshingState = _iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context));
            meshingState?.ClearMessageInfo();
        }

        /// <summary>
        /// Send a request to the meshing state engine to update Meshing State Engine States in the model manager.
        /// </summary>
        public bool Refresh(IConfiguration configuration)
        {
            return _iMeshingStateEngine.Refresh(configuration.Id);
        }
        /// <summary>
        /// Give topology an indication of what entities should be meshed.
        /// </summary>
        /// <param name="context">The mesh context.</param>
        /// <param name="referenceIds">The reference IDs that should be updated.</param>
        /// <param name="meshState">The meshing state the given reference IDs should update to.</param>
        /// <exception cref="InvalidOperationException"> Thrown when the MeshInterface could not be obtained from the meshing state engine. </exception>
        public void UpdateTopologyState(MeshingContext context, ICollection<ulong> referenceIds, MeshingState meshState)
        {
            if (!IsMeshStateDefined(context))
            {
                return;
            }
            var meshingState = GetMeshingState(context);
            if (meshingState == null)
            {
                // Unlike the other methods, a defined state that cannot be fetched is treated as
                // an error here rather than ignored.
                throw new InvalidOperationException("Not able to get meshing state interface.");
            }

            foreach (var id in referenceIds)
            {
                // Any other state, such as FailedMeshing, falls through the switch and leaves
                // every reference unchanged.
                switch (meshState)
                {
                    case MeshingState.Meshed:
                        meshingState.SetMeshed(id);
                        break;
                    case MeshingState.NeedsMeshed:
                        meshingState.SetNeedsMeshed(id);
                        break;
                    case MeshingState.Suppressed:
                        meshingState.SetSuppressed(id);
                        break;
                    case MeshingState.UnSuppressed:
                        meshingState.SetUnSuppressed(id);
                        break;
                    case MeshingState.NeedsConnected:
                        meshingState.SetNeedsConnected(id);
                        break;
                }
            }
        }

        /// <summary>
        /// Update the meshing states in a configuration
        /// </summary>
        /// <param name="configuration">The configuration</param>
        /// <remarks>
        /// Should update meshing state engine, the cad configurations, and the cad geometries/parts.
        /// </remarks>
        public void UpdateConfigurationMeshingStates(IConfiguration configuration)
        {
            if (_iMeshingStateEngine == null || configuration == null)
            {
                return;
            }
            // A true result from Refresh is taken as a sign that something changed, so every
            // context of the configuration is marked removed. The dirty-component check then runs
            // regardless of that result.
            if (_iMeshingStateEngine.Refresh(configuration.Id))
            {
                InsertEntityRemovedFlag(configuration, true);
            }
            UpdateDirtyFlags(configuration);
        }

        /// <summary>
        /// Set all meshing states in a configuration to TransactionState::NeedsMeshed
        /// </summary>
        /// <param name="configuration">The configuration of the parts to update</param>
        /// <remarks>
        /// Setting a transaction state as NeedsMeshed sets a meshing state as NeedsMeshed.
        /// Setting a transaction state as Regenerated has no effect on the mehis state engine.
        /// </remarks>
        public void SetConfigurationToNeedsMeshed(IConfiguration configuration)
        {
            if (_iMeshingStateEngine == null)
            {
                return;
            }
            _iMeshingStateEngine.SetConfigurationToNeedsMeshed(configuration.Id);
        }
        /// <summary>
        /// Set the specified references to needs mehsed.
        /// </summary>
        /// <param name="referenceIds">The ids of the references.</param>
        /// <param name="configuration">The configuration of the references</param>
        public void SetReferencesToNeedsMeshed(ICollection<uint> referenceIds, IConfiguration configuration)
        {
            // Unlike SetConfigurationToNeedsMeshed, the configuration argument is not used here;
            // the references alone select what is marked.
            _iMeshingStateEngine.SetReferenceListToNeedsMeshed(AnsCoreObjectsWrapperFactory.CreateInstance(referenceIds));
        }
        /// <summary>
        /// Set the specified reference to needs mehsed.
        /// </summary>
        /// <param name="partReferenceId">The id of the reference.</param>
        /// <param name="configuration">The configuration of the reference</param>
        public void SetReferenceToNeedsMeshed(uint partReferenceId, IConfiguration configuration)
        {
            _iMeshingStateEngine.SetReferenceToNeedsMeshed(partReferenceId);
        }

        /// <summary>
        /// Save the data model content to the specified file
        /// </summary>
        /// <param name="fileName">File name of the source file</param>
        /// <param name="configuration">Configuration</param>
        public void SaveToFile(string fileName, IConfiguration configuration)
        {
            if (fileName != null && _iMeshingStateEngine != null)
            {
                _iMeshingStateEngine.SaveToFile(fileName);
            }
        }

        /// <summary>
        /// Resume the data model content from the specified file
        /// </summary>
        /// <param name="filePath">File name of the source file</param>
        /// <param name="modelManagement">Model management</param>
        /// <param name="configuration">Configuration</param>
        public void LoadFromFile(string filePath, IModelManagement modelManagement, IConfiguration configuration)
        {
            if (filePath != null && _iMeshingStateEngine != null)
            {
                var meshingStateEngineLoader = AimDependencyResolver.Resolver.Resolve<IMeshingStateEngineLoader>();
                meshingStateEngineLoader.LoadFromFile(filePath, this, modelManagement, configuration);
            }
        }

        /// <summary>
        /// Clear meshing state engine
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Initialize the mesh state engine
        /// </summary>
        /// <param name="configuration">The configuration</param>
        /// <exception cref="ApplicationException"> Thrown when the specific managers were not initialized properly. </exception>
        /// <remarks>
        /// Only call this function once
        /// </remarks>
        public void InitializeModelFromConfigurationManager(IConfiguration configuration)
        {
            ConfigurationWrapper configurationWrapper = configuration as ConfigurationWrapper;
            if (configurationWrapper == null)
            {
                throw new ApplicationException("This instance of the Meshing State Engine targets the Configuration Manager during initialization");
            }
            // Each manager is attached only once per initialization cycle, so repeated calls after
            // success do nothing until Reset clears the flags.
            if (!IsReferenceManagerInitialized)
            {
                ReferenceManagerWrapper referenceManager = configurationWrapper.ReferenceManager as ReferenceManagerWrapper;
                if (referenceManager == null)
                {
                    throw new ApplicationException("Reference Manager is not valid while initializing the Meshing State Engine");
                }
                _iMeshingStateEngine.ReferenceManager = referenceManager.ReferenceManager;
                IsReferenceManagerInitialized = true;
            }

            if (!IsConfigurationManagerInitialized)
            {
                WBConfigMgr.IWBConfigurationMgr configurationManager = configurationWrapper.WbConfigurationManager;
                if (configurationManager == null)
                {
                    throw new ApplicationException("Configuration Manager is not valid while initializing the Meshing State Engine");
                }
                _iMeshingStateEngine.WBConfigurationMgr = configurationManager;
                IsConfigurationManagerInitialized = true;
            }
        }

        /// <summary>
        /// Initialize the mesh state engine
        /// </summary>
        /// <param name="configuration">The configuration</param>
        /// <remarks>
        /// Not supported by this instance, which targets the Configuration Manager
        /// </remarks>
        public void InitializeModelFromPartManager(IConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initialize the meshing state engine
        /// </summary>
        /// <param name="context">The meshing context to use.</param>
        public void InitializeMeshingState(MeshingContext context)
        {
            _iMeshingStateEngine.InitializeMeshingState(DortaVelWrapperFactory.Convert(context));
        }

        /// <summary>
        /// Check if a mesh state for the mesh_context is defined
        /// </summary>
        /// <param name="context">The meshing context to check.</param>
        /// <returns>True if the mesh state is defined</returns>
        public bool IsMeshStateDefined(MeshingContext context)
        {
            if (!IsContextValid(context))
            {
                return false;
            }
            return _iMeshingStateEngine.isMeshingStateDefined(DortaVelWrapperFactory.Convert(context));
        }

        /// <summary>
        /// Check if the AIM mesh state engine has been initialized with the original part manager or configuration manager
        /// </summary>
        public bool IsInitialized => (IsReferenceManagerInitialized && IsConfigurationManagerInitialized) || IsPartManagerInitialized;

        /// <summary>
        ///  Reset the current initialization
        /// </summary>
        /// <param name="meshingStateEngine">The meshing state engine to use for resetting.</param>
        public void Reset(IMeshingStateEngine meshingStateEngine = null)
        {
            // Only the flags are reset. The native engine keeps its managers until the next
            // initialize call reassigns them, and the argument is ignored.
            IsReferenceManagerInitialized = false;
            IsConfigurationManagerInitialized = false;
            IsPartManagerInitialized = false;
        }

        /// <summary>
        /// Resume the model content from the specified database file for CM only
        /// </summary>
        /// <param name="filePath">File name of the source file</param>
        /// <param name="referenceManager">Reference Manager</param>
        /// <param name="configurationManager">Configuration Manager</param>
        public void LoadFromFileForConfigurationManager(string filePath, object referenceManager, object configurationManager)
        {
            _iMeshingStateEngine.LoadFromFile(filePath, referenceManager, configurationManager);

            // After a load, initialization is inferred from the arguments: the configuration
            // manager counts as initialized only if it has an active configuration id above zero
            // and at least one configuration.
            IsReferenceManagerInitialized = referenceManager != null;

            if (configurationManager != null)
            {
                var wbConfigurationManager = configurationManager as WBConfigMgr.IWBConfigurationMgr;
                if (wbConfigurationManager != null)
                {
                    IsConfigurationManagerInitialized = wbConfigurationManager.ActiveConfiguration > 0
                                                         && wbConfigurationManager.Configurations.Count > 0;
                }
            }
        }

        /// <summary>
        /// Resume the data model content from the specified database file for PM only
        /// </summary>
        /// <param name="filePath">File name of the source file</param>
        /// <param name="partManager">Part Manager</param>
        /// <remarks>
        /// Not supported by this instance, which targets the Configuration Manager
        /// </remarks>
        public void LoadFromFileForPartManager(string filePath, object partManager)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Map an DortaVel indicator of the meshing state to an indicator of the present data.
        /// </summary>
        /// <param name="state">The DortaVel mesh state to map.</param>
        /// <returns>
        /// <b>MeshedData</b> for DortaVel.MeshState.MeshState_Meshed<para/>
        /// <b>NotMeshedData</b> for DortaVel.MeshState.MeshState_NeedsMeshed<para/>
        /// <b>Unknown</b> otherwise
        /// </returns>
        private static WrappedGeneratedDataState MapMeshingStateToGeneratedDataState(DortaVel._MeshingProcessState state)
        {
            switch (state)
            {
                case DortaVel._MeshingProcessState.MeshingProcessState_MESHED:
                    return WrappedGeneratedDataState.MeshedData;
                case DortaVel._MeshingProcessState.MeshingProcessState_NEED_MESHED:
                    return WrappedGeneratedDataState.NotMeshedData;
                default:
                    return WrappedGeneratedDataState.Unknown;
            }
        }

        /// <summary>
        /// Checks if any configuration components are dirty
        /// </summary>
        /// <returns>Whether or not any of the components or their subcomponents are dirty</returns>
        private bool AreAnyConfigurationComponentsDirty(ICollection<IConfigurationComponent> components)
        {
            if (components == null)
            {
                return false;
            }
            // A dirty component at any level returns at once. A dirty subtree only sets the flag,
            // so the loop keeps scanning later siblings before returning true.
            var subComponentIsDirty = false;
            foreach (var component in components)
            {
                if (component.IsDirty)
                {
                    return true;
                }
                if (AreAnyConfigurationComponentsDirty(component.ConfigurationComponents))
                {
                    subComponentIsDirty = true;
                }
            }
            return subComponentIsDirty;
        }

        /// <summary>
        /// Insert if an entity removed flag in the all the contexts of a configuration.
        /// </summary>
        /// <param name="configuration">The configuration whose meshing contexts get the flag</param>
        /// <param name="setFlag">true if we want to set the flag; false otherwise.</param>
        private void InsertEntityRemovedFlag(IConfiguration configuration, bool setFlag)
        {
            // The keys are copied with ToList because the loop writes back to the same dictionary,
            // which would break a live enumeration of its keys.
            var meshingContexts = _entityRemovedFlags.Keys.Where(key => key.ConfigurationId == configuration.Id).ToList();

            foreach (var context in meshingContexts)
            {
                _entityRemovedFlags[context] = setFlag;
            }
        }

        /// <summary>
        /// Indicates if the AIM mesh state engine has been initialized with the reference manager
        /// </summary>
        /// <remarks> Not applicable to Part Manager</remarks>
        private bool IsReferenceManagerInitialized { get; set; }

        /// <summary>
        /// Indicates if the AIM mesh state engine has been initialized with the configuration manager
        /// </summary>
        /// <remarks> Not applicable to Part Manager</remarks>
        private bool IsConfigurationManagerInitialized { get; set; }

        /// <summary>
        /// Indicates if the AIM mesh state engine has been initialized with the part manager
        /// </summary>
        /// <remarks> Not applicable to Configuration Manager</remarks>
        public bool IsPartManagerInitialized { get; set; }

        /// <summary>
        /// The meshing state engine initializer.
        /// </summary>
        private IMeshingStateEngineInitializer _meshingStateEngineInitializer;
        #endregion /Interface IMeshingStateEngine

        private readonly DortaVel.IMeshingStateEngine _iMeshingStateEngine;

        /// <summary>
        /// A collection of entity removed flags for each meshing context.
        /// </summary>
        /// <remarks>
        /// The key is the meshing context.
        /// The value is the entity removed flag corresponding to the meshing context.
        /// </remarks>
        private readonly IDictionary<MeshingContext, bool> _entityRemovedFlags;

        /// <summary>
        /// A collection of entity dirtied flags for each meshing context.
        /// </summary>
        /// <remarks>
        /// The key is the meshing context.
        /// The value is the entity dirtied flag corresponding to the meshing context.
        /// </remarks>
        private readonly IDictionary<MeshingContext, bool> _entityDirtiedFlags;
    }
}
