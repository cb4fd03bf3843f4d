// Stand-in for the native mesher's state objects (interop namespace Melmedex.Common.Interop.DortaVel):
// meshing progress, meshing state, the meshing state engine (a small working replacement that
// keeps, moves, saves and loads states), the meshing attributes, and the interop structs and enums.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Common.Interop.DSPartMgr;
using Melmedex.Common.Interop.WBConfigMgr;

namespace Melmedex.Common.Interop.DortaVel
{
    /// <summary>Identifies one mesh of one configuration (or assembly).</summary>
    public struct _MeshingContext
    {
        public uint _ConfigId;
        public uint _MeshId;
    }

    /// <summary>One feedback message of the mesher.</summary>
    public struct MeshingMessageInfo
    {
        public string _FileNameInternalUse;
        public int _LineNumberInternalUse;
        public string _MessageId;
        public int _MessageSeverity;
        public uint _NumRefIds;
        public uint _ObjRefId;
        public uint _PartId;
        public uint[] _RefIdList;
        public uint[] _TopoIdList;
    }

    /// <summary>The topology input of a driver.</summary>
    public struct TopologyDriverInput
    {
        public uint _PartId;
        public uint _RefId;
        public int _Phase;
        public int _Behaviour;
        public double _MergeTolerance;
        public IAnsUINTColl _ProtectedTopos;
        public IAnsUINTColl _HardProtectedTopos;
        public int _MeshingPriority;
        public int _KeepMidSideNodes;
        public bool _ProgramControlledMidSideNodes;
        public bool _UsePartBasedSF;
        public int _AdvSizeFunctionOpt;
        public bool _CacheSizeFunction;
        public double _MinSizeSF;
        public double _MaxSizeSF;
        public double _ProximityMinSizeSF;
        public uint _NumCellsAcrossGapSF;
        public double _SpanningAngleSF;
        public double _TransitionSF;
        public double _TransitionRatioSF;
        public int _ProximitySourcesSF;
        public double _ElementSize;
        public double _Relevance;
        public double _MeshBasedDefeatureTol;
        public double _RemovalHoleTolerance;
        public uint _MaxLayersInThinRegion;
        public int _ProximityOrientation;
        public int _MeshElemShapeOpt;
    }

    public enum UpdateState
    {
        NoUpdate = 0,
        Update = 1,
        ForceUpdate = 2,
    }

    public enum DefaultMultiZoneSweepOption
    {
        Off = 0,
        Sweep = 1,
        MultiZone = 2,
    }

    public enum MeshingProcessState
    {
        Undefined = 0,
        Meshed = 1,
        NeedsMeshed = 2,
        FailedMeshing = 3,
        Suppressed = 4,
        Unsuppressed = 5,
        NeedsConnected = 6,
    }

    public enum _MeshingProcessState
    {
        MeshingProcessState_Undefined = 0,
        MeshingProcessState_Meshed = 1,
        MeshingProcessState_NEED_MESHED = 2,
        MeshingProcessState_MESHED = MeshingProcessState_Meshed,
    }

    /// <summary>The progress of a run: interrupt flag, progress text and percent.</summary>
    public interface IMeshingProgress
    {
        bool IsMeshingInterrupted();
        void SetMeshingInterrupt();
        string GetMeshingProgressInfo(out int percentageDone);
        void SetMeshingProgressInfo(string information, int percentageDone);
    }

    public class MeshingProgress : IMeshingProgress
    {
        private bool _interrupted;
        private string _information;
        private int _percentageDone;

        public bool IsMeshingInterrupted()
        {
            return _interrupted;
        }

        public void SetMeshingInterrupt()
        {
            _interrupted = true;
        }

        public string GetMeshingProgressInfo(out int percentageDone)
        {
            percentageDone = _percentageDone;
            return _information;
        }

        public void SetMeshingProgressInfo(string information, int percentageDone)
        {
            _information = information;
            _percentageDone = percentageDone;
        }
    }

    /// <summary>The meshing state of one context: the configuration and each reference.</summary>
    public interface IMeshingState
    {
        MeshingProcessState GetConfigurationState();
        MeshingProcessState GetActiveConfigurationState();
        void SetConfigurationState(MeshingProcessState state);
        void SetActive(ulong referenceId, bool active);
        void SetMeshed(ulong referenceId);
        void SetNeedsMeshed(ulong referenceId);
        void SetSuppressed(ulong referenceId);
        void SetUnSuppressed(ulong referenceId);
        void SetNeedsConnected(ulong referenceId);
        void SetFailed(ulong referenceId);
        bool isActive(ulong referenceId);
        bool isReferenceInitialized(uint referenceId);
        bool isEntityListMeshed(IAnsUINTColl referenceIds);
        bool isFailed(uint referenceId);
        bool isMeshed(uint referenceId);
        bool isSuppressed(uint referenceId);
        bool isConnected(uint referenceId);
        bool isNeedsConnected(uint referenceId);
        bool Refresh(UpdateState updateState);
        void AddMessageInfo(MeshingMessageInfo messageInfo);
        uint GetNumberofMessageInfo();
        MeshingMessageInfo GetMessageInfoByIndex(uint index);
        void ClearMessageInfo();
    }

    /// <summary>The flags of one reference in a meshing state.</summary>
    internal class ReferenceState
    {
        public bool Active;
        public bool Meshed;
        public bool NeedsMeshed;
        public bool Suppressed;
        public bool NeedsConnected;
        public bool Failed;
    }

    public class MeshingState : IMeshingState
    {
        private readonly List<MeshingMessageInfo> _messages = new List<MeshingMessageInfo>();
        private MeshingProcessState _configurationState = MeshingProcessState.NeedsMeshed;
        private bool _changed;

        internal Dictionary<ulong, ReferenceState> References { get; } = new Dictionary<ulong, ReferenceState>();

        private ReferenceState Change(ulong referenceId)
        {
            _changed = true;
            if (!References.TryGetValue(referenceId, out ReferenceState reference))
            {
                reference = new ReferenceState();
                References.Add(referenceId, reference);
            }
            return reference;
        }

        private ReferenceState Find(ulong referenceId)
        {
            References.TryGetValue(referenceId, out ReferenceState reference);
            return reference ?? new ReferenceState();
        }

        public MeshingProcessState GetConfigurationState()
        {
            return _configurationState;
        }

        /// <summary>Meshed when every active reference is meshed, else NeedsMeshed.</summary>
        public MeshingProcessState GetActiveConfigurationState()
        {
            return References.Values.Where(reference => reference.Active).All(reference => reference.Meshed)
                ? MeshingProcessState.Meshed : MeshingProcessState.NeedsMeshed;
        }

        public void SetConfigurationState(MeshingProcessState state)
        {
            _changed = true;
            _configurationState = state;
        }

        public void SetActive(ulong referenceId, bool active)
        {
            Change(referenceId).Active = active;
        }

        public void SetMeshed(ulong referenceId)
        {
            ReferenceState reference = Change(referenceId);
            reference.Meshed = true;
            reference.NeedsMeshed = false;
            reference.Failed = false;
        }

        public void SetNeedsMeshed(ulong referenceId)
        {
            ReferenceState reference = Change(referenceId);
            reference.Meshed = false;
            reference.NeedsMeshed = true;
        }

        public void SetSuppressed(ulong referenceId)
        {
            Change(referenceId).Suppressed = true;
        }

        public void SetUnSuppressed(ulong referenceId)
        {
            Change(referenceId).Suppressed = false;
        }

        public void SetNeedsConnected(ulong referenceId)
        {
            Change(referenceId).NeedsConnected = true;
        }

        public void SetFailed(ulong referenceId)
        {
            ReferenceState reference = Change(referenceId);
            reference.Failed = true;
            reference.Meshed = false;
        }

        /// <summary>Marks every reference and the configuration as needing a mesh.</summary>
        internal void SetAllNeedsMeshed()
        {
            foreach (ulong referenceId in References.Keys.ToList())
            {
                SetNeedsMeshed(referenceId);
            }
            SetConfigurationState(MeshingProcessState.NeedsMeshed);
        }

        public bool isActive(ulong referenceId)
        {
            return Find(referenceId).Active;
        }

        public bool isReferenceInitialized(uint referenceId)
        {
            return References.ContainsKey(referenceId);
        }

        public bool isEntityListMeshed(IAnsUINTColl referenceIds)
        {
            return referenceIds.All(referenceId => Find(referenceId).Meshed);
        }

        public bool isFailed(uint referenceId)
        {
            return Find(referenceId).Failed;
        }

        public bool isMeshed(uint referenceId)
        {
            return Find(referenceId).Meshed;
        }

        public bool isSuppressed(uint referenceId)
        {
            return Find(referenceId).Suppressed;
        }

        public bool isConnected(uint referenceId)
        {
            return isReferenceInitialized(referenceId) && !Find(referenceId).NeedsConnected;
        }

        public bool isNeedsConnected(uint referenceId)
        {
            return Find(referenceId).NeedsConnected;
        }

        /// <summary>True once after any change to this state, then false.</summary>
        public bool Refresh(UpdateState updateState)
        {
            bool changed = _changed;
            _changed = false;
            return changed;
        }

        public void AddMessageInfo(MeshingMessageInfo messageInfo)
        {
            _messages.Add(messageInfo);
        }

        public uint GetNumberofMessageInfo()
        {
            return (uint)_messages.Count;
        }

        /// <summary>The message at a 1-based index.</summary>
        public MeshingMessageInfo GetMessageInfoByIndex(uint index)
        {
            return _messages[(int)index - 1];
        }

        public void ClearMessageInfo()
        {
            _messages.Clear();
        }
    }

    /// <summary>One meshing state for each meshing context, with the managers it was given.</summary>
    public interface IMeshingStateEngine
    {
        object ReferenceManager { get; set; }
        IWBConfigurationMgr WBConfigurationMgr { get; set; }
        IPmPartMgr PmPartMgr { get; set; }
        void InitializeMeshingState(_MeshingContext context);
        bool isMeshingStateDefined(_MeshingContext context);
        IMeshingState GetMeshingState(_MeshingContext context);
        void DeleteMeshingState(_MeshingContext context);
        void UpdateMeshingContext(_MeshingContext currentContext, _MeshingContext newContext);
        void SetReferenceToNeedsMeshed(ulong referenceId);
        void SetReferenceListToNeedsMeshed(IAnsUINTColl referenceIds);
        void SetConfigurationToNeedsMeshed(uint configId);
        bool Refresh(uint configId);
        void SaveToFile(string fileName);
        void LoadFromFile(string fileName, object referenceManager, object manager);
    }

    public class MeshingStateEngine : IMeshingStateEngine
    {
        private Dictionary<_MeshingContext, MeshingState> _states = new Dictionary<_MeshingContext, MeshingState>();

        public object ReferenceManager { get; set; }
        public IWBConfigurationMgr WBConfigurationMgr { get; set; }
        public IPmPartMgr PmPartMgr { get; set; }

        public void InitializeMeshingState(_MeshingContext context)
        {
            if (!_states.ContainsKey(context))
            {
                _states.Add(context, new MeshingState());
            }
        }

        public bool isMeshingStateDefined(_MeshingContext context)
        {
            return _states.ContainsKey(context);
        }

        public IMeshingState GetMeshingState(_MeshingContext context)
        {
            _states.TryGetValue(context, out MeshingState state);
            return state;
        }

        public void DeleteMeshingState(_MeshingContext context)
        {
            _states.Remove(context);
        }

        public void UpdateMeshingContext(_MeshingContext currentContext, _MeshingContext newContext)
        {
            if (_states.Remove(currentContext, out MeshingState state))
            {
                _states[newContext] = state;
            }
        }

        /// <summary>Marks the reference as needing a mesh in every state that knows it.</summary>
        public void SetReferenceToNeedsMeshed(ulong referenceId)
        {
            foreach (MeshingState state in _states.Values.Where(state => state.References.ContainsKey(referenceId)))
            {
                state.SetNeedsMeshed(referenceId);
                state.SetConfigurationState(MeshingProcessState.NeedsMeshed);
            }
        }

        public void SetReferenceListToNeedsMeshed(IAnsUINTColl referenceIds)
        {
            foreach (uint referenceId in referenceIds)
            {
                SetReferenceToNeedsMeshed(referenceId);
            }
        }

        public void SetConfigurationToNeedsMeshed(uint configId)
        {
            foreach (KeyValuePair<_MeshingContext, MeshingState> entry in _states.Where(entry => entry.Key._ConfigId == configId))
            {
                entry.Value.SetAllNeedsMeshed();
            }
        }

        /// <summary>True when some state of the configuration has a suppressed reference.</summary>
        public bool Refresh(uint configId)
        {
            return _states.Where(entry => entry.Key._ConfigId == configId)
                .Any(entry => entry.Value.References.Values.Any(reference => reference.Suppressed));
        }

        /// <summary>
        /// Writes every state as a "state" line (config id, mesh id, configuration state), followed
        /// by a "ref" line for each of its references (id and flags).
        /// </summary>
        public void SaveToFile(string fileName)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<_MeshingContext, MeshingState> entry in _states)
            {
                lines.Add(string.Join(" ", "state", entry.Key._ConfigId, entry.Key._MeshId, (int)entry.Value.GetConfigurationState()));
                foreach (KeyValuePair<ulong, ReferenceState> reference in entry.Value.References)
                {
                    ReferenceState flags = reference.Value;
                    lines.Add(string.Join(" ", "ref", reference.Key, flags.Active, flags.Meshed, flags.NeedsMeshed,
                        flags.Suppressed, flags.NeedsConnected, flags.Failed));
                }
            }
            File.WriteAllLines(fileName, lines);
        }

        /// <summary>Replaces the states with those of a file written by SaveToFile.</summary>
        public void LoadFromFile(string fileName, object referenceManager, object manager)
        {
            Dictionary<_MeshingContext, MeshingState> states = new Dictionary<_MeshingContext, MeshingState>();
            MeshingState state = null;
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] words = line.Split(' ');
                if (words[0] == "state")
                {
                    state = new MeshingState();
                    state.SetConfigurationState((MeshingProcessState)int.Parse(words[3]));
                    states.Add(new _MeshingContext { _ConfigId = uint.Parse(words[1]), _MeshId = uint.Parse(words[2]) }, state);
                }
                else if (words[0] == "ref")
                {
                    state.References[ulong.Parse(words[1])] = new ReferenceState
                    {
                        Active = bool.Parse(words[2]),
                        Meshed = bool.Parse(words[3]),
                        NeedsMeshed = bool.Parse(words[4]),
                        Suppressed = bool.Parse(words[5]),
                        NeedsConnected = bool.Parse(words[6]),
                        Failed = bool.Parse(words[7]),
                    };
                }
            }
            _states = states;
            if (referenceManager != null)
            {
                ReferenceManager = referenceManager;
            }
            if (manager is IWBConfigurationMgr configurationManager)
            {
                WBConfigurationMgr = configurationManager;
            }
            if (manager is IPmPartMgr partManager)
            {
                PmPartMgr = partManager;
            }
        }
    }

    /// <summary>Meshing defaults and sweepable bodies of the parts of a part manager.</summary>
    public interface IMeshingAttributes
    {
        void InitializeMeshingAttributesUsingPmPartMgr(uint modelId, IPmPartMgr partManager);
        IAnsUINTColl FindSweepableBodiesOnPart(uint partId);
        double ComputeMaxFaceSizeSF(uint resolutionCenter, double resolution, double diagonal);
        double ComputeGrowthRateSF(uint transitionOption, double resolution);
        int ComputeNumCellGapSF(double resolution);
        double ComputeCurvatureNormalAngleSF(uint spanAngleCenter, double resolution);
    }

    /// <summary>
    /// The four Compute methods are stand-in formulas, plain arithmetic of their arguments; the
    /// mesher's own formulas are not rebuilt.
    /// </summary>
    public class MeshingAttributes : IMeshingAttributes
    {
        private IPmPartMgr _partManager;

        public void InitializeMeshingAttributesUsingPmPartMgr(uint modelId, IPmPartMgr partManager)
        {
            _partManager = partManager;
        }

        /// <summary>The body ids of the part; a part without bodies throws a COMException.</summary>
        public IAnsUINTColl FindSweepableBodiesOnPart(uint partId)
        {
            if (_partManager == null || !_partManager.BodyIdsByPart.TryGetValue(partId, out ICollection<uint> bodyIds) || bodyIds.Count == 0)
            {
                throw new COMException("Part " + partId + " has no sweepable body.");
            }
            return new AnsUINTColl(bodyIds);
        }

        public double ComputeMaxFaceSizeSF(uint resolutionCenter, double resolution, double diagonal)
        {
            return diagonal * (resolutionCenter + 1) / (10.0 * (resolution + 1));
        }

        public double ComputeGrowthRateSF(uint transitionOption, double resolution)
        {
            return 1.0 + 0.1 * transitionOption + 0.2 / (resolution + 1);
        }

        public int ComputeNumCellGapSF(double resolution)
        {
            return 1 + (int)resolution;
        }

        public double ComputeCurvatureNormalAngleSF(uint spanAngleCenter, double resolution)
        {
            return 18.0 * (spanAngleCenter + 1) / (resolution + 1);
        }
    }
}
