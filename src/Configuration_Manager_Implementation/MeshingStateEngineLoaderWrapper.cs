using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using System;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation
{
    public class MeshingStateEngineLoaderWrapper : IMeshingStateEngineLoader
    {
        public void LoadFromFile(string filePath, IMeshingStateEngine meshingStateEngine, IModelManagement modelManagement, IConfiguration configuration)
        {
            // A direct cast throws on a wrong type instead of yielding null, so the null check
            // below only catches a null argument.
            var configurationManagement = (ConfigurationManagement)modelManagement;
            if (configurationManagement == null)
            {
                throw new ApplicationException("This instance of the Meshing State Engine targets the Configuration Manager during database resume");
            }
            var referenceManager = modelManagement.ReferenceManager as ReferenceManagerWrapper;
            if (referenceManager == null)
            {
                throw new ApplicationException("Reference Manager is not valid while resuming the Meshing State Engine");
            }
            // A failed resume reaches the caller and leaves the engine in whatever state it had.
            meshingStateEngine.LoadFromFileForConfigurationManager(filePath, referenceManager, configurationManagement.ConfigMgr);
        }
    }
}
