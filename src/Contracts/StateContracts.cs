/*
 * Declares the contracts through which the add-in handles meshing state, at three levels.
 * IMeshingState holds the configuration state and the per-reference flags of one meshing context.
 * IMeshingStateEngine keeps such a state for each MeshingContext, and loads states either for a
 * configuration manager or for a part manager. IAimMeshingStateEngine is the level the example
 * resolves and drives; it adds entity removed and dirtied flags and generated data state on top of
 * the context states. IMeshingStateEngineInitializer and IMeshingStateEngineLoader both work on an
 * IMeshingStateEngine: the first binds it to a configuration's managers, the second fills it from
 * a saved file.
 */
using System.Collections.Generic;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Meshing.DortaVel.Contracts
{
    /// <summary>
    /// The meshing state of one meshing context: its configuration state and the state of each
    /// reference.
    /// </summary>
    public interface IMeshingState
    {
        MeshingProcessState GetConfigurationState();
        MeshingProcessState GetActiveConfigurationState();
        void SetConfigurationState(MeshingProcessState state);
        /// <summary>
        /// Single-reference setters and checks take ulong ids, while IsEntityListMeshed takes a
        /// collection of uint. A list built from ulong ids therefore has to be narrowed before it
        /// can be checked.
        /// </summary>
        void SetActive(ulong referenceId, bool active);
        void SetMeshed(ulong iReferenceId);
        void SetNeedsMeshed(ulong iReferenceId);
        void SetSuppressed(ulong iReferenceId);
        void SetUnSuppressed(ulong iReferenceId);
        void SetNeedsConnected(ulong iReferenceId);
        bool IsActive(ulong referenceId);
        bool IsReferenceInitialized(ulong referenceId);
        bool IsEntityListMeshed(ICollection<uint> referencesToCheck);
        bool IsFailed(ulong referenceId);
        bool IsMeshed(ulong referenceId);
        bool IsSuppressed(ulong referenceId);
        bool IsConnected(ulong referenceId);
        bool IsNeedsConnected(ulong referenceId);
        /// <summary>
        /// Refresh here takes an UpdateState, while the engine-level Refresh below takes a
        /// configuration instead.
        /// </summary>
        bool Refresh(UpdateState updateState);
        void ClearMessageInformation();
    }

    /// <summary>
    /// A meshing state engine: the meshing states of the contexts of one model.
    /// </summary>
    public interface IMeshingStateEngine
    {
        /// <summary>
        /// Reference ids reach the engine as uint, either one at a time or as a collection, and
        /// always together with the configuration they belong to.
        /// </summary>
        void SetReferencesToNeedsMeshed(ICollection<uint> referenceIds, IConfiguration configuration);
        IEnumerable<MeshingMessageInformation> CollectFeedbackMessagesFromMesher(MeshingContext context);
        void ClearFeedbackMessages(MeshingContext context);
        bool Refresh(IConfiguration configuration);
        void InitializeModelFromPartManager(IConfiguration configuration);
        void SetReferenceToNeedsMeshed(uint partReferenceId, IConfiguration configuration);
        void SetConfigurationToNeedsMeshed(IConfiguration configuration);
        void InitializeMeshingState(MeshingContext context);
        /// <summary>
        /// IsMeshStateDefined lets a caller check for a context before calling GetMeshingState.
        /// This contract does not fix what GetMeshingState returns for a context that is not
        /// defined.
        /// </summary>
        bool IsMeshStateDefined(MeshingContext meshingContext);
        bool IsInitialized { get; }
        void UpdateMeshingContext(MeshingContext currentMeshContext, MeshingContext newMeshContext);
        void DeleteMeshingState(MeshingContext meshingContext);
        IMeshingState GetMeshingState(MeshingContext context);
        /// <summary>
        /// The engine parameter is optional and defaults to null, so both Reset() and
        /// Reset(otherEngine) compile. The same holds for the Reset of IAimMeshingStateEngine.
        /// </summary>
        void Reset(IMeshingStateEngine meshingStateEngine = null);
        void SaveToFile(string fileName, IConfiguration configuration);
        /// <summary>
        /// The managers are typed object here and in LoadFromFileForPartManager, so the compiler
        /// checks nothing about what is passed.
        /// </summary>
        void LoadFromFileForConfigurationManager(string filePath, object referenceManager, object configurationManager);
        void InitializeModelFromConfigurationManager(IConfiguration configuration);
        void LoadFromFileForPartManager(string filePath, object partManager);
        /// <summary>
        /// Unlike IsInitialized, IsPartManagerInitialized has a setter, so callers can change it
        /// from outside.
        /// </summary>
        bool IsPartManagerInitialized { get; set; }
    }

    /// <summary>
    /// The meshing state engine that the add-in offers: the state of each meshing context of the
    /// configurations, with their entity removed and dirtied flags.
    /// </summary>
    public interface IAimMeshingStateEngine
    {
        /// <summary>
        /// Takes the configuration and a uint model mesh id. The example calls it with
        /// configuration 1 and mesh id 1 before reading any context.
        /// </summary>
        void InitializeConfigurationState(IConfiguration configuration, uint modelMeshId);
        void UpdateConfigurationState(MeshingContext context, MeshingProcessState state);
        MeshingProcessState GetStateEngineConfigurationState(MeshingContext context);
        /// <summary>
        /// Both state queries come in two overloads: one takes only the context, the other also
        /// takes a collection of uint reference ids to check.
        /// </summary>
        MeshingProcessState GetStateEngineConfigurationState(MeshingContext context, ICollection<uint> referencesToCheck);
        WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context);
        WrappedGeneratedDataState GetGeneratedDataState(MeshingContext context, ICollection<uint> referencesToCheck);
        IMeshingState GetMeshingState(MeshingContext context);
        void DeleteMeshingState(MeshingContext context);
        void UpdateMeshingContext(MeshingContext currentMeshContext, MeshingContext newMeshContext);
        /// <summary>
        /// Removed and dirtied flags are set per context with an explicit bool. They can be cleared
        /// one at a time or both together.
        /// </summary>
        void InsertEntityRemovedFlag(MeshingContext context, bool setFlag);
        void InsertEntityDirtiedFlag(MeshingContext context, bool setFlag);
        void ClearEntityRemovedFlag(MeshingContext context);
        void ClearEntityDirtiedFlag(MeshingContext context);
        void ClearEntityDirtiedAndRemovedFlags(MeshingContext context);
        /// <summary>
        /// UpdateDirtyFlags and UpdateConfigurationMeshingStates work on a whole configuration
        /// rather than on one context.
        /// </summary>
        void UpdateDirtyFlags(IConfiguration configuration);
        bool IsEntityDirtiedOrRemovedFlagSet(MeshingContext context);
        IEnumerable<MeshingMessageInformation> CollectFeedbackMessagesFromMesher(MeshingContext context);
        void ClearFeedbackMessages(MeshingContext context);
        /// <summary>
        /// Topology updates take reference ids as ulong, unlike the uint ids of the NeedsMeshed
        /// setters that follow. The same list cannot be passed to both without converting it.
        /// </summary>
        void UpdateTopologyState(MeshingContext context, ICollection<ulong> referenceIds, MeshingProcessState meshState);
        void UpdateConfigurationMeshingStates(IConfiguration configuration);
        void SetConfigurationToNeedsMeshed(IConfiguration configuration);
        void SetReferenceToNeedsMeshed(uint partReferenceId, IConfiguration configuration);
        void SetReferencesToNeedsMeshed(ICollection<uint> referenceIds, IConfiguration configuration);
        void SaveToFile(string filePath, IConfiguration configuration);
        /// <summary>
        /// Loading takes an IModelManagement in addition to the file and the configuration. The
        /// example passes a ConfigurationManagement that holds the configuration's reference and
        /// configuration managers but no part manager.
        /// </summary>
        void LoadFromFile(string filePath, IModelManagement modelManagement, IConfiguration configuration);
        void Reset(IMeshingStateEngine meshingStateEngine = null);
        void Clear();
    }

    /// <summary>
    /// Binds a meshing state engine to the managers of a configuration and defines the state of a
    /// meshing context.
    /// </summary>
    public interface IMeshingStateEngineInitializer
    {
        /// <summary>
        /// Takes the configuration first, then the engine to bind, then the context whose state it
        /// defines.
        /// </summary>
        void Initialize(IConfiguration configuration, IMeshingStateEngine meshingStateEngine, MeshingContext context);
    }

    /// <summary>
    /// Loads a meshing state engine from persisted information.
    /// </summary>
    public interface IMeshingStateEngineLoader
    {
        /// <summary>
        /// Takes the same parameters as IAimMeshingStateEngine.LoadFromFile, plus the
        /// IMeshingStateEngine to fill, which is given second.
        /// </summary>
        void LoadFromFile(string filePath, IMeshingStateEngine meshingStateEngine, IModelManagement modelManagement, IConfiguration configuration);
    }
}
