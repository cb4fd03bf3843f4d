/*
 * Wraps one native DortaVel meshing state engine, created in the constructor, and converts between
 * study-side contexts, ids and messages and their interop forms. AimMeshingStateEngine keeps one
 * instance per configuration id and forwards to it. A context whose ConfigurationId or MeshId is
 * zero counts as invalid and ends a call early. Most per-context calls first ask the native engine
 * whether a state is defined, and do nothing or return empty if it is not.
 * InitializeModelFromPartManager must attach the part manager before InitializeMeshingState runs,
 * which is the order MeshingStateEngineInitializer uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Common.Interop;
using Melmedex.Study.Core;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Interop = Melmedex.Common.Interop.DortaVel;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation
{
    /// <summary>
    /// The meshing state engine wrapper.
    /// </summary>
    public class MeshingStateEngine : IMeshingStateEngine
    {
        /// <summary>
        /// Native engine behind every call here; it is set once in the constructor and each wrapper
        /// owns its own.
        /// </summary>
        private readonly Interop.IMeshingStateEngine _iMeshingStateEngine;

        public MeshingStateEngine()
        {
            _iMeshingStateEngine = new Interop.MeshingStateEngine();
        }

        public void SetReferencesToNeedsMeshed(ICollection<uint> referenceIds, IConfiguration configuration)
        {
            // The uint ids are packed into a core-objects collection wrapper so the native engine
            // can take the whole list in one call.
            _iMeshingStateEngine.SetReferenceListToNeedsMeshed(AnsCoreObjectsWrapperFactory.CreateInstance(referenceIds));
        }

        public IEnumerable<MeshingMessageInformation> CollectFeedbackMessagesFromMesher(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }

            var meshingState = _iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context));
            if (meshingState is null)
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }

            // A count of zero returns an empty sequence without allocating the set.
            uint messageCount = meshingState.GetNumberofMessageInfo();
            if (messageCount == 0)
            {
                return Enumerable.Empty<MeshingMessageInformation>();
            }

            // Messages that compare equal are kept once, so the result can hold fewer items than
            // messageCount, and it carries no index order.
            HashSet<MeshingMessageInformation> messageInformationHashSet = new HashSet<MeshingMessageInformation>();
            // Get the messages from the current state
            for (uint i = 1; i <= messageCount; i++)
            {
                // The native message list is read with indices 1 through messageCount, so a count
                // of 3 fetches indices 1, 2 and 3.
                messageInformationHashSet.Add(DortaVelWrapperFactory.Convert(meshingState.GetMessageInfoByIndex(i)));
            }

            return messageInformationHashSet;
        }

        public void ClearFeedbackMessages(MeshingContext context)
        {
            if (!IsMeshStateDefined(context))
            {
                return;
            }

            var meshingState = _iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context));
            if (meshingState is null)
            {
                return;
            }

            meshingState.ClearMessageInfo();
        }

        /// <summary>
        /// Refresh all attributes in the configuration - configurations and models
        /// </summary>
        /// <param name="configuration">Configuration</param>
        /// <returns>true if any meshing context is in suppressed state</returns>
        public bool Refresh(IConfiguration configuration)
        {
            // Delegates to the native engine by configuration id. AimMeshingStateEngine sets the
            // removed flag on every context of that configuration when this returns true.
            return _iMeshingStateEngine.Refresh(configuration.Id);
        }

        public void InitializeModelFromPartManager(IConfiguration configuration)
        {
            // The flag keeps the native part manager from being attached more than once; Reset
            // clears it, so the next call attaches it again.
            if (!IsPartManagerInitialized)
            {
                // A part manager that is not the concrete PartManager, null included, has no
                // native handle to pass on, so this throws.
                if (!(configuration.PartManager is PartManager partManager))
                {
                    throw new ApplicationException("Part Manager is not valid while initializing Meshing State Engine");
                }

                _iMeshingStateEngine.PmPartMgr = partManager.PmPartMgr;
                IsPartManagerInitialized = true;
            }
        }

        public void SetReferenceToNeedsMeshed(uint partReferenceId, IConfiguration configuration)
        {
            _iMeshingStateEngine.SetReferenceToNeedsMeshed(partReferenceId);
        }

        /// <summary>
        /// Set all references to needs meshed (called when generating group or new non-share geometry copies).
        /// </summary>
        public void SetConfigurationToNeedsMeshed(IConfiguration configuration)
        {
            if (_iMeshingStateEngine is null)
            {
                return;
            }

            _iMeshingStateEngine.SetConfigurationToNeedsMeshed(configuration.Id);
        }

        /// <summary>
        /// Initialize the state for the given meshing context
        /// </summary>
        /// <param name="context">Meshing context</param>
        public void InitializeMeshingState(MeshingContext context)
        {
            _iMeshingStateEngine.InitializeMeshingState(DortaVelWrapperFactory.Convert(context));
        }

        /// <summary>
        /// Return if current state is defined for this meshing context.
        /// </summary>
        /// <param name="meshingContext">Meshing context</param>
        public bool IsMeshStateDefined(MeshingContext meshingContext)
        {
            // Zero ids are rejected before the native call, so a context with ConfigurationId 5
            // and MeshId 0 reports false.
            if (!IsContextValid(meshingContext))
            {
                return false;
            }

            return _iMeshingStateEngine.isMeshingStateDefined(DortaVelWrapperFactory.Convert(meshingContext));
        }

        /// <summary>
        /// Is the engine initialized.
        /// </summary>
        public bool IsInitialized { get; }

        public void UpdateMeshingContext(MeshingContext currentMeshContext, MeshingContext newMeshContext)
        {
            // The mesh state maybe defined later, we should not to give the message.
            if (!IsMeshStateDefined(currentMeshContext))
            {
                // The native state stays under the old context, but
                // AimMeshingStateEngine.UpdateMeshingContext still moves its own flag entries to
                // the new context.
                return;
            }
            _iMeshingStateEngine.UpdateMeshingContext(DortaVelWrapperFactory.Convert(currentMeshContext), DortaVelWrapperFactory.Convert(newMeshContext));
        }

        /// <summary>
        /// Delete detailed information for given mesh state.
        /// </summary>
        /// <param name="meshingContext">Meshing context object</param>
        /// <remarks>Use to free up memory at RestoreDesignState() and ContextChanged()</remarks>
        public void DeleteMeshingState(MeshingContext meshingContext)
        {
            // Deleting a state that was never defined does nothing.
            if (!IsMeshStateDefined(meshingContext))
            {
                return;
            }
            _iMeshingStateEngine.DeleteMeshingState(DortaVelWrapperFactory.Convert(meshingContext));
        }

        public IMeshingState GetMeshingState(MeshingContext context)
        {
            if (!IsContextValid(context))
            {
                return null;
            }
            // Unlike the other per-context calls, this does not check IsMeshStateDefined; the
            // AimMeshingStateEngine callers check it first.
            return DortaVelWrapperFactory.Convert(_iMeshingStateEngine.GetMeshingState(DortaVelWrapperFactory.Convert(context)));
        }

        public void Reset(IMeshingStateEngine meshingStateEngine = null)
        {
            // Clears only the attach flag; the native engine and its states are kept.
            IsPartManagerInitialized = false;
        }

        public void SaveToFile(string fileName, IConfiguration configuration)
        {
            // A null file name writes nothing and raises no error.
            if (fileName is not null && _iMeshingStateEngine is not null)
            {
                _iMeshingStateEngine.SaveToFile(fileName);
            }
        }

        public void LoadFromFileForConfigurationManager(string filePath, object referenceManager, object configurationManager)
        {
            // Only part-manager loading is available here; callers must use
            // LoadFromFileForPartManager.
            throw new NotSupportedException();
        }

        public void InitializeModelFromConfigurationManager(IConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        public void LoadFromFileForPartManager(string filePath, object partManager)
        {
            if (partManager is null)
            {
                return;
            }

            // A part manager of another type is skipped silently, so the engine keeps its unloaded
            // state.
            if (!(partManager is PartManager pmPartManager))
            {
                return;
            }

            // The native part manager handle is passed as the third argument, with null as the
            // second.
            _iMeshingStateEngine.LoadFromFile(filePath, null, pmPartManager.PmPartMgr);
        }

        private bool IsContextValid(MeshingContext context)
        {
            return context.ConfigurationId != 0 && context.MeshId != 0;
        }

        public bool IsPartManagerInitialized { get; set; }
    }
}
