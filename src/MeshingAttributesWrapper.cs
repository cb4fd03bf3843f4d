using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.CfgMgmt.Contracts.Enums;
using Melmedex.Study.Core.PartManagement.Contracts;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Core.ReferenceManager.Contracts;
using Melmedex.Study.Core.ReferenceManager.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    using Interop = Melmedex.Common.Interop;

    /// <summary>Wrapper class for handling interop abstraction of meshing attributes.</summary>
    public class MeshingAttributesWrapper : IMeshingAttributes
    {
        /// <summary>
        /// This object is created once per wrapper. FindSweepableBodies reinitializes its part
        /// manager state on each call.
        /// </summary>
        private Interop.DortaVel.IMeshingAttributes _meshingAttributes;

        /// <summary> Constructor.</summary>
        public MeshingAttributesWrapper()
        {
            // Each wrapper owns its own engine attributes object, so instances do not share
            // initialization state.
            _meshingAttributes = new Interop.DortaVel.MeshingAttributes();
        }

        /// <summary>Gets raw, interop meshing attributes object.</summary>
        public Interop.DortaVel.IMeshingAttributes RawMeshingAttributes { get {return _meshingAttributes;}}

        #region Meshing Attributes Functions

        /// <summary>
        /// Computes the proper default maximum face size for an advanced size function spanning angle and proximity layers..
        /// </summary>
        /// <param name="resolutionCenter">The Meshing Resolution resolution center of the model.</param>
        /// <param name="resolution">The Meshing Resolution (initial value: 2).</param>
        /// <param name="diagonal">Diagonal.</param>
        /// <returns>The default maximum face meshing size for this part and resolution specification.</returns>
        public double ComputeMaxFaceSizeSF(uint resolutionCenter, double resolution, double diagonal)
        {
            // All Compute methods delegate to the engine. The defaults are computed there, not in
            // this class.
            return _meshingAttributes.ComputeMaxFaceSizeSF(resolutionCenter, resolution, diagonal);
        }

        /// <summary>
        /// Computes the proper default growth rate for a local size function based on the Meshing Resolution.
        /// </summary>
        /// <param name="transitionOption">TransitionOption.</param>
        /// <param name="resolution">Resolution of the model.</param>
        /// <returns>The default growth rate of the local size function.</returns>
        public double ComputeGrowthRateSF(uint transitionOption, double resolution)
        {
            return _meshingAttributes.ComputeGrowthRateSF(transitionOption, resolution);
        }

        /// <summary>
        /// Computes the proper default number of cells across gaps for a proximity layer. Proximity layers detect the nearest proximity
        /// layer and will refine the mesh nearby where the gap between any two layers is increasingly smaller.
        /// </summary>
        /// <param name="resolution">The Meshing Resolution (initial value: 2).</param>
        /// <returns>The default number of cells across gap for a proximity layer.</returns>
        public int ComputeNumCellGapSF(double resolution)
        {
            // This returns int, while the size settings store the cell count as uint.
            return _meshingAttributes.ComputeNumCellGapSF(resolution);
        }

        /// <summary>
        /// Computes the proper default maximum normal angle between adjacent faces for the Spanning Angle of an advanced size function.
        /// </summary>
        /// <param name="spanAngleCenter">The Meshing Resolution resolution center of the model.</param>
        /// <param name="resolution">The Meshing Resolution (initial value: 2).</param>
        /// <returns>The default maximum normal angle between adjacent faces for the spanning angle.</returns>
        public double ComputeCurvatureNormalAngleSF(uint spanAngleCenter, double resolution)
        {
            return _meshingAttributes.ComputeCurvatureNormalAngleSF(spanAngleCenter, resolution);
        }

        /// <summary>Given a configuration, determine which bodies are sweepable.</summary>
        /// <param name="configuration">Parts must be loaded which the target configuration depends upon.</param>
        /// <returns>IWrapReference collection.</returns>
        public IEnumerable<IWrapReference> FindSweepableBodies(IConfiguration configuration)
        {
            // This is read before the part manager is checked, so a null configuration throws here
            // rather than yielding nothing.
            IWrapReferenceManager referenceManager = configuration.ReferenceManager;
            Interop.DSPartMgr.IPmPartMgr partMgr = PmPartMgrWrapperFactory.GetRawPmPartMgr(configuration.PartManager);
            // Without a raw part manager, the sequence is empty. The same is true without a
            // reference manager.
            if (partMgr != null)
            {
                if (referenceManager == null)
                {
                    // This exits before engine initialization, so the attributes object keeps its
                    // previous part manager state.
                    yield break;
                }
                // The engine must be initialized with the part manager before querying any part.
                // Because this is an iterator, the call runs only when enumeration starts, not
                // when FindSweepableBodies is called.
                _meshingAttributes.InitializeMeshingAttributesUsingPmPartMgr(0, partMgr);

                // Results are streamed in component order. A part reached through two components
                // is queried and yielded twice.
                foreach (IConfigurationComponent configComponent in configuration.ConfigurationComponents)
                {
                    IEnumerable<IPart> parts = GetPartsFromConfigurationComponent(configComponent);
                    foreach (IPart part in parts)
                    {
                        IEnumerable<IWrapReference> wrapRefsForPart = FindSweepableBodiesForPart(referenceManager, part);
                        foreach (IWrapReference refer in wrapRefsForPart)
                        {
                            yield return refer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This flattens the component tree depth-first. Body components are leaves; any other type
        /// recurses into its children.
        /// </summary>
        private IEnumerable<IPart> GetPartsFromConfigurationComponent(IConfigurationComponent configurationComponent)
        {
            // A body contributes its Part even if that part is null, and a null part fails when
            // part.Id is read later.
            if (configurationComponent.ComponentType == ComponentType.Body)
            {
                yield return configurationComponent.Part;
            }
            else
            {
                foreach (IConfigurationComponent childConfigurationComponent in configurationComponent.ConfigurationComponents)
                {
                    IEnumerable<IPart> parts = GetPartsFromConfigurationComponent(childConfigurationComponent);
                    foreach (IPart part in parts)
                    {
                        yield return part;
                    }
                }
            }
        }

        /// <summary>
        /// Each part is queried separately, so a COM failure on one part does not stop the others.
        /// </summary>
        private IEnumerable<IWrapReference> FindSweepableBodiesForPart(IWrapReferenceManager referenceManager, IPart part)
        {
            IEnumerable<uint> sweepableBodies;

            try
            {
                // The engine returns body reference ids for the part. They are resolved against
                // the reference manager below.
                IAnsUINTColl sweepableBodyRefs = _meshingAttributes.FindSweepableBodiesOnPart(part.Id);
                sweepableBodies = AnsCoreObjectsWrapperFactory.CreateEnumerableInstance(sweepableBodyRefs);
            }
            catch (COMException)
            {
                // The query can throw if no body on the part is sweepable. Return nothing.
                yield break;
            }

            // This is enumerated outside the try block, so a COM error raised during lazy
            // enumeration is not caught here.
            foreach (uint swRefId in sweepableBodies)
            {
                // The returned ids are looked up as body references. Ids unknown to the manager or
                // not geometry are dropped.
                IWrapReference wrapRef = referenceManager.GetReference(EntityType.ETBody, swRefId);
                // Only geometry references whose topology is Body are yielded. Other topology
                // types for the same id are filtered out.
                if (wrapRef is IWrapGeometryReference geometryReference && geometryReference.TopologyType == WrappedTopologyType.Body)
                {
                    yield return wrapRef;
                }
            }
        }

        #endregion
    }
}
