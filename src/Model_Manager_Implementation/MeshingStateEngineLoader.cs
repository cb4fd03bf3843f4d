/*
 * Fills a fresh meshing state engine from a saved file through the configuration's part manager;
 * AimMeshingStateEngine.LoadFromFile calls it before storing that engine under the configuration
 * id.
 */
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.PartManagement.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation
{
    /// <summary>
    /// Load MeshingStateEngine from persisted information
    /// </summary>
    public class MeshingStateEngineLoader : IMeshingStateEngineLoader
    {
        public void LoadFromFile(string filePath, IMeshingStateEngine meshingStateEngine, IModelManagement modelManagement, IConfiguration configuration)
        {
            IPartManager partManager = configuration.PartManager;
            // Throwing here stops AimMeshingStateEngine.LoadFromFile before its assignment, so any
            // engine already stored for the configuration stays in place.
            if (partManager is null)
            {
                throw new System.ApplicationException("This instance of the Meshing State Engine targets the Part Manager during database resume");
            }
            meshingStateEngine.LoadFromFileForPartManager(filePath, partManager);
        }
    }
}
