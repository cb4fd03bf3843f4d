/*
 * Tests MeshingAttributesWrapper against the example program's configuration. The Compute methods
 * must return fixed sizing values. FindSweepableBodies must yield only body references from the
 * configuration's parts, and nothing when the part manager or the reference manager is missing.
 * The data is set up by editing the raw part manager and raw reference manager behind
 * Program.CreateConfiguration.
 */
using System.Linq;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Core.ReferenceManager.Contracts.Enums;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.Meshing.DortaVel.Example;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class MeshingAttributesTests
    {
        [Fact]
        public void ComputeMethodsReturnTheMeshersDefaults()
        {
            MeshingAttributesWrapper attributes = new MeshingAttributesWrapper();

            // The stand-in mesher's formulas.
            Assert.Equal(2.0, attributes.ComputeMaxFaceSizeSF(1, 2, 30), 10);
            // The last argument of the double checks is the precision, 10 decimal places, so only
            // rounding beyond that is tolerated.
            Assert.Equal(1.2, attributes.ComputeGrowthRateSF(1, 1), 10);
            Assert.Equal(3, attributes.ComputeNumCellGapSF(2));
            Assert.Equal(18.0, attributes.ComputeCurvatureNormalAngleSF(2, 2), 10);
        }

        [Fact]
        public void FindSweepableBodiesYieldsOnlyKnownBodyReferences()
        {
            ConfigurationWrapper configuration = Program.CreateConfiguration();
            PartManager partManager = (PartManager)configuration.PartManager;
            // Part 1: body 11, a face reference 12 and an unknown id 13; part 2: no bodies.
            partManager.PmPartMgr.BodyIdsByPart[1] = new uint[] { 11, 12, 13 };
            partManager.PmPartMgr.BodyIdsByPart.Remove(2);
            ((ReferenceManagerWrapper)configuration.ReferenceManager).ReferenceManager.References[12] = (int)WrappedTopologyType.Face;

            // Only the ids are compared, in order, so the result must hold 11 and nothing else.
            uint[] sweepable = new MeshingAttributesWrapper().FindSweepableBodies(configuration).Select(reference => reference.Id).ToArray();

            Assert.Equal(new uint[] { 11 }, sweepable);
        }

        [Fact]
        public void FindSweepableBodiesYieldsNothingWithoutTheManagers()
        {
            MeshingAttributesWrapper attributes = new MeshingAttributesWrapper();
            ConfigurationWrapper configuration = Program.CreateConfiguration();
            configuration.PartManager = null;
            Assert.Empty(attributes.FindSweepableBodies(configuration));

            // A fresh configuration is built for the second case, so that there only the reference
            // manager is missing and the part manager is back.
            configuration = Program.CreateConfiguration();
            configuration.ReferenceManager = null;
            Assert.Empty(attributes.FindSweepableBodies(configuration));
        }
    }
}
