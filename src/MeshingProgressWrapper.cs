/*
 * Adapts the interop meshing progress object to the contract interface, forwarding interrupt
 * requests and progress queries to a single underlying instance that callers can also reach
 * directly through RawMeshingProgress.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class MeshingProgressWrapper : IMeshingProgress
    {
        readonly private Common.Interop.DortaVel.IMeshingProgress _meshingProgress;
        /// <summary>
        /// Creates its own interop progress object; use the other constructor to share an existing
        /// one.
        /// </summary>
        public MeshingProgressWrapper()
        {
            _meshingProgress = new Common.Interop.DortaVel.MeshingProgress();
        }
        public MeshingProgressWrapper(Common.Interop.DortaVel.IMeshingProgress meshingProgress)
        {
            _meshingProgress = meshingProgress;
        }
        public Common.Interop.DortaVel.IMeshingProgress RawMeshingProgress => _meshingProgress;
        public bool IsMeshingInterrupted()
        {
            return _meshingProgress.IsMeshingInterrupted();
        }

        public void SetMeshingInterrupt()
        {
            _meshingProgress.SetMeshingInterrupt();
        }

        /// <summary>
        /// The interop call fills percentageDone, and the returned string is its progress text.
        /// </summary>
        public string GetMeshingProgressInformation(out int percentageDone)
        {
            return _meshingProgress.GetMeshingProgressInfo(out percentageDone);
        }
    }
}
