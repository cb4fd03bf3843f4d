// Stand-in for the host application's wrapper factories: the standard meshing objects
// (Melmedex.Study.Core.MeshingData) and uint collections (Melmedex.Study.Core.AnsCoreObjects,
// Melmedex.Study.Core.GarveVan).
using System.Collections.Generic;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Common.Interop.AnsStdObjects;
using Melmedex.Study.Core.MeshingData.Contracts;
using RawAssemblyMesh = Melmedex.Common.Interop.AnsStdObjects.IAssemblyMesh;

namespace Melmedex.Study.Core.MeshingData.Contracts
{
    /// <summary>The mesh controls of a mesh.</summary>
    public interface IMeshingControlCollection
    {
    }

    /// <summary>The assembly mesh.</summary>
    public interface IAssemblyMesh
    {
    }
}

namespace Melmedex.Study.Core.MeshingData.Logic
{
    public class MeshingControlCollectionWrapper : IMeshingControlCollection
    {
        public MeshingControlCollectionWrapper(IAnsMeshControlColl rawMeshControlColl)
        {
            RawMeshControlColl = rawMeshControlColl;
        }

        public IAnsMeshControlColl RawMeshControlColl { get; }
    }

    public class AssemblyMeshWrapper : Contracts.IAssemblyMesh
    {
        public AssemblyMeshWrapper(RawAssemblyMesh rawAssemblyMesh)
        {
            RawAssemblyMesh = rawAssemblyMesh;
        }

        public RawAssemblyMesh RawAssemblyMesh { get; }
    }

    /// <summary>Wraps and unwraps the raw standard meshing objects; null stays null.</summary>
    public static class AnsMeshingStandardObjectsFactory
    {
        public static IMeshingControlCollection Convert(IAnsMeshControlColl meshControls)
        {
            return meshControls == null ? null : new MeshingControlCollectionWrapper(meshControls);
        }

        public static IAnsMeshControlColl Convert(IMeshingControlCollection meshControls)
        {
            return (meshControls as MeshingControlCollectionWrapper)?.RawMeshControlColl;
        }

        public static Contracts.IAssemblyMesh Convert(RawAssemblyMesh assemblyMesh)
        {
            return assemblyMesh == null ? null : new AssemblyMeshWrapper(assemblyMesh);
        }
    }
}

namespace Melmedex.Study.Core.AnsCoreObjects.Logic
{
    public static class AnsCoreObjectsWrapperFactory
    {
        public static IAnsUINTColl CreateInstance(ICollection<uint> values)
        {
            return new AnsUINTColl(values);
        }

        public static ICollection<uint> CreateInstance(IAnsUINTColl values)
        {
            return new List<uint>(values);
        }

        public static IEnumerable<uint> CreateEnumerableInstance(IAnsUINTColl values)
        {
            return values;
        }
    }
}

namespace Melmedex.Study.Core.GarveVan.Logic
{
    public static class GarveVanWrapperFactory
    {
        public static IAnsUINTColl CreateInstance(ICollection<uint> values)
        {
            return global::Melmedex.Study.Core.AnsCoreObjects.Logic.AnsCoreObjectsWrapperFactory.CreateInstance(values);
        }
    }
}
