/*
 * Ties a meshing state engine to the configuration manager and creates the meshing state for one
 * context, retrying once after a reset if that creation fails.
 */
using System;
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation
{
    public class MeshingStateEngineInitializerWrapper : IMeshingStateEngineInitializer
    {
        public void Initialize(IConfiguration configuration, IMeshingStateEngine meshingStateEngine, MeshingContext context)
        {
            meshingStateEngine.InitializeModelFromConfigurationManager(configuration);
            try
            {
                meshingStateEngine.InitializeMeshingState(context);
            }
            catch (Exception)
            {
                // An engine that never finished initializing gets the failure rethrown as is.
                // Otherwise it is reset and fully re-initialized, and a second failure propagates.
                if (!meshingStateEngine.IsInitialized)
                {
                    throw;
                }
                meshingStateEngine.Reset();
                meshingStateEngine.InitializeModelFromConfigurationManager(configuration);
                meshingStateEngine.InitializeMeshingState(context);
            }
        }
    }
}
