/*
 * Exercises AssemblyMeshingDriverWrapper with xUnit through its public members. The tests cover
 * plain settings round trips, the two views of the volume-mesh options, a wrap-then-volume-mesh
 * run and an interrupted run, and the one-based lookup of construction-geometry groups. The run
 * tests share NewDriverForRun, which also hands the meshing state back through an out parameter,
 * so that after the calls the assertions can ask it whether reference 11 is meshed or failed. Each
 * test builds its own driver and its own raw meshing state, so no test sees another's values.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class AssemblyMeshingDriverTests
    {
        [Fact]
        public void SettingsWrittenThroughTheWrapperReadBack()
        {
            // A freshly constructed driver, with no meshing state, progress or topology, is enough
            // for its settings groups to be written and read.
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();

            driver.SizeSettings.ProximitySourceType = 2;
            driver.SizeSettings.AdvancedSizeFunction = 3;
            driver.SizeSettings.ProximityMinSizeSF = 0.5;
            driver.SizeSettings.ProximityMaxSizeSF = 5.5;
            driver.SizeSettings.CurvatureMinSizeSF = 0.25;
            driver.SizeSettings.CurvatureMaxSizeSF = 4.25;
            driver.SizeSettings.NumCellGapSF = 4;
            driver.SizeSettings.TransitionSF = 0.3;
            driver.SizeSettings.SpanningAngleSF = 18;
            // Sewing gets values that differ from wrapping: feature angle 40 against 25, metric
            // type 1 against 3, target 0.7 against 0.9. A read from the wrong group would
            // therefore fail.
            driver.SewSettings.FeatureAngle = 40;
            driver.SewSettings.MetricType = 1;
            driver.SewSettings.TargetMetric = 0.7;
            driver.SewSettings.AggressivelyMeetTarget = true;
            driver.WrapSettings.SagTolerance = 0.01;
            driver.WrapSettings.ConformalFaceting = true;
            driver.WrapSettings.FeatureAngle = 25;
            driver.WrapSettings.ZoningType = 2;
            driver.WrapSettings.AnalysisQualityMesh = true;
            driver.WrapSettings.MetricType = 3;
            driver.WrapSettings.TargetMetric = 0.9;
            driver.WrapSettings.AggressivelyMeetTarget = true;
            driver.WrapSettings.IntersectionLoops = true;
            // Inflation values are written only through InflationSettings, so the
            // InflationControls checks further down show that both views read the same values.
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

            Assert.Equal(2, driver.SizeSettings.ProximitySourceType);
            Assert.Equal(3, driver.SizeSettings.AdvancedSizeFunction);
            Assert.Equal(0.5, driver.SizeSettings.ProximityMinSizeSF);
            Assert.Equal(5.5, driver.SizeSettings.ProximityMaxSizeSF);
            Assert.Equal(0.25, driver.SizeSettings.CurvatureMinSizeSF);
            Assert.Equal(4.25, driver.SizeSettings.CurvatureMaxSizeSF);
            // The u suffix makes the expected value a uint, like the u-suffixed inflation values
            // below, so the generic Assert.Equal compares values of one type.
            Assert.Equal(4u, driver.SizeSettings.NumCellGapSF);
            Assert.Equal(0.3, driver.SizeSettings.TransitionSF);
            Assert.Equal(18, driver.SizeSettings.SpanningAngleSF);
            // Sewing and wrapping keep separate feature angles and metric types.
            Assert.Equal(40, driver.SewSettings.FeatureAngle);
            Assert.Equal(1, driver.SewSettings.MetricType);
            Assert.Equal(0.7, driver.SewSettings.TargetMetric);
            Assert.True(driver.SewSettings.AggressivelyMeetTarget);
            Assert.Equal(0.01, driver.WrapSettings.SagTolerance);
            Assert.True(driver.WrapSettings.ConformalFaceting);
            Assert.Equal(25, driver.WrapSettings.FeatureAngle);
            Assert.Equal(2, driver.WrapSettings.ZoningType);
            Assert.True(driver.WrapSettings.AnalysisQualityMesh);
            Assert.Equal(3, driver.WrapSettings.MetricType);
            Assert.Equal(0.9, driver.WrapSettings.TargetMetric);
            Assert.True(driver.WrapSettings.AggressivelyMeetTarget);
            Assert.True(driver.WrapSettings.IntersectionLoops);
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

            // The inflation controls expose the same driver values as the inflation settings.
            Assert.Equal(1u, driver.InflationControls.CollisionAvoidanceMethod);
            Assert.Equal(1u, driver.InflationControls.FixFirstLayer);
            Assert.Equal(0.5, driver.InflationControls.GapFactor);
            Assert.Equal(10, driver.InflationControls.AspectRatio);
            Assert.Equal(0.6, driver.InflationControls.FilletRatio);
            Assert.Equal(2u, driver.InflationControls.ExpansionType);
            Assert.Equal(140, driver.InflationControls.MaximumAngle);
            Assert.Equal(5u, driver.InflationControls.SingleSteps);
            Assert.Equal(7u, driver.InflationControls.SmoothingIterations);
            // This checks the link in the other direction: 12 written through the controls
            // replaces the 10 set through the settings, and the settings read it back.
            driver.InflationControls.AspectRatio = 12;
            Assert.Equal(12, driver.InflationSettings.AspectRatio);
        }

        [Fact]
        public void VolumeMeshOptionsReachTheDriverThroughEitherPath()
        {
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            // The wrap input operation (2) and the volume-mesh input operation (3) get different
            // values, so the reads below also show that the two are kept apart.
            driver.WrapInputModelOperation = 2;
            driver.VolumeMeshInputModelOperation = 3;
            driver.VolumeMeshInputSizeFieldFileName = "in.sf";
            driver.VolumeMeshFillType = 4;
            driver.VolumeMeshTransitionOption = 5;

            // The control is fetched once and reused. The second half writes through it and
            // expects the driver's own properties to change, so the control must act on the
            // driver's values and not on a copy taken here.
            IVolumeMeshControl volumeMeshControl = driver.VolumeMeshControl;
            Assert.Equal(2, driver.WrapInputModelOperation);
            Assert.Equal(3, volumeMeshControl.VolumeMeshInputModelOperation);
            Assert.Equal("in.sf", volumeMeshControl.VolumeMeshInputSizeFieldFileName);
            Assert.Equal(4, volumeMeshControl.VolumeMeshFillType);
            Assert.Equal(5, volumeMeshControl.VolumeMeshTransitionOption);

            volumeMeshControl.VolumeMeshInputModelOperation = 6;
            volumeMeshControl.VolumeMeshInputSizeFieldFileName = "other.sf";
            volumeMeshControl.VolumeMeshFillType = 7;
            volumeMeshControl.VolumeMeshTransitionOption = 8;
            // The output file name is set only through the control, and the driver must read it
            // back.
            volumeMeshControl.VolumeMeshOutputFileName = "out.msh";
            Assert.Equal(6, driver.VolumeMeshInputModelOperation);
            Assert.Equal("other.sf", driver.VolumeMeshInputSizeFieldFileName);
            Assert.Equal(7, driver.VolumeMeshFillType);
            Assert.Equal(8, driver.VolumeMeshTransitionOption);
            Assert.Equal("out.msh", driver.VolumeMeshOutputFileName);
        }

        [Fact]
        public void RunNamesTheOutputsAndMarksTheReferenceMeshed()
        {
            // NewDriverForRun sets the temp path as project directory and "run" as project name,
            // which the output names below are built from.
            AssemblyMeshingDriverWrapper driver = NewDriverForRun(out IMeshingState state);

            driver.ExecuteWrappingOperation();
            driver.ExecuteSurfaceToVolumeMesh();

            // Each expected name joins the project directory and the project name, with .sf for
            // the wrap size field and .msh for the volume mesh: for example Path.GetTempPath()
            // plus run.sf.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "run.sf"), driver.WrapOutputSizeFieldFileName);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "run.msh"), driver.VolumeMeshOutputFileName);
            // After both steps the progress reports the name of the last step and 100 through its
            // out parameter.
            Assert.Equal("ExecuteSurfaceToVolumeMesh", driver.MeshingProgress.GetMeshingProgressInformation(out int percentageDone));
            Assert.Equal(100, percentageDone);
            // Reference 11 from the topology input must end meshed, and the raw state behind the
            // wrapper must hold exactly one message entry.
            Assert.True(state.IsMeshed(11));
            Assert.Equal(1u, ((MeshingStateWrapper)state).RawMeshingState.GetNumberofMessageInfo());
        }

        [Fact]
        public void InterruptedRunGivesNoOutputAndFailsTheReference()
        {
            AssemblyMeshingDriverWrapper driver = NewDriverForRun(out IMeshingState state);

            // The interrupt is raised before either step runs, so both calls start already
            // interrupted.
            driver.MeshingProgress.SetMeshingInterrupt();
            driver.ExecuteWrappingOperation();
            driver.ExecuteSurfaceToVolumeMesh();

            Assert.True(driver.MeshingProgress.IsMeshingInterrupted());
            // An interrupted run leaves both output names null, and reference 11 ends failed and
            // not meshed.
            Assert.Null(driver.WrapOutputSizeFieldFileName);
            Assert.Null(driver.VolumeMeshOutputFileName);
            Assert.True(state.IsFailed(11));
            Assert.False(state.IsMeshed(11));
        }

        [Fact]
        public void MeshControlMappingTakesOneBasedIndices()
        {
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            // Each call adds one group of ids with a parallel second list. The mapping returns
            // only the first list of a group, in the given order: group 1 is {7, 5} and group 2 is
            // {9}.
            driver.SetConstructionGeometryRefIds(new List<uint> { 7, 5 }, new List<uint> { 70, 50 });
            driver.SetConstructionGeometryRefIds(new List<uint> { 9 }, new List<uint> { 90 });
            driver.GeneratedConfigId = 4;

            Assert.Equal(new ulong[] { 7, 5 }, driver.GetMeshControlReferenceIdsForETRMMapping(1));
            Assert.Equal(new ulong[] { 9 }, driver.GetMeshControlReferenceIdsForETRMMapping(2));
            // Indices are one-based, so 3 (past the two groups) and 0 (below the first) both throw
            // COMException.
            Assert.Throws<COMException>(() => driver.GetMeshControlReferenceIdsForETRMMapping(3));
            Assert.Throws<COMException>(() => driver.GetMeshControlReferenceIdsForETRMMapping(0));
            Assert.Equal(4u, driver.GeneratedConfigId);
        }

        /// <summary>A driver with a meshing state, a progress, a project and topology reference 11 of part 1.</summary>
        private static AssemblyMeshingDriverWrapper NewDriverForRun(out IMeshingState state)
        {
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            state = NewMeshingState();
            // The state is stored on the driver and also handed to the caller, so the caller can
            // see the run's results through it.
            driver.MeshingState = state;
            driver.MeshingProgress = new MeshingProgressWrapper();
            driver.ProjectDirectory = Path.GetTempPath();
            driver.ProjectName = "run";
            // RefId 11 is the reference that the run tests later query with IsMeshed and IsFailed.
            driver.InitializeTopology(new MeshingDriverTopologyInput { PartId = 1, RefId = 11, ProtectedTopos = new List<uint> { 3 } });
            return driver;
        }

        /// <summary>A new meshing state, wrapped as the driver hands it on.</summary>
        internal static IMeshingState NewMeshingState()
        {
            // It is internal so that MeshingDriverTests can build its state the same way. A new
            // raw MeshingState is made on every call.
            return DortaVelWrapperFactory.Convert(new Melmedex.Common.Interop.DortaVel.MeshingState());
        }
    }
}
