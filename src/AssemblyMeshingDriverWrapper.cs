using System.Collections.Generic;
using System.Linq;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    using Interop = Melmedex.Common.Interop;

    /// <summary>
    /// The mesh management class in the driver layer.
    /// Implementation - Wrapper.
    /// </summary>
    public class AssemblyMeshingDriverWrapper : MeshingDriverWrapper, IAssemblyMeshingDriver
    {
        /// <summary>
        /// This holds the same engine object as the base _driver, typed to the assembly interface.
        /// Both references must stay on one instance.
        /// </summary>
        private readonly Interop.DortaVel.IAssemblyMeshingDriver _assemblyMeshingDriver;

        /// <summary>
        /// Constructor.  This is the only place that a concrete instance of
        /// IAssemblyMeshingDriver should ever be created.  DortaVel will always be
        /// the addin responsible for creation of the concrete driver.
        /// </summary>
        public AssemblyMeshingDriverWrapper()
            : base(new Interop.DortaVel.AssemblyMeshingDriver())
        {
            // The base constructor has already run, including the model manager mode switch,
            // before this cast. If the engine object does not implement the assembly interface,
            // this is null and the settings objects below receive null.
            _assemblyMeshingDriver = _driver as Interop.DortaVel.IAssemblyMeshingDriver;

            // The settings objects share the driver reference instead of copying values. Reads and
            // writes go straight to the engine, so they are never stale.
            SizeSettings = new AssemblyMeshingDriverSizeSettings(_assemblyMeshingDriver);
            SewSettings = new AssemblyMeshingSewSettings(_assemblyMeshingDriver);
            WrapSettings = new AssemblyMeshingWrapSettings(_assemblyMeshingDriver);
            // InflationControls below exposes the same engine properties. A write through either
            // object is visible through the other.
            InflationSettings = new AssemblyMeshingInflationSettings(_assemblyMeshingDriver);
        }

        /// <summary>Gets the size settings of this MeshingDriver.</summary>
        /// <value>IAssemblyMeshingDriverSizeSettings.</value>
        public IAssemblyMeshingDriverSizeSettings SizeSettings { get; }

        /// <summary>Gets the sewing settings of this MeshingDriver.</summary>
        /// <value>IAssemblyMeshingSewSettings.</value>
        public IAssemblyMeshingSewSettings SewSettings { get; }

        /// <summary>Gets the wrapping settings of this MeshingDriver.</summary>
        /// <value>IAssemblyMeshingWrapSettings.</value>
        public IAssemblyMeshingWrapSettings WrapSettings { get; }

        /// <summary>Gets the inflation settings of this MeshingDriver.</summary>
        /// <value>IAssemblyMeshingInflationSettings.</value>
        public IAssemblyMeshingInflationSettings InflationSettings { get; }

        /// <summary>Initializes the topology of the driver.</summary>
        /// <param name="topologyInputs">Topology inputs that the driver needs.</param>
        public void InitializeTopology(MeshingDriverTopologyInput topologyInputs)
        {
            // The wrapper input is converted into a fresh raw struct on each call. Later changes
            // to topologyInputs do not reach the engine until this is called again.
            _assemblyMeshingDriver.InitializeTopology(DortaVelWrapperFactory.Convert(topologyInputs));
        }

        /// <summary>Run wrapping.</summary>
        public void ExecuteWrappingOperation()
        {
            // This delegates directly to the engine. The wrap settings should be set before the
            // call, because they are read from the engine.
            _assemblyMeshingDriver.ExecuteWrappingOperation();
        }

        /// <summary>Run mesher.</summary>
        public void ExecuteSurfaceToVolumeMesh()
        {
            // This runs after the volume mesh options and input size field file name have been set
            // on the engine.
            _assemblyMeshingDriver.ExecuteSurfaceToVolumeMesh();
        }

        /// <summary>
        /// Gets and sets the generated config Id.
        /// </summary>
        public uint GeneratedConfigId
        {
            get
            {
                // This is a pass-through with no caching, so the value reflects whatever the
                // engine last produced or was given.
                return _assemblyMeshingDriver.GeneratedConfigId;
            }
            set
            {
                _assemblyMeshingDriver.GeneratedConfigId = value;
            }
        }

        /// <summary>
        /// Return list of mesh controls in the same order that used in ReferenceMapping in ETRM Container.
        /// </summary>
        /// <param name="index">Index in the collection.</param>
        /// <returns>Collection of reference ids.</returns>
        public ICollection<ulong> GetMeshControlReferenceIdsForETRMMapping(uint index)
        {
            // The caller's index is one-based, so the engine is passed the index minus one. The
            // index is cast to int first, so an index above int.MaxValue wraps negative.
            int zeroBasedIndex = (int)index - 1;
            // The engine fills the out collection. Its order is the mapping order the caller
            // relies on, and it is preserved below.
            _assemblyMeshingDriver.GetMeshControlRefIdsForETRMMapping(zeroBasedIndex, out IAnsUINTColl nodesMappingRefIds);

            // Engine uint ids are widened to ulong and materialized into a list, so the result
            // does not hold the COM collection.
            return AnsCoreObjectsWrapperFactory.CreateInstance(nodesMappingRefIds).Select(refId => (ulong)refId).ToList();
        }

        /// <summary>
        /// Called when user creates a new meshing construction geometry with ref ids.
        /// </summary>
        /// <param name="refIds">Collection of reference ids attached to the new mesh control.</param>
        /// <param name="primitiveIds">Collection of primitive ids attached to the new mesh control.</param>
        public void SetConstructionGeometryRefIds(ICollection<uint> refIds, ICollection<uint> primitiveIds)
        {
            // Both collections are converted to engine collections separately. Keeping the two
            // arguments in the same order matters if entries correspond by position.
            _assemblyMeshingDriver.SetConstructionGeometryRefIds(AnsCoreObjectsWrapperFactory.CreateInstance(refIds),
                AnsCoreObjectsWrapperFactory.CreateInstance(primitiveIds));
        }

        /// <summary>Gets or sets the wrapping operation.</summary>
        public int WrapInputModelOperation
        {
            get
            {
                // This is an integer code passed through unchanged. No validation is done here, so
                // the engine decides which values are accepted.
                return _assemblyMeshingDriver.WrapInputModelOperation;
            }
            set
            {
                _assemblyMeshingDriver.WrapInputModelOperation = value;
            }
        }

        /// <summary>Gets the wrap output size field file name.</summary>
        public string WrapOutputSizeFieldFileName => _assemblyMeshingDriver.WrapOutputSizeFieldFileName;

        /// <summary>Gets or Sets the Volume Mesh input model operation.</summary>
        public int VolumeMeshInputModelOperation
        {
            get
            {
                // This is an integer code passed through unchanged, like the wrap operation.
                return _assemblyMeshingDriver.VolumeMeshInputModelOperation;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshInputModelOperation = value;
            }
        }

        /// <summary>Gets or Sets the Volume Mesh input size field file name.</summary>
        public string VolumeMeshInputSizeFieldFileName
        {
            get
            {
                // This file name is handed to the engine as is. No path check or existence check
                // is done here.
                return _assemblyMeshingDriver.VolumeMeshInputSizeFieldFileName;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshInputSizeFieldFileName = value;
            }
        }

        /// <summary>Gets the Volume Mesh output file name.</summary>
        public string VolumeMeshOutputFileName => _assemblyMeshingDriver.VolumeMeshOutputFileName;

        /// <summary>Gets or Sets the Volume Mesh fill type.</summary>
        public int VolumeMeshFillType
        {
            get
            {
                // This integer code is passed through without range checks.
                return _assemblyMeshingDriver.VolumeMeshFillType;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshFillType = value;
            }
        }

        /// <summary>Gets or Sets the Volume Mesh transition option.</summary>
        public int VolumeMeshTransitionOption
        {
            get
            {
                // This integer code is passed through without range checks.
                return _assemblyMeshingDriver.VolumeMeshTransitionOption;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshTransitionOption = value;
            }
        }

        /// <summary>Gets the volume mesh control.</summary>
        public IVolumeMeshControl VolumeMeshControl => new VolumeMeshControl(_assemblyMeshingDriver);

        /// <summary>Gets the inflation control.</summary>
        public IInflationControls InflationControls => new InflationControlsWrapper(_assemblyMeshingDriver);
    }
    /// <summary>
    /// This class is instantiated to create a wrapped version of the "assembly mesh"
    /// properties defined in the IAssemblyMeshingDriver interop interface.
    /// </summary>
    public class AssemblyMeshingInflationSettings : IAssemblyMeshingInflationSettings
    {
        /// <summary>
        /// This is the same engine driver the owning AssemblyMeshingDriverWrapper holds. It is
        /// never reassigned after construction.
        /// </summary>
        private Interop.DortaVel.IAssemblyMeshingDriver _driver;

        /// <summary>Constructor.</summary>
        /// <param name="driver">The meshing driver that will be exposing this settings object.</param>
        public AssemblyMeshingInflationSettings(Interop.DortaVel.IAssemblyMeshingDriver driver)
        {
            // This stores the reference without a null check. A null driver fails only on first
            // property access.
            _driver = driver;
        }

        /// <summary>Gets/Sets InflationCollisionAvoidanceMethod.</summary>
        public uint CollisionAvoidanceMethod
        {
            get
            {
                // Every property here reads and writes the engine directly. The only state held in
                // this class is the driver reference.
                return _driver.InflationCollisionAvoidanceMethod;
            }
            set
            {
                _driver.InflationCollisionAvoidanceMethod = value;
            }
        }

        /// <summary>Gets/Sets InflationFixFirstLayer.</summary>
        public uint FixFirstLayer
        {
            get
            {
                return _driver.InflationFixFirstLayer;
            }
            set
            {
                _driver.InflationFixFirstLayer = value;
            }
        }

        /// <summary>Gets/Sets InflationGapFactor.</summary>
        public double GapFactor
        {
            get
            {
                return _driver.InflationGapFactor;
            }
            set
            {
                _driver.InflationGapFactor = value;
            }
        }

        /// <summary>Gets/Sets InflationAspectRatio.</summary>
        public double AspectRatio
        {
            get
            {
                return _driver.InflationAspectRatio;
            }
            set
            {
                _driver.InflationAspectRatio = value;
            }
        }

        /// <summary>Gets/Sets InflationFilletRatio.</summary>
        public double FilletRatio
        {
            get
            {
                return _driver.InflationFilletRatio;
            }
            set
            {
                _driver.InflationFilletRatio = value;
            }
        }

        /// <summary>Gets/Sets InflationUsePostSmoothing.</summary>
        public uint UsePostSmoothing
        {
            get
            {
                return _driver.InflationUsePostSmoothing;
            }
            set
            {
                _driver.InflationUsePostSmoothing = value;
            }
        }

        /// <summary>Gets/Sets InflationExpansionType.</summary>
        public uint ExpansionType
        {
            get
            {
                return _driver.InflationExpansionType;
            }
            set
            {
                _driver.InflationExpansionType = value;
            }
        }

        /// <summary>Gets/Sets InflationMaximumAngle.</summary>
        public double MaximumAngle
        {
            get
            {
                return _driver.InflationMaximumAngle;
            }
            set
            {
                _driver.InflationMaximumAngle = value;
            }
        }

        /// <summary>Gets/Sets InflationSingleSteps.</summary>
        public uint SingleSteps
        {
            get
            {
                return _driver.InflationSingleSteps;
            }
            set
            {
                _driver.InflationSingleSteps = value;
            }
        }

        /// <summary>Gets/Sets InflationSmoothingIterations.</summary>
        public uint SmoothingIterations
        {
            get
            {
                return _driver.InflationSmoothingIterations;
            }
            set
            {
                _driver.InflationSmoothingIterations = value;
            }
        }
    }
    /// <summary>
    /// This class is instantiated to create a wrapped version of the "assembly mesh"
    /// properties defined in the IAssemblyMeshingDriver interop interface.
    /// </summary>
    public class AssemblyMeshingSewSettings : IAssemblyMeshingSewSettings
    {
        /// <summary>
        /// This is the shared engine driver. Sewing values live only in the engine.
        /// </summary>
        private Interop.DortaVel.IAssemblyMeshingDriver _driver;

        /// <summary>Constructor.</summary>
        /// <param name="driver">The meshing driver that will be exposing this settings object.</param>
        public AssemblyMeshingSewSettings(Interop.DortaVel.IAssemblyMeshingDriver driver)
        {
            // The reference is stored unchecked. The first property access fails if it is null.
            _driver = driver;
        }

        /// <summary>Feature Angle Sewing option.</summary>
        public double FeatureAngle
        {
            get
            {
                // This is separate from WrapSettings.FeatureAngle. Sewing and wrapping use
                // distinct engine properties.
                return _driver.SewingFeatureAngle;
            }
            set
            {
                _driver.SewingFeatureAngle = value;
            }
        }

        /// <summary>Metric Type Sewing option.</summary>
        public int MetricType
        {
            get
            {
                // This integer code is passed through without range checks.
                return _driver.SewingMetricType;
            }
            set
            {
                _driver.SewingMetricType = value;
            }
        }

        /// <summary>Target Metric for Sewing option.</summary>
        public double TargetMetric
        {
            get
            {
                return _driver.SewingTargetMetric;
            }
            set
            {
                _driver.SewingTargetMetric = value;
            }
        }

        /// <summary>Aggressively meet Target Metric for Sewing option.</summary>
        public bool AggressivelyMeetTarget
        {
            get
            {
                return _driver.SewingAggressivelyMeetTarget;
            }
            set
            {
                _driver.SewingAggressivelyMeetTarget = value;
            }
        }
    }
    /// <summary>
    /// This class is instantiated to create a wrapped version of the "assembly mesh"
    /// properties defined in the IAssemblyMeshingDriver interop interface.
    /// </summary>
    public class AssemblyMeshingWrapSettings : IAssemblyMeshingWrapSettings
    {
        /// <summary>
        /// This is the shared engine driver. Wrapping values live only in the engine.
        /// </summary>
        private Interop.DortaVel.IAssemblyMeshingDriver _driver;

        /// <summary>Constructor.</summary>
        /// <param name="driver">The meshing driver that will be exposing this settings object.</param>
        public AssemblyMeshingWrapSettings(Interop.DortaVel.IAssemblyMeshingDriver driver)
        {
            // The reference is stored unchecked, the same as in the other settings classes.
            _driver = driver;
        }

        /// <summary>Sag tolerance for wrapping.</summary>
        public double SagTolerance
        {
            get
            {
                return _driver.WrapSagTolerance;
            }
            set
            {
                _driver.WrapSagTolerance = value;
            }
        }

        /// <summary>Conformal faceting during wrapping.</summary>
        public bool ConformalFaceting
        {
            get
            {
                return _driver.WrapConformalFaceting;
            }
            set
            {
                _driver.WrapConformalFaceting = value;
            }
        }

        /// <summary>Feature angle during wrapping.</summary>
        public double FeatureAngle
        {
            get
            {
                return _driver.WrapFeatureAngle;
            }
            set
            {
                _driver.WrapFeatureAngle = value;
            }
        }

        /// <summary>Zoning type during wrapping.</summary>
        public int ZoningType
        {
            get
            {
                // The engine property is spelled WrapZonningType. The public name differs, so
                // searches for either name miss the other.
                return _driver.WrapZonningType;
            }
            set
            {
                _driver.WrapZonningType = value;
            }
        }

        /// <summary>Analysis quality during wrapping.</summary>
        public bool AnalysisQualityMesh
        {
            get
            {
                return _driver.WrapAnalysisQualityMesh;
            }
            set
            {
                _driver.WrapAnalysisQualityMesh = value;
            }
        }

        /// <summary>Metric type during wrapping.</summary>
        public int MetricType
        {
            get
            {
                // This is separate from SewSettings.MetricType, which maps to a different engine
                // property.
                return _driver.WrapMetricType;
            }
            set
            {
                _driver.WrapMetricType = value;
            }
        }

        /// <summary>Target metric during wrapping.</summary>
        public double TargetMetric
        {
            get
            {
                return _driver.WrapTargetMetric;
            }
            set
            {
                _driver.WrapTargetMetric = value;
            }
        }

        /// <summary>Aggressively meeting target metric during wrapping.</summary>
        public bool AggressivelyMeetTarget
        {
            get
            {
                return _driver.WrapAggressivelyMeetTarget;
            }
            set
            {
                _driver.WrapAggressivelyMeetTarget = value;
            }
        }

        /// <summary>Intersection loop during wrapping.</summary>
        public bool IntersectionLoops
        {
            get
            {
                return _driver.WrapIntersectionLoops;
            }
            set
            {
                _driver.WrapIntersectionLoops = value;
            }
        }
    }
    /// <summary>
    /// This class is instantiated to create a wrapped version of the "assembly mesh"
    /// properties defined in the IAssemblyMeshingDriver interop interface.
    /// </summary>
    public class AssemblyMeshingDriverSizeSettings : IAssemblyMeshingDriverSizeSettings
    {
        /// <summary>
        /// This is the shared engine driver. The size function values live only in the engine.
        /// </summary>
        private Interop.DortaVel.IAssemblyMeshingDriver _driver;

        /// <summary>Constructor.</summary>
        /// <param name="driver">The meshing driver that will be exposing this settings object.</param>
        public AssemblyMeshingDriverSizeSettings(Interop.DortaVel.IAssemblyMeshingDriver driver)
        {
            // The reference is stored unchecked. The first access fails if it is null.
            _driver = driver;
        }

        /// <summary>Gets/Sets ProximitySourceType.</summary>
        public int ProximitySourceType
        {
            get
            {
                return _driver.ProximitySourceType;
            }
            set
            {
                _driver.ProximitySourceType = value;
            }
        }

        /// <summary>Gets/Sets AdvancedSizeFunction.</summary>
        public int AdvancedSizeFunction
        {
            get
            {
                // This integer code is passed through with no range checks.
                return _driver.AdvancedSizeFunction;
            }
            set
            {
                _driver.AdvancedSizeFunction = value;
            }
        }

        /// <summary>Gets/Sets ProximityMinSizeSF.</summary>
        public double ProximityMinSizeSF
        {
            get
            {
                return _driver.ProximityMinSizeSF;
            }
            set
            {
                _driver.ProximityMinSizeSF = value;
            }
        }

        /// <summary>Gets/Sets ProximityMaxSizeSF.</summary>
        public double ProximityMaxSizeSF
        {
            get
            {
                return _driver.ProximityMaxSizeSF;
            }
            set
            {
                _driver.ProximityMaxSizeSF = value;
            }
        }

        /// <summary>Gets/Sets CurvatureMinSizeSF.</summary>
        public double CurvatureMinSizeSF
        {
            get
            {
                return _driver.CurvatureMinSizeSF;
            }
            set
            {
                _driver.CurvatureMinSizeSF = value;
            }
        }

        /// <summary>Gets/Sets CurvatureMaxSizeSF.</summary>
        public double CurvatureMaxSizeSF
        {
            get
            {
                return _driver.CurvatureMaxSizeSF;
            }
            set
            {
                _driver.CurvatureMaxSizeSF = value;
            }
        }

        /// <summary>Gets/Sets NumCellGapSF.</summary>
        public uint NumCellGapSF
        {
            get
            {
                // The cell count is unsigned here, while ComputeNumCellGapSF returns int. Callers
                // converting between them must handle negatives.
                return _driver.NumCellGapSF;
            }
            set
            {
                _driver.NumCellGapSF = value;
            }
        }

        /// <summary>Gets/Sets TransitionSF.</summary>
        public double TransitionSF
        {
            get
            {
                return _driver.TransitionSF;
            }
            set
            {
                _driver.TransitionSF = value;
            }
        }

        /// <summary>Gets/Sets SpanningAngleSF.</summary>
        public double SpanningAngleSF
        {
            get
            {
                return _driver.SpanningAngleSF;
            }
            set
            {
                _driver.SpanningAngleSF = value;
            }
        }
    }
}
