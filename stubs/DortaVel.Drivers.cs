// Stand-in for the native mesher's drivers (interop namespace Melmedex.Common.Interop.DortaVel).
// The mesher itself is not rebuilt: every setting is stored and reads back, and a run only names
// its output, reports its progress and records its result in the meshing state.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Common.Interop.DSPartMgr;
using Melmedex.Common.Interop.WBConfigMgr;

namespace Melmedex.Common.Interop.DortaVel
{
    /// <summary>The members common to both meshing drivers.</summary>
    public interface IDortaVel
    {
        int MeshingDriverMode { get; set; }
        void Clear();
        string ProjectDirectory { get; set; }
        string ProjectName { get; set; }
        IMeshingProgress MeshingProgress { get; set; }
        object MeshingControls { get; set; }
        bool Refresh(UpdateState updateState);
        object AssemblyMesh { get; set; }
        object ReferenceManager { get; set; }
        _MeshingContext MeshingContext { get; set; }
        object MeshingState { get; set; }
        void SetWBConfigManager(IWBConfigurationMgr configurationManager, uint configurationId);
        void SetPmPartManager(IPmPartMgr partManager, uint componentId);
        void InitializeTopology(TopologyDriverInput topologyInput);
        int ProximitySourceType { get; set; }
        double ProximityMinSizeSF { get; set; }
        uint NumCellGapSF { get; set; }
        double TransitionSF { get; set; }
        double SpanningAngleSF { get; set; }
        uint InflationCollisionAvoidanceMethod { get; set; }
        uint InflationFixFirstLayer { get; set; }
        double InflationGapFactor { get; set; }
        double InflationAspectRatio { get; set; }
        double InflationFilletRatio { get; set; }
        uint InflationUsePostSmoothing { get; set; }
        uint InflationExpansionType { get; set; }
        double InflationMaximumAngle { get; set; }
        uint InflationSingleSteps { get; set; }
        uint InflationSmoothingIterations { get; set; }
    }

    /// <summary>The assembly meshing driver: wrapping and surface to volume meshing.</summary>
    public interface IAssemblyMeshingDriver : IDortaVel
    {
        void ExecuteWrappingOperation();
        void ExecuteSurfaceToVolumeMesh();
        uint GeneratedConfigId { get; set; }
        void GetMeshControlRefIdsForETRMMapping(int index, out IAnsUINTColl refIds);
        void SetConstructionGeometryRefIds(IAnsUINTColl refIds, IAnsUINTColl primitiveIds);
        int WrapInputModelOperation { get; set; }
        string WrapOutputSizeFieldFileName { get; }
        int VolumeMeshInputModelOperation { get; set; }
        string VolumeMeshInputSizeFieldFileName { get; set; }
        string VolumeMeshOutputFileName { get; set; }
        int VolumeMeshFillType { get; set; }
        int VolumeMeshTransitionOption { get; set; }
        int AdvancedSizeFunction { get; set; }
        double ProximityMaxSizeSF { get; set; }
        double CurvatureMinSizeSF { get; set; }
        double CurvatureMaxSizeSF { get; set; }
        double SewingFeatureAngle { get; set; }
        int SewingMetricType { get; set; }
        double SewingTargetMetric { get; set; }
        bool SewingAggressivelyMeetTarget { get; set; }
        double WrapSagTolerance { get; set; }
        bool WrapConformalFaceting { get; set; }
        double WrapFeatureAngle { get; set; }
        int WrapZonningType { get; set; }
        bool WrapAnalysisQualityMesh { get; set; }
        int WrapMetricType { get; set; }
        double WrapTargetMetric { get; set; }
        bool WrapAggressivelyMeetTarget { get; set; }
        bool WrapIntersectionLoops { get; set; }
    }

    /// <summary>The selective meshing driver.</summary>
    public interface ISelectiveMeshingDriver : IDortaVel
    {
        void ExecuteSelectiveMeshing();
        uint NumCPUs { get; set; }
        uint MeshingNumRetries { get; set; }
        DefaultMultiZoneSweepOption DefaultMultiZoneSweep { get; set; }
        uint ShapeChecking { get; set; }
        uint TriangleSurfaceMeshType { get; set; }
        uint StraightSidedElements { get; set; }
        double RemovalHoleTolerance { get; set; }
        double MeshBasedDefeatureTol { get; set; }
        uint AdvancedSizeFunction { get; set; }
        double FullAssemblyDiagonal { get; set; }
        double ActiveAssemblyDiagonal { get; set; }
        double ElementSize { get; set; }
        double MinSizeSF { get; set; }
        double MaxSizeSF { get; set; }
        uint SmoothingOption { get; set; }
        double Relevance { get; set; }
        bool UseFixedSFForSheets { get; set; }
    }

    /// <summary>The state and the settings that both drivers share.</summary>
    public abstract class MeshingDriver : IDortaVel
    {
        private _MeshingContext _meshingContext;
        private object _referenceManager;
        private bool _refreshNeeded;

        /// <summary>The topology given by the last InitializeTopology.</summary>
        protected TopologyDriverInput Topology { get; private set; }

        public int MeshingDriverMode { get; set; }
        public string ProjectDirectory { get; set; }
        public string ProjectName { get; set; }
        public IMeshingProgress MeshingProgress { get; set; }
        public object MeshingControls { get; set; }
        public object AssemblyMesh { get; set; }
        public object MeshingState { get; set; }
        public int ProximitySourceType { get; set; }
        public double ProximityMinSizeSF { get; set; }
        public uint NumCellGapSF { get; set; }
        public double TransitionSF { get; set; }
        public double SpanningAngleSF { get; set; }
        public uint InflationCollisionAvoidanceMethod { get; set; }
        public uint InflationFixFirstLayer { get; set; }
        public double InflationGapFactor { get; set; }
        public double InflationAspectRatio { get; set; }
        public double InflationFilletRatio { get; set; }
        public uint InflationUsePostSmoothing { get; set; }
        public uint InflationExpansionType { get; set; }
        public double InflationMaximumAngle { get; set; }
        public uint InflationSingleSteps { get; set; }
        public uint InflationSmoothingIterations { get; set; }

        public _MeshingContext MeshingContext
        {
            get { return _meshingContext; }
            set { _meshingContext = value; _refreshNeeded = true; }
        }

        public object ReferenceManager
        {
            get { return _referenceManager; }
            set { _referenceManager = value; _refreshNeeded = true; }
        }

        /// <summary>The configuration manager and configuration that the driver is bound to.</summary>
        public IWBConfigurationMgr WBConfigurationMgr { get; private set; }
        public uint ConfigurationId { get; private set; }

        /// <summary>The part manager and locked component that the driver is bound to.</summary>
        public IPmPartMgr PmPartMgr { get; private set; }
        public uint ComponentId { get; private set; }

        public void SetWBConfigManager(IWBConfigurationMgr configurationManager, uint configurationId)
        {
            WBConfigurationMgr = configurationManager;
            ConfigurationId = configurationId;
            _refreshNeeded = true;
        }

        public void SetPmPartManager(IPmPartMgr partManager, uint componentId)
        {
            PmPartMgr = partManager;
            ComponentId = componentId;
            _refreshNeeded = true;
        }

        /// <summary>True once after the context or a manager changed, then false.</summary>
        public bool Refresh(UpdateState updateState)
        {
            bool refreshNeeded = _refreshNeeded;
            _refreshNeeded = false;
            return refreshNeeded;
        }

        public void InitializeTopology(TopologyDriverInput topologyInput)
        {
            Topology = topologyInput;
        }

        public virtual void Clear()
        {
            Topology = default(TopologyDriverInput);
            MeshingControls = null;
            MeshingState = null;
        }

        /// <summary>
        /// Runs an operation on the topology. An interrupted run only marks the topology failed;
        /// otherwise the progress tells the operation's end, and the meshing state gets the
        /// topology meshed and one message that names the operation.
        /// </summary>
        /// <returns>True when the run completed.</returns>
        protected bool Run(string operation)
        {
            IMeshingState state = MeshingState as IMeshingState;
            if (MeshingProgress != null && MeshingProgress.IsMeshingInterrupted())
            {
                state?.SetFailed(Topology._RefId);
                return false;
            }
            MeshingProgress?.SetMeshingProgressInfo(operation, 100);
            if (state != null)
            {
                // The state keeps the messages of the last run only.
                state.ClearMessageInfo();
                state.SetMeshed(Topology._RefId);
                state.SetConfigurationState(MeshingProcessState.Meshed);
                state.AddMessageInfo(new MeshingMessageInfo
                {
                    _MessageId = operation,
                    _PartId = Topology._PartId,
                    _ObjRefId = Topology._RefId,
                    _NumRefIds = 1,
                    _RefIdList = new uint[] { Topology._RefId },
                    _TopoIdList = new uint[0],
                });
            }
            return true;
        }

        /// <summary>The project's file with the given extension.</summary>
        protected string OutputFileName(string extension)
        {
            return Path.Combine(ProjectDirectory ?? string.Empty, ProjectName + extension);
        }
    }

    /// <summary>The assembly meshing driver.</summary>
    public class AssemblyMeshingDriver : MeshingDriver, IAssemblyMeshingDriver
    {
        private readonly List<uint[]> _meshControlRefIds = new List<uint[]>();

        public uint GeneratedConfigId { get; set; }
        public int WrapInputModelOperation { get; set; }
        public string WrapOutputSizeFieldFileName { get; private set; }
        public int VolumeMeshInputModelOperation { get; set; }
        public string VolumeMeshInputSizeFieldFileName { get; set; }
        public string VolumeMeshOutputFileName { get; set; }
        public int VolumeMeshFillType { get; set; }
        public int VolumeMeshTransitionOption { get; set; }
        public int AdvancedSizeFunction { get; set; }
        public double ProximityMaxSizeSF { get; set; }
        public double CurvatureMinSizeSF { get; set; }
        public double CurvatureMaxSizeSF { get; set; }
        public double SewingFeatureAngle { get; set; }
        public int SewingMetricType { get; set; }
        public double SewingTargetMetric { get; set; }
        public bool SewingAggressivelyMeetTarget { get; set; }
        public double WrapSagTolerance { get; set; }
        public bool WrapConformalFaceting { get; set; }
        public double WrapFeatureAngle { get; set; }
        public int WrapZonningType { get; set; }
        public bool WrapAnalysisQualityMesh { get; set; }
        public int WrapMetricType { get; set; }
        public double WrapTargetMetric { get; set; }
        public bool WrapAggressivelyMeetTarget { get; set; }
        public bool WrapIntersectionLoops { get; set; }

        public void ExecuteWrappingOperation()
        {
            if (Run("ExecuteWrappingOperation"))
            {
                WrapOutputSizeFieldFileName = OutputFileName(".sf");
            }
        }

        public void ExecuteSurfaceToVolumeMesh()
        {
            if (Run("ExecuteSurfaceToVolumeMesh") && string.IsNullOrEmpty(VolumeMeshOutputFileName))
            {
                VolumeMeshOutputFileName = OutputFileName(".msh");
            }
        }

        /// <summary>Appends the reference ids as the next mesh control.</summary>
        public void SetConstructionGeometryRefIds(IAnsUINTColl refIds, IAnsUINTColl primitiveIds)
        {
            _meshControlRefIds.Add(new List<uint>(refIds).ToArray());
        }

        /// <summary>Hands back the reference ids of the mesh control at a zero-based index.</summary>
        public void GetMeshControlRefIdsForETRMMapping(int index, out IAnsUINTColl refIds)
        {
            if (index < 0 || index >= _meshControlRefIds.Count)
            {
                throw new COMException("No mesh control at index " + index + ".");
            }
            refIds = new AnsUINTColl(_meshControlRefIds[index]);
        }

        public override void Clear()
        {
            base.Clear();
            _meshControlRefIds.Clear();
            WrapOutputSizeFieldFileName = null;
            VolumeMeshOutputFileName = null;
        }
    }

    /// <summary>The selective meshing driver.</summary>
    public class SelectiveMeshingDriver : MeshingDriver, ISelectiveMeshingDriver
    {
        public uint NumCPUs { get; set; }
        public uint MeshingNumRetries { get; set; }
        public DefaultMultiZoneSweepOption DefaultMultiZoneSweep { get; set; }
        public uint ShapeChecking { get; set; }
        public uint TriangleSurfaceMeshType { get; set; }
        public uint StraightSidedElements { get; set; }
        public double RemovalHoleTolerance { get; set; }
        public double MeshBasedDefeatureTol { get; set; }
        public uint AdvancedSizeFunction { get; set; }
        public double FullAssemblyDiagonal { get; set; }
        public double ActiveAssemblyDiagonal { get; set; }
        public double ElementSize { get; set; }
        public double MinSizeSF { get; set; }
        public double MaxSizeSF { get; set; }
        public uint SmoothingOption { get; set; }
        public double Relevance { get; set; }
        public bool UseFixedSFForSheets { get; set; }

        public void ExecuteSelectiveMeshing()
        {
            Run("ExecuteSelectiveMeshing");
        }
    }
}
