/*
 * Prepares a meshing state engine for one context: it attaches the configuration's part manager
 * first, then creates the native state for the context. An exception from creating the state is
 * caught and discarded, so AimMeshingStateEngine.InitializeConfigurationState still adds its flag
 * entries.
 */
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.ExtensionMethods;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using System;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation
{
    public class MeshingStateEngineInitializer : IMeshingStateEngineInitializer
    {
        public void Initialize(IConfiguration configuration, IMeshingStateEngine meshingStateEngine, MeshingContext context)
        {
            // Runs outside the try, so an invalid part manager still throws to the caller.
            meshingStateEngine.InitializeModelFromPartManager(configuration);
            try
            {
                meshingStateEngine.InitializeMeshingState(context);
            }
            catch (Exception)
            {
            }
        }
    }
}
