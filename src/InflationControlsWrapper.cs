/*
 * Exposes the inflation settings of an assembly meshing driver by forwarding each property read
 * and write straight to the matching Inflation-prefixed property of the interop driver. No value
 * is cached, so each read returns the driver's current value. AssemblyMeshingDriverWrapper builds
 * a new instance on every InflationControls read. All of those instances, like
 * AssemblyMeshingInflationSettings, touch the same driver properties, so a change made through one
 * is seen through the others.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    using Interop = Melmedex.Common.Interop;

    /// <summary>
    /// Exposes inflation properties through TUI.
    /// </summary>
    public class InflationControlsWrapper : IInflationControls
    {
        /// <summary>
        /// The only state held; it is set once in the constructor and shared with any other wrapper
        /// built on the same driver.
        /// </summary>
        private readonly Interop.DortaVel.IAssemblyMeshingDriver _assemblyMeshingDriver;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="assemblyMeshingDriver">Meshing driver.</param>
        public InflationControlsWrapper(Interop.DortaVel.IAssemblyMeshingDriver assemblyMeshingDriver)
        {
            // The driver is not checked for null, so a null driver fails only on the first
            // property access.
            _assemblyMeshingDriver = assemblyMeshingDriver;
        }

        /// <inheritdoc />
        public double AspectRatio
        {
            get { return _assemblyMeshingDriver.InflationAspectRatio; }
            // Values are passed through unchanged, and any range check is left to the driver.
            set { _assemblyMeshingDriver.InflationAspectRatio = value; }

        }

        /// <inheritdoc />
        public uint CollisionAvoidanceMethod
        {
            get { return _assemblyMeshingDriver.InflationCollisionAvoidanceMethod; }
            set { _assemblyMeshingDriver.InflationCollisionAvoidanceMethod = value; }
        }

        /// <inheritdoc />
        public uint ExpansionType
        {
            get { return _assemblyMeshingDriver.InflationExpansionType; }
            set { _assemblyMeshingDriver.InflationExpansionType = value; }
        }

        /// <inheritdoc />
        public double FilletRatio
        {
            get { return _assemblyMeshingDriver.InflationFilletRatio; }
            set { _assemblyMeshingDriver.InflationFilletRatio = value; }
        }

        /// <inheritdoc />
        public uint FixFirstLayer
        {
            get { return _assemblyMeshingDriver.InflationFixFirstLayer; }
            set { _assemblyMeshingDriver.InflationFixFirstLayer = value; }
        }

        /// <inheritdoc />
        public double GapFactor
        {
            get { return _assemblyMeshingDriver.InflationGapFactor; }
            set { _assemblyMeshingDriver.InflationGapFactor = value; }
        }

        /// <inheritdoc />
        public double MaximumAngle
        {
            get { return _assemblyMeshingDriver.InflationMaximumAngle; }
            set { _assemblyMeshingDriver.InflationMaximumAngle = value; }
        }

        /// <inheritdoc />
        public uint SingleSteps
        {
            get { return _assemblyMeshingDriver.InflationSingleSteps; }
            set { _assemblyMeshingDriver.InflationSingleSteps = value; }
        }

        /// <inheritdoc />
        public uint SmoothingIterations
        {
            // Like the other counts here, the uint is forwarded as given, so zero reaches the
            // driver unchanged.
            get { return _assemblyMeshingDriver.InflationSmoothingIterations; }
            set { _assemblyMeshingDriver.InflationSmoothingIterations = value; }
        }

    }

}
