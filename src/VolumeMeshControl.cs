/*
 * Exposes the volume-mesh settings of an assembly meshing driver through the contract interface,
 * reading and writing each driver property directly with no local copy or validation.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;
using IAssemblyMeshingDriver = Melmedex.Common.Interop.DortaVel.IAssemblyMeshingDriver;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class VolumeMeshControl : IVolumeMeshControl
    {
        /// <summary>
        /// The alias and the constructor's fully qualified parameter name the same interop type.
        /// The driver is not null-checked.
        /// </summary>
        readonly private IAssemblyMeshingDriver _assemblyMeshingDriver;
        public VolumeMeshControl(Common.Interop.DortaVel.IAssemblyMeshingDriver assemblyMeshingDriver)
        {
            _assemblyMeshingDriver = assemblyMeshingDriver;
        }

        /// <summary>
        /// Integer option codes are forwarded unchanged, with no enum or range check.
        /// </summary>
        public int VolumeMeshInputModelOperation
        {
            get
            {
                return _assemblyMeshingDriver.VolumeMeshInputModelOperation;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshInputModelOperation = value;
            }
        }

        public int VolumeMeshFillType
        {
            get
            {
                return _assemblyMeshingDriver.VolumeMeshFillType;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshFillType = value;
            }
        }

        public int VolumeMeshTransitionOption
        {
            get
            {
                return _assemblyMeshingDriver.VolumeMeshTransitionOption;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshTransitionOption = value;
            }
        }

        /// <summary>
        /// File names are passed as given, with no null, empty or path check before they reach the
        /// driver.
        /// </summary>
        public string VolumeMeshInputSizeFieldFileName
        {
            get
            {
                return _assemblyMeshingDriver.VolumeMeshInputSizeFieldFileName;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshInputSizeFieldFileName = value;
            }
        }

        /// <summary>
        /// Setting a name here only stores it on the driver; nothing in this class reads or writes
        /// the file.
        /// </summary>
        public string VolumeMeshOutputFileName
        {
            get
            {
                return _assemblyMeshingDriver.VolumeMeshOutputFileName;
            }
            set
            {
                _assemblyMeshingDriver.VolumeMeshOutputFileName = value;
            }
        }
    }
}
