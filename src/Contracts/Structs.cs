using System.Collections.Generic;

namespace Melmedex.Study.Meshing.DortaVel.Contracts.Structs
{
    /// <summary>
    /// Identifies one mesh of one configuration. A struct, so equal contexts are equal dictionary
    /// keys.
    /// </summary>
    public struct MeshingContext
    {
        /// <summary>The configuration id.</summary>
        public uint ConfigurationId { get; set; }

        /// <summary>The mesh id.</summary>
        public uint MeshId { get; set; }

        /// <summary>The assembly id, used in place of the configuration id by the model manager.</summary>
        public uint AssemblyId { get; set; }
    }

    /// <summary>
    /// One feedback message of the mesher.
    /// </summary>
    public struct MeshingMessageInformation
    {
        public string FileNameInternalUse { get; set; }
        public int LineNumberInternalUse { get; set; }
        public string MessageId { get; set; }
        public int MessageSeverity { get; set; }
        public uint NumRefIds { get; set; }
        public uint ObjRefId { get; set; }
        public uint PartId { get; set; }
        public uint[] RefIdList { get; set; }
        public uint[] TopoIdList { get; set; }
    }

    /// <summary>
    /// The topology input that the meshing drivers need.
    /// </summary>
    public struct MeshingDriverTopologyInput
    {
        public uint PartId { get; set; }
        public uint RefId { get; set; }
        public int Phase { get; set; }
        public int Behaviour { get; set; }
        public double MergeTolerance { get; set; }
        public ICollection<uint> ProtectedTopos { get; set; }
        public int MeshingPriority { get; set; }
        public int KeepMidSideNodes { get; set; }
        public bool ProgramControlledMidSideNodes { get; set; }
        public bool UsePartBasedSF { get; set; }
        public int AdvSizeFunctionOpt { get; set; }
        public bool CacheSizeFunction { get; set; }
        public double MinSizeSF { get; set; }
        public double MaxSizeSF { get; set; }
        public double ProximityMinSizeSF { get; set; }
        public uint NumCellsAcrossGapSF { get; set; }
        public double SpanningAngleSF { get; set; }
        public double TransitionSF { get; set; }
        public double TransitionRatioSF { get; set; }
        public int ProximitySourcesSF { get; set; }
        public double ElementSize { get; set; }
        public double Relevance { get; set; }
        public double MeshBasedDefeatureTol { get; set; }
        public double RemovalHoleTolerance { get; set; }
        public uint MaxLayersInThinRegion { get; set; }
        public int ProximityOrientation { get; set; }
        public int MeshElemShapeOpt { get; set; }
    }
}
