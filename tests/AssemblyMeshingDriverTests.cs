using Melmedex.Study.Meshing.DortaVel.Logic;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class AssemblyMeshingDriverTests
    {
        [Fact]
        public void SettingsWrittenThroughTheWrapperReadBack()
        {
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
        }
    }
}
