/*
 * Checks that Program.Start registers the four meshing contracts according to the model-manager
 * flag. With the flag off, they resolve to the configuration-manager wrapper types; with it on,
 * they resolve to the model-manager types.
 */
using Melmedex.Study.IoC;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Example;
using Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation;
using Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void RegisterDependenciesFollowsTheModelManagerFeature()
        {
            // Flag off: each contract resolves to its wrapper type.
            UnityContainer container = Program.Start(false);
            Assert.IsType<MeshingStateEngineInitializerWrapper>(container.Resolve<IMeshingStateEngineInitializer>());
            Assert.IsType<MeshingStateEngineLoaderWrapper>(container.Resolve<IMeshingStateEngineLoader>());
            Assert.IsType<MeshingDriverInitializerWrapper>(container.Resolve<IMeshingDriverInitializer>());
            Assert.IsType<AimMeshingStateEngineWrapper>(container.Resolve<IAimMeshingStateEngine>());

            // Flag on: a fresh container built by a second Start call resolves the same contracts
            // to the model-manager types.
            container = Program.Start(true);
            Assert.IsType<MeshingStateEngineInitializer>(container.Resolve<IMeshingStateEngineInitializer>());
            Assert.IsType<MeshingStateEngineLoader>(container.Resolve<IMeshingStateEngineLoader>());
            Assert.IsType<MeshingDriverInitializer>(container.Resolve<IMeshingDriverInitializer>());
            Assert.IsType<AimMeshingStateEngine>(container.Resolve<IAimMeshingStateEngine>());
        }
    }
}
