using System.Collections.Generic;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.MeshingData.Contracts;
using Melmedex.Study.Core.ReferenceManager.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Meshing.DortaVel.Contracts
{
    /// <summary>
    /// The members that every meshing driver offers.
    /// </summary>
    public interface IMeshingDriver
    {
        /// <summary>Gets or sets the initialization mode.</summary>
        InitializationMode InitializationMode { get; set; }

        /// <summary>Determines whether the driver has been initialized.</summary>
        bool IsInitialized { get; }

        /// <summary>Clears all the states in the driver.</summary>
        void Clear();

        /// <summary>Gets and sets the project directory.</summary>
        string ProjectDirectory { get; set; }

        /// <summary>Gets and sets the project name.</summary>
        string ProjectName { get; set; }

        /// <summary>Gets and sets the meshing progress object.</summary>
        IMeshingProgress MeshingProgress { get; set; }

        /// <summary>Gets and sets the collection of meshing controls.</summary>
        IMeshingControlCollection MeshingControls { get; set; }

        /// <summary>Updates the internal data structures.</summary>
        bool Refresh(UpdateState updateState);

        /// <summary>Gets or sets the assembly mesh.</summary>
        IAssemblyMesh AssemblyMesh { get; set; }

        /// <summary>Gets and sets the reference manager.</summary>
        IWrapReferenceManager ReferenceManager { get; set; }

        /// <summary>Gets or sets the meshing context.</summary>
        MeshingContext MeshingContext { get; set; }

        /// <summary>Gets or sets the meshing state.</summary>
        IMeshingState MeshingState { get; set; }
    }

    /// <summary>
    /// The assembly meshing driver: wrapping and surface to volume meshing.
    /// </summary>
    public interface IAssemblyMeshingDriver : IMeshingDriver
    {
        IAssemblyMeshingDriverSizeSettings SizeSettings { get; }
        IAssemblyMeshingSewSettings SewSettings { get; }
        IAssemblyMeshingWrapSettings WrapSettings { get; }
        IAssemblyMeshingInflationSettings InflationSettings { get; }
        void InitializeTopology(MeshingDriverTopologyInput topologyInputs);
        void ExecuteWrappingOperation();
        void ExecuteSurfaceToVolumeMesh();
        uint GeneratedConfigId { get; set; }
        ICollection<ulong> GetMeshControlReferenceIdsForETRMMapping(uint index);
        void SetConstructionGeometryRefIds(ICollection<uint> refIds, ICollection<uint> primitiveIds);
        int WrapInputModelOperation { get; set; }
        string WrapOutputSizeFieldFileName { get; }
        int VolumeMeshInputModelOperation { get; set; }
        string VolumeMeshInputSizeFieldFileName { get; set; }
        string VolumeMeshOutputFileName { get; }
        int VolumeMeshFillType { get; set; }
        int VolumeMeshTransitionOption { get; set; }
        IVolumeMeshControl VolumeMeshControl { get; }
        IInflationControls InflationControls { get; }
    }

    /// <summary>
    /// The selective meshing driver.
    /// </summary>
    public interface ISelectiveMeshingDriver
    {
        ISelectiveMeshingDriverSizeSettings SizeSettings { get; }
        ISelectiveMeshingInflationSettings InflationSettings { get; }
        void InitializeTopology(MeshingDriverTopologyInput topologyInputs);
        void ExecuteSelectiveMeshing();
        uint NumCPUs { get; set; }
        uint NumRetries { get; set; }
        DefaultMultiZoneSweepOption DefaultMultiZoneSweep { get; set; }
        uint ShapeChecking { get; set; }
        uint TriangleSurfaceMeshType { get; set; }
        uint StraightSidedElements { get; set; }
        double RemovalHoleTolerance { get; set; }
        double MeshBasedDefeatureTol { get; set; }
    }

    /// <summary>
    /// The size settings of the assembly meshing driver.
    /// </summary>
    public interface IAssemblyMeshingDriverSizeSettings
    {
        int ProximitySourceType { get; set; }
        int AdvancedSizeFunction { get; set; }
        double ProximityMinSizeSF { get; set; }
        double ProximityMaxSizeSF { get; set; }
        double CurvatureMinSizeSF { get; set; }
        double CurvatureMaxSizeSF { get; set; }
        uint NumCellGapSF { get; set; }
        double TransitionSF { get; set; }
        double SpanningAngleSF { get; set; }
    }

    /// <summary>
    /// The sewing settings of the assembly meshing driver.
    /// </summary>
    public interface IAssemblyMeshingSewSettings
    {
        double FeatureAngle { get; set; }
        int MetricType { get; set; }
        double TargetMetric { get; set; }
        bool AggressivelyMeetTarget { get; set; }
    }

    /// <summary>
    /// The wrapping settings of the assembly meshing driver.
    /// </summary>
    public interface IAssemblyMeshingWrapSettings
    {
        double SagTolerance { get; set; }
        bool ConformalFaceting { get; set; }
        double FeatureAngle { get; set; }
        int ZoningType { get; set; }
        bool AnalysisQualityMesh { get; set; }
        int MetricType { get; set; }
        double TargetMetric { get; set; }
        bool AggressivelyMeetTarget { get; set; }
        bool IntersectionLoops { get; set; }
    }

    /// <summary>
    /// The inflation settings of the assembly meshing driver.
    /// </summary>
    public interface IAssemblyMeshingInflationSettings
    {
        uint CollisionAvoidanceMethod { get; set; }
        uint FixFirstLayer { get; set; }
        double GapFactor { get; set; }
        double AspectRatio { get; set; }
        double FilletRatio { get; set; }
        uint UsePostSmoothing { get; set; }
        uint ExpansionType { get; set; }
        double MaximumAngle { get; set; }
        uint SingleSteps { get; set; }
        uint SmoothingIterations { get; set; }
    }

    /// <summary>
    /// The size settings of the selective meshing driver.
    /// </summary>
    public interface ISelectiveMeshingDriverSizeSettings
    {
        uint AdvancedSizeFunction { get; set; }
        int ProximitySourceType { get; set; }
        double ProximityMinSizeSF { get; set; }
        double FullAssemblyDiagonal { get; set; }
        double ActiveAssemblyDiagonal { get; set; }
        double ElementSize { get; set; }
        double MinSizeSF { get; set; }
        double MaxSizeSF { get; set; }
        double TransitionSF { get; set; }
        uint NumCellGapSF { get; set; }
        uint SmoothingOption { get; set; }
        double SpanningAngleSF { get; set; }
        double Relevance { get; set; }
        bool UseFixedSFForSheets { get; set; }
    }

    /// <summary>
    /// The inflation settings of the selective meshing driver.
    /// </summary>
    public interface ISelectiveMeshingInflationSettings
    {
        uint CollisionAvoidanceMethod { get; set; }
        uint FixFirstLayer { get; set; }
        double GapFactor { get; set; }
        double AspectRatio { get; set; }
        double FilletRatio { get; set; }
        uint UsePostSmoothing { get; set; }
        uint ExpansionType { get; set; }
        double MaximumAngle { get; set; }
        uint SingleSteps { get; set; }
        uint SmoothingIterations { get; set; }
    }

    /// <summary>
    /// Inflation properties exposed through TUI.
    /// </summary>
    public interface IInflationControls
    {
        double AspectRatio { get; set; }
        uint CollisionAvoidanceMethod { get; set; }
        uint ExpansionType { get; set; }
        double FilletRatio { get; set; }
        uint FixFirstLayer { get; set; }
        double GapFactor { get; set; }
        double MaximumAngle { get; set; }
        uint SingleSteps { get; set; }
        uint SmoothingIterations { get; set; }
    }

    /// <summary>
    /// The volume mesh options of the assembly meshing driver.
    /// </summary>
    public interface IVolumeMeshControl
    {
        int VolumeMeshInputModelOperation { get; set; }
        int VolumeMeshFillType { get; set; }
        int VolumeMeshTransitionOption { get; set; }
        string VolumeMeshInputSizeFieldFileName { get; set; }
        string VolumeMeshOutputFileName { get; set; }
    }

    /// <summary>
    /// Computes meshing defaults and finds sweepable bodies.
    /// </summary>
    public interface IMeshingAttributes
    {
        double ComputeMaxFaceSizeSF(uint resolutionCenter, double resolution, double diagonal);
        double ComputeGrowthRateSF(uint transitionOption, double resolution);
        int ComputeNumCellGapSF(double resolution);
        double ComputeCurvatureNormalAngleSF(uint spanAngleCenter, double resolution);
        IEnumerable<IWrapReference> FindSweepableBodies(IConfiguration configuration);
    }

    /// <summary>
    /// The progress of a meshing run.
    /// </summary>
    public interface IMeshingProgress
    {
        bool IsMeshingInterrupted();
        void SetMeshingInterrupt();
        string GetMeshingProgressInformation(out int percentageDone);
    }

    /// <summary>
    /// The driver initializer: binds a driver to the managers of a configuration.
    /// </summary>
    public interface IMeshingDriverInitializer
    {
        void Initialize(IMeshingDriver driver, IConfiguration configuration);
    }
}
