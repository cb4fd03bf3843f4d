using System;
using Melmedex.Common.Interop;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Core.FeatureNames;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    using Interop = Melmedex.Common.Interop;

    /// <summary>A factory class to create wrappers for mesh builder objects.</summary>
    public static class DortaVelWrapperFactory
    {
        /// <summary>Given a raw meshing context, create a wrapper object</summary>
        /// <param name="context">The raw meshing context</param>
        /// <returns>The meshing context wrapper object</returns>
        public static MeshingContext Convert(Interop.DortaVel._MeshingContext context)
        {
            // The raw context has no separate assembly id, so the wrapper's AssemblyId is filled
            // from the same config id as ConfigurationId.
            return new MeshingContext()
            {
                ConfigurationId = context._ConfigId,
                MeshId = context._MeshId,
                AssemblyId = context._ConfigId,
            };
        }

        /// <summary>Given a meshing context wrapper object, create the raw meshing context object</summary>
        /// <param name="context">The meshing context wrapper object</param>
        /// <returns>The raw meshing context object</returns>
        public static Interop.DortaVel._MeshingContext Convert(MeshingContext context)
        {
            // By default the engine receives the configuration id. The other id fields are not
            // consulted unless the feature check below passes.
            uint configId = context.ConfigurationId;
            // This is evaluated on every conversion, so a feature toggle takes effect on the next
            // context set, without rebuilding the driver.
            if (ModelManagerFeatureHelper.IsModelManagerEnabled())
            {
                // With model manager on, the engine is keyed by assembly, so AssemblyId replaces
                // the configuration id. The raw struct has one id slot, so only one of the two ids
                // ever reaches the engine.
                configId = context.AssemblyId;
            }
            // Only the config and mesh ids are carried. Any other state on the wrapper context is
            // dropped in this direction.
            return new Interop.DortaVel._MeshingContext()
            {
                _ConfigId = configId,
                _MeshId = context.MeshId
            };
        }

        /// <summary>Convert a meshing process state into the raw meshing process state.</summary>
        /// <param name="state">The meshing process state.</param>
        /// <returns>The raw meshing process state.</returns>
        public static Interop.DortaVel.MeshingProcessState Convert(Contracts.Enums.MeshingProcessState state)
        {
            // Both enums share their numeric values, so the state is cast by number.
            return (Interop.DortaVel.MeshingProcessState)state;
        }

        /// <summary>Given a Meshing Message object, create the wrapper object</summary>
        /// <param name="meshingMessageInfo">The Meshing Message object</param>
        /// <returns>The meshing message wrapper object</returns>
        public static MeshingMessageInformation Convert(Interop.DortaVel.MeshingMessageInfo meshingMessageInfo)
        {
            // This is a field-for-field copy. The ref and topology id lists are assigned as they
            // stand, with no count check against NumRefIds.
            return new MeshingMessageInformation
            {
                FileNameInternalUse = meshingMessageInfo._FileNameInternalUse,
                LineNumberInternalUse = meshingMessageInfo._LineNumberInternalUse,
                MessageId = meshingMessageInfo._MessageId,
                MessageSeverity = meshingMessageInfo._MessageSeverity,
                NumRefIds = meshingMessageInfo._NumRefIds,
                ObjRefId = meshingMessageInfo._ObjRefId,
                PartId = meshingMessageInfo._PartId,
                RefIdList = meshingMessageInfo._RefIdList,
                TopoIdList = meshingMessageInfo._TopoIdList,
            };
        }

        /// <summary>Convert the meshing driver topology input from the wrapper object to the raw signature.</summary>
        /// <param name="topologyInput">The wrapped topology input.</param>
        /// <returns>The raw, unwrapped object.</returns>
        public static Interop.DortaVel.TopologyDriverInput Convert(
            MeshingDriverTopologyInput topologyInput
            )
        {
            // This maps the wrapper input onto the raw engine struct that InitializeTopology
            // consumes. Each size-function field keeps its name with a leading underscore, so a
            // new input field needs a matching line here.
            return new Interop.DortaVel.TopologyDriverInput()
            {
                _PartId = topologyInput.PartId,
                _RefId = topologyInput.RefId,
                _Phase = topologyInput.Phase,
                _Behaviour = topologyInput.Behaviour,
                _MergeTolerance = topologyInput.MergeTolerance,
                _ProtectedTopos = topologyInput.ProtectedTopos != null ? AnsCoreObjectsWrapperFactory.CreateInstance(topologyInput.ProtectedTopos) : null,
                _HardProtectedTopos = null,
                _MeshingPriority = topologyInput.MeshingPriority,
                _KeepMidSideNodes = topologyInput.KeepMidSideNodes,
                _ProgramControlledMidSideNodes = topologyInput.ProgramControlledMidSideNodes,
                _UsePartBasedSF = topologyInput.UsePartBasedSF,
                _AdvSizeFunctionOpt = topologyInput.AdvSizeFunctionOpt,
                _CacheSizeFunction = topologyInput.CacheSizeFunction,
                _MinSizeSF = topologyInput.MinSizeSF,
                _MaxSizeSF = topologyInput.MaxSizeSF,
                _ProximityMinSizeSF = topologyInput.ProximityMinSizeSF,
                _NumCellsAcrossGapSF = topologyInput.NumCellsAcrossGapSF,
                _SpanningAngleSF = topologyInput.SpanningAngleSF,
                _TransitionSF = topologyInput.TransitionSF,
                _TransitionRatioSF = topologyInput.TransitionRatioSF,
                _ProximitySourcesSF = topologyInput.ProximitySourcesSF,
                _ElementSize = topologyInput.ElementSize,
                _Relevance = topologyInput.Relevance,
                _MeshBasedDefeatureTol = topologyInput.MeshBasedDefeatureTol,
                _RemovalHoleTolerance = topologyInput.RemovalHoleTolerance,
                _MaxLayersInThinRegion = topologyInput.MaxLayersInThinRegion,
                _ProximityOrientation = topologyInput.ProximityOrientation,
                _MeshElemShapeOpt = topologyInput.MeshElemShapeOpt
            };
        }

        /// <summary>Convert the meshing driver MeshingProgress from the raw signature to the wrapper object.</summary>
        /// <param name="meshingProgress">The input from the driver layer.</param>
        /// <returns>The wrapper object.</returns>
        public static IMeshingProgress Convert(
            Interop.DortaVel.IMeshingProgress meshingProgress)
        {
            // A null raw progress maps to null rather than to a wrapper around null, so callers
            // can test the result for null.
            if (meshingProgress != null)
            {
                return new MeshingProgressWrapper(meshingProgress);
            }
            return null;
        }

        /// <summary>Convert the meshing driver MeshingProgress from the wrapper object into the raw API object.</summary>
        /// <param name="meshingProgress">The wrapped object.</param>
        /// <returns>The raw, unwrapped object.</returns>
        public static Interop.DortaVel.IMeshingProgress Convert(
            IMeshingProgress meshingProgress)
        {
            // Only objects created by this factory can be unwrapped. Any other IMeshingProgress
            // implementation, or null, yields null, so the engine then gets no progress object.
            return (meshingProgress as MeshingProgressWrapper)?.RawMeshingProgress;
        }

        /// <summary>Convert the meshing driver IMeshingState from the raw signature to the wrapper object.</summary>
        /// <param name="meshingState">The input from the driver layer.</param>
        /// <returns>The wrapper object.</returns>
        public static IMeshingState Convert(
            Interop.DortaVel.IMeshingState meshingState)
        {
            // The null check mirrors the progress conversion, so an absent engine state stays null
            // on the wrapper side.
            if (meshingState != null)
            {
                return new MeshingStateWrapper(meshingState);
            }
            return null;
        }

        /// <summary>Convert the meshing driver IMeshingState from the wrapper object into the raw API object.</summary>
        /// <param name="meshingState">The wrapped object.</param>
        /// <returns>The raw, unwrapped object.</returns>
        public static Interop.DortaVel.IMeshingState Convert(
            IMeshingState meshingState)
        {
            // A state that is not a MeshingStateWrapper converts to null. Only states obtained
            // from this layer can be written back to the engine.
            return (meshingState as MeshingStateWrapper)?.RawMeshingState;
        }
    }
}
