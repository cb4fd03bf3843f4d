// Stand-in for the host's interop objects that the mesher takes (namespaces under
// Melmedex.Common.Interop): uint collections, the reference manager, the standard meshing objects,
// the part manager and the configuration manager. Plain data holders that the host fills.
using System.Collections;
using System.Collections.Generic;

namespace Melmedex.Common.Interop.AnsCoreObjects
{
    /// <summary>A collection of uint values.</summary>
    public interface IAnsUINTColl : IEnumerable<uint>
    {
        int Count { get; }
        void Add(uint value);
    }

    public class AnsUINTColl : IAnsUINTColl
    {
        private readonly List<uint> _values;

        public AnsUINTColl(IEnumerable<uint> values)
        {
            _values = new List<uint>(values);
        }

        public int Count => _values.Count;

        public void Add(uint value)
        {
            _values.Add(value);
        }

        public IEnumerator<uint> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The references the host knows: reference id to topology type code.</summary>
    public interface IReferenceManager
    {
        IDictionary<uint, int> References { get; }
    }

    public class ReferenceManager : IReferenceManager
    {
        public IDictionary<uint, int> References { get; } = new Dictionary<uint, int>();
    }
}

namespace Melmedex.Common.Interop.AnsStdObjects
{
    /// <summary>The host's collection of mesh controls.</summary>
    public interface IAnsMeshControlColl
    {
    }

    public class AnsMeshControlColl : IAnsMeshControlColl
    {
    }

    /// <summary>The host's assembly mesh.</summary>
    public interface IAssemblyMesh
    {
    }

    public class AssemblyMesh : IAssemblyMesh
    {
    }
}

namespace Melmedex.Common.Interop.DSPartMgr
{
    /// <summary>The host's part manager: the parts and the body ids of each.</summary>
    public interface IPmPartMgr
    {
        IDictionary<uint, ICollection<uint>> BodyIdsByPart { get; }
    }

    public class PmPartMgr : IPmPartMgr
    {
        public IDictionary<uint, ICollection<uint>> BodyIdsByPart { get; } = new Dictionary<uint, ICollection<uint>>();
    }
}

namespace Melmedex.Common.Interop.WBConfigMgr
{
    /// <summary>The host's configuration manager.</summary>
    public interface IWBConfigurationMgr
    {
        uint ActiveConfiguration { get; set; }
        ICollection<uint> Configurations { get; }
    }

    public class WBConfigurationMgr : IWBConfigurationMgr
    {
        public uint ActiveConfiguration { get; set; }
        public ICollection<uint> Configurations { get; } = new List<uint>();
    }
}
