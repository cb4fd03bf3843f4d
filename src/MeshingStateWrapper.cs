/*
 * Adapts the interop meshing state to the contract interface. Every member forwards to the wrapped
 * object, converting enums by numeric value and reference ids to the widths the interop calls
 * take. The class keeps no state besides the wrapped object, so every read reflects the interop
 * state at the moment of the call.
 */
using Melmedex.Study.Core.GarveVan.Logic;
using System.Collections.Generic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class MeshingStateWrapper : IMeshingState
    {
        private readonly Common.Interop.DortaVel.IMeshingState _meshingState;
        /// <summary>
        /// The wrapped state is not null-checked, so a null argument only fails when a member is
        /// called.
        /// </summary>
        public MeshingStateWrapper(Common.Interop.DortaVel.IMeshingState meshingState)
        {
            _meshingState = meshingState;
        }
        public Common.Interop.DortaVel.IMeshingState RawMeshingState => _meshingState;

        /// <summary>
        /// These enum casts map by underlying value, not by member name, so the contract and
        /// interop MeshingProcessState values must match one to one.
        /// </summary>
        public MeshingProcessState GetConfigurationState()
        {
            return (MeshingProcessState)RawMeshingState.GetConfigurationState();
        }
        public MeshingProcessState GetActiveConfigurationState()
        {
            return (MeshingProcessState)RawMeshingState.GetActiveConfigurationState();
        }
        public void SetConfigurationState(MeshingProcessState state)
        {
            RawMeshingState.SetConfigurationState((Common.Interop.DortaVel.MeshingProcessState)state);
        }
        /// <summary>
        /// SetActive and IsActive pass the 64-bit id through unchanged, unlike most of the query
        /// methods below.
        /// </summary>
        public void SetActive(ulong referenceId, bool active)
        {
            RawMeshingState.SetActive(referenceId, active);
        }
        public void SetMeshed(ulong iReferenceId)
        {
            RawMeshingState.SetMeshed(iReferenceId);
        }
        public void SetNeedsMeshed(ulong iReferenceId)
        {
            RawMeshingState.SetNeedsMeshed(iReferenceId);
        }
        public void SetSuppressed(ulong iReferenceId)
        {
            RawMeshingState.SetSuppressed(iReferenceId);
        }
        public void SetUnSuppressed(ulong iReferenceId)
        {
            RawMeshingState.SetUnSuppressed(iReferenceId);
        }
        public void SetNeedsConnected(ulong iReferenceId)
        {
            RawMeshingState.SetNeedsConnected(iReferenceId);
        }

        public bool IsActive(ulong referenceId)
        {
            return RawMeshingState.isActive(referenceId);
        }
        /// <summary>
        /// The explicit uint cast keeps only the low 32 bits in an unchecked context, so an id of
        /// 4294967297 is queried as 1.
        /// </summary>
        public bool IsReferenceInitialized(ulong referenceId)
        {
            return RawMeshingState.isReferenceInitialized((uint)referenceId);
        }

        /// <summary>
        /// The ids are already uint here, so no narrowing happens, unlike in the single-id queries.
        /// </summary>
        public bool IsEntityListMeshed(ICollection<uint> referencesToCheck)
        {
            return RawMeshingState.isEntityListMeshed(GarveVanWrapperFactory.CreateInstance(referencesToCheck));
        }
        public bool IsFailed(ulong referenceId)
        {
            return RawMeshingState.isFailed((uint)referenceId);
        }
        public bool IsMeshed(ulong referenceId)
        {
            return RawMeshingState.isMeshed((uint)referenceId);
        }
        public bool IsSuppressed(ulong referenceId)
        {
            return RawMeshingState.isSuppressed((uint)referenceId);
        }
        public bool IsConnected(ulong referenceId)
        {
            return RawMeshingState.isConnected((uint)referenceId);
        }

        public bool IsNeedsConnected(ulong referenceId)
        {
            return RawMeshingState.isNeedsConnected((uint)referenceId);
        }
        /// <summary>
        /// The interop result is returned unchanged, and the update mode is converted by numeric
        /// value like the other enums.
        /// </summary>
        public bool Refresh(UpdateState updateState)
        {
            return RawMeshingState.Refresh((Common.Interop.DortaVel.UpdateState)updateState);
        }
       
        public void ClearMessageInformation()
        {
            RawMeshingState.ClearMessageInfo();
        }
    }
}
