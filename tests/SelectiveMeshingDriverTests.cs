/*
 * Tests SelectiveMeshingDriverWrapper on its own, without the container. The first test writes
 * every size, inflation and driver setting through the wrapper and reads each one back unchanged.
 * The second test runs selective meshing on one reference. It checks that the run reports full
 * progress under the operation's name, marks that reference meshed and records one message in the
 * raw state.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class SelectiveMeshingDriverTests
    {
        /// <summary>
        /// All values are written before any is read back, so a setter that overwrote another
        /// setting holding a different value would show up as a mismatch.
        /// </summary>
        [Fact]
        public void SettingsWrittenThroughTheWrapperReadBack()
        {
            SelectiveMeshingDriverWrapper driver = new SelectiveMeshingDriverWrapper();
            driver.SizeSettings.AdvancedSizeFunction = 2;
            driver.SizeSettings.ProximitySourceType = 1;
            driver.SizeSettings.ProximityMinSizeSF = 0.5;
            driver.SizeSettings.FullAssemblyDiagonal = 100;
            driver.SizeSettings.ActiveAssemblyDiagonal = 80;
            driver.SizeSettings.ElementSize = 3;
            driver.SizeSettings.MinSizeSF = 0.2;
            driver.SizeSettings.MaxSizeSF = 9;
            driver.SizeSettings.TransitionSF = 0.4;
            driver.SizeSettings.NumCellGapSF = 3;
            driver.SizeSettings.SmoothingOption = 2;
            driver.SizeSettings.SpanningAngleSF = 15;
            driver.SizeSettings.Relevance = 50;
            driver.SizeSettings.UseFixedSFForSheets = true;
            driver.InflationSettings.CollisionAvoidanceMethod = 1;
            driver.InflationSettings.FixFirstLayer = 1;
            driver.InflationSettings.GapFactor = 0.5;
            driver.InflationSettings.AspectRatio = 10;
            driver.InflationSettings.FilletRatio = 0.6;
            driver.InflationSettings.UsePostSmoothing = 1;
            driver.InflationSettings.ExpansionType = 2;
            driver.InflationSettings.MaximumAngle = 140;
            driver.InflationSettings.SingleSteps = 5;
            driver.InflationSettings.SmoothingIterations = 7;
            driver.NumCPUs = 4;
            driver.NumRetries = 2;
            driver.DefaultMultiZoneSweep = DefaultMultiZoneSweepOption.MultiZone;
            driver.ShapeChecking = 1;
            driver.TriangleSurfaceMeshType = 2;
            driver.StraightSidedElements = 1;
            driver.RemovalHoleTolerance = 0.05;
            driver.MeshBasedDefeatureTol = 0.01;

            // Literals with a u suffix compare against the settings that are read back as
            // unsigned. The doubles are compared exactly, so the values must come back unchanged
            // and not be rescaled.
            Assert.Equal(2u, driver.SizeSettings.AdvancedSizeFunction);
            Assert.Equal(1, driver.SizeSettings.ProximitySourceType);
            Assert.Equal(0.5, driver.SizeSettings.ProximityMinSizeSF);
            Assert.Equal(100, driver.SizeSettings.FullAssemblyDiagonal);
            Assert.Equal(80, driver.SizeSettings.ActiveAssemblyDiagonal);
            Assert.Equal(3, driver.SizeSettings.ElementSize);
            Assert.Equal(0.2, driver.SizeSettings.MinSizeSF);
            Assert.Equal(9, driver.SizeSettings.MaxSizeSF);
            Assert.Equal(0.4, driver.SizeSettings.TransitionSF);
            Assert.Equal(3u, driver.SizeSettings.NumCellGapSF);
            Assert.Equal(2u, driver.SizeSettings.SmoothingOption);
            Assert.Equal(15, driver.SizeSettings.SpanningAngleSF);
            Assert.Equal(50, driver.SizeSettings.Relevance);
            Assert.True(driver.SizeSettings.UseFixedSFForSheets);
            Assert.Equal(1u, driver.InflationSettings.CollisionAvoidanceMethod);
            Assert.Equal(1u, driver.InflationSettings.FixFirstLayer);
            Assert.Equal(0.5, driver.InflationSettings.GapFactor);
            Assert.Equal(10, driver.InflationSettings.AspectRatio);
            Assert.Equal(0.6, driver.InflationSettings.FilletRatio);
            Assert.Equal(1u, driver.InflationSettings.UsePostSmoothing);
            Assert.Equal(2u, driver.InflationSettings.ExpansionType);
            Assert.Equal(140, driver.InflationSettings.MaximumAngle);
            Assert.Equal(5u, driver.InflationSettings.SingleSteps);
            Assert.Equal(7u, driver.InflationSettings.SmoothingIterations);
            Assert.Equal(4u, driver.NumCPUs);
            Assert.Equal(2u, driver.NumRetries);
            Assert.Equal(DefaultMultiZoneSweepOption.MultiZone, driver.DefaultMultiZoneSweep);
            Assert.Equal(1u, driver.ShapeChecking);
            Assert.Equal(2u, driver.TriangleSurfaceMeshType);
            Assert.Equal(1u, driver.StraightSidedElements);
            Assert.Equal(0.05, driver.RemovalHoleTolerance);
            Assert.Equal(0.01, driver.MeshBasedDefeatureTol);
        }

        /// <summary>
        /// The state and the progress object must be attached before InitializeTopology and the
        /// run, because the run writes into both.
        /// </summary>
        [Fact]
        public void SelectiveMeshingMarksTheReferenceMeshed()
        {
            SelectiveMeshingDriverWrapper driver = new SelectiveMeshingDriverWrapper();
            // The meshing state comes from the helper in AssemblyMeshingDriverTests, so both
            // driver tests start from the same kind of state.
            IMeshingState state = AssemblyMeshingDriverTests.NewMeshingState();
            driver.MeshingState = state;
            driver.MeshingProgress = new MeshingProgressWrapper();
            driver.InitializeTopology(new MeshingDriverTopologyInput { PartId = 2, RefId = 21 });

            driver.ExecuteSelectiveMeshing();

            // The progress object returns the last operation's name and gives its percentage
            // through the out parameter; a finished selective run ends at 100.
            Assert.Equal("ExecuteSelectiveMeshing", driver.MeshingProgress.GetMeshingProgressInformation(out int percentageDone));
            Assert.Equal(100, percentageDone);
            Assert.True(state.IsMeshed(21));
            // Exactly one message is recorded, counted through the raw state behind the wrapper.
            Assert.Equal(1u, ((MeshingStateWrapper)state).RawMeshingState.GetNumberofMessageInfo());
        }
    }
}
