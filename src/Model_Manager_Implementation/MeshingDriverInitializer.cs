/*
 * Hooks a meshing driver to the configuration's native part manager, then sets the driver to work
 * from model objects. Both arguments must be the concrete wrapper types, or an
 * ApplicationException is thrown. The first configuration component's internal id goes with the
 * part manager handle. First() throws InvalidOperationException if the configuration has no
 * components.
 */
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.PartManagement.Contracts;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using System;
using System.Linq;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation
{
    public class MeshingDriverInitializer : IMeshingDriverInitializer
    {
        public void Initialize(IMeshingDriver driver, IConfiguration configuration)
        {
            if (!(driver is MeshingDriverWrapper meshingDriver))
            {
                throw new ApplicationException("Driver object is not valid while initializing the Meshing Driver");
            }
            if (!(configuration.PartManager is PartManager partManager))
            {
                throw new ApplicationException("Part Manager is not valid while initializing Meshing Driver");
            }
            // The first component in the collection's order is the one whose InternalId goes to
            // the raw driver; changing the order of ConfigurationComponents changes which id is
            // sent.
            IConfigurationComponent lockedComponent = configuration.ConfigurationComponents.First();
            meshingDriver.RawDriver.SetPmPartManager(partManager.PmPartMgr, lockedComponent.InternalId);
            driver.InitializationMode = InitializationMode.InitializationMode_ModelObject;
        }
    }
}
