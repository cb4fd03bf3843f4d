// Stand-in for the host application's model layer: configurations and their components
// (Melmedex.Study.Core.CfgMgmt), parts and the part manager (Melmedex.Study.Core.PartManagement),
// references (Melmedex.Study.Core.ReferenceManager) and the meshing context of a configuration
// (Melmedex.Study.Core.ExtensionMethods). Data holders that the host fills.
using System.Collections.Generic;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Common.Interop.DSPartMgr;
using Melmedex.Common.Interop.WBConfigMgr;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.CfgMgmt.Contracts.Enums;
using Melmedex.Study.Core.PartManagement.Contracts;
using Melmedex.Study.Core.ReferenceManager.Contracts;
using Melmedex.Study.Core.ReferenceManager.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Core.CfgMgmt.Contracts.Enums
{
    public enum ComponentType
    {
        Assembly,
        Body,
    }
}

namespace Melmedex.Study.Core.CfgMgmt.Contracts
{
    /// <summary>A configuration of the model.</summary>
    public interface IConfiguration
    {
        uint Id { get; }
        IWrapReferenceManager ReferenceManager { get; }
        IPartManager PartManager { get; }
        ICollection<IConfigurationComponent> ConfigurationComponents { get; }
    }

    /// <summary>A component of a configuration: an assembly of components, or a body of a part.</summary>
    public interface IConfigurationComponent
    {
        uint InternalId { get; }
        ComponentType ComponentType { get; }
        IPart Part { get; }
        bool IsDirty { get; }
        ICollection<IConfigurationComponent> ConfigurationComponents { get; }
    }

    /// <summary>The model management of the host.</summary>
    public interface IModelManagement
    {
        IWrapReferenceManager ReferenceManager { get; }
    }
}

namespace Melmedex.Study.Core.CfgMgmt.Logic
{
    public class ConfigurationWrapper : IConfiguration
    {
        public uint Id { get; set; }
        public IWrapReferenceManager ReferenceManager { get; set; }
        public IPartManager PartManager { get; set; }
        public ICollection<IConfigurationComponent> ConfigurationComponents { get; } = new List<IConfigurationComponent>();
        public IWBConfigurationMgr WbConfigurationManager { get; set; }
    }

    public class ConfigurationComponent : IConfigurationComponent
    {
        public uint InternalId { get; set; }
        public ComponentType ComponentType { get; set; }
        public IPart Part { get; set; }
        public bool IsDirty { get; set; }
        public ICollection<IConfigurationComponent> ConfigurationComponents { get; } = new List<IConfigurationComponent>();
    }

    public class ConfigurationManagement : IModelManagement
    {
        public IWrapReferenceManager ReferenceManager { get; set; }
        public IWBConfigurationMgr ConfigMgr { get; set; }
    }
}

namespace Melmedex.Study.Core.PartManagement.Contracts
{
    public interface IPart
    {
        uint Id { get; }
    }

    /// <summary>The part manager of the host.</summary>
    public interface IPartManager
    {
    }
}

namespace Melmedex.Study.Core.PartManagement.Logic
{
    public class Part : IPart
    {
        public uint Id { get; set; }
    }

    public class PartManager : IPartManager
    {
        public IPmPartMgr PmPartMgr { get; set; }
    }

    public static class PmPartMgrWrapperFactory
    {
        /// <summary>The raw part manager of a PartManager, else null.</summary>
        public static IPmPartMgr GetRawPmPartMgr(IPartManager partManager)
        {
            return (partManager as PartManager)?.PmPartMgr;
        }
    }
}

namespace Melmedex.Study.Core.ReferenceManager.Contracts.Enums
{
    public enum EntityType
    {
        ETBody,
        ETFace,
    }

    public enum WrappedTopologyType
    {
        Body,
        Face,
    }
}

namespace Melmedex.Study.Core.ReferenceManager.Contracts
{
    public interface IWrapReference
    {
        uint Id { get; }
    }

    public interface IWrapGeometryReference : IWrapReference
    {
        WrappedTopologyType TopologyType { get; }
    }

    public interface IWrapReferenceManager
    {
        IWrapReference GetReference(EntityType entityType, uint referenceId);
    }
}

namespace Melmedex.Study.Core.ReferenceManager.Logic
{
    public class WrapGeometryReference : IWrapGeometryReference
    {
        public uint Id { get; set; }
        public WrappedTopologyType TopologyType { get; set; }
    }

    /// <summary>Wraps the raw reference manager of the host.</summary>
    public class ReferenceManagerWrapper : IWrapReferenceManager
    {
        public ReferenceManagerWrapper(IReferenceManager referenceManager)
        {
            ReferenceManager = referenceManager;
        }

        public IReferenceManager ReferenceManager { get; }

        /// <summary>A geometry reference for an id that the raw manager knows, else null.</summary>
        public IWrapReference GetReference(EntityType entityType, uint referenceId)
        {
            if (ReferenceManager == null || !ReferenceManager.References.TryGetValue(referenceId, out int topologyType))
            {
                return null;
            }
            return new WrapGeometryReference { Id = referenceId, TopologyType = (WrappedTopologyType)topologyType };
        }
    }
}

namespace Melmedex.Study.Core.ExtensionMethods
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// The meshing context of a mesh of the configuration: none for mesh id 0, else the
        /// configuration's id (as configuration and assembly id) with the mesh id.
        /// </summary>
        public static bool TryGetMeshingContext(this IConfiguration configuration, uint meshId, out MeshingContext context)
        {
            context = new MeshingContext { ConfigurationId = configuration.Id, MeshId = meshId, AssemblyId = configuration.Id };
            return meshId != 0;
        }
    }
}
