/*
 * Connects a meshing driver to the configuration manager. It checks that the driver and
 * configuration are the expected wrapper types, takes the reference manager and workbench
 * configuration manager from the configuration, and gives both to the raw driver before setting
 * its initialization mode. A missing or wrong-typed piece throws ApplicationException before the
 * driver is changed.
 */
using Melmedex.Study.Core.CfgMgmt.Contracts;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using System;

namespace Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation
{
    public class MeshingDriverInitializerWrapper : IMeshingDriverInitializer
    {
        public void Initialize(IMeshingDriver driver, IConfiguration configuration)
        {
            // The as-cast gives null both for a null driver and for any other driver type, so both
            // fail with the same message.
            var meshingDriver = driver as MeshingDriverWrapper;
            if (meshingDriver == null)
            {
                throw new ApplicationException("Driver object is not valid while initializing the Meshing Driver");
            }

            var configurationWrapper = configuration as ConfigurationWrapper;
            // A null configuration gives null too, so it throws here rather than at the
            // dereference below.
            if (configurationWrapper == null)
            {
                throw new ApplicationException("This instance of the Meshing Driver targets the Configuration Manager during initialization");
            }
            var referenceManager = configurationWrapper.ReferenceManager as ReferenceManagerWrapper;
            if (referenceManager == null)
            {
                throw new ApplicationException("Reference Manager is not valid while initializing the Meshing Driver");
            }
            var configurationMgr = configurationWrapper.WbConfigurationManager;
            if (configurationMgr == null)
            {
                throw new ApplicationException("Configuration Manager is not valid while initializing the Meshing Driver");
            }
            // Any exception from the raw driver setup is replaced by one ApplicationException
            // without the inner exception. The mode is set last, so it is not changed if either
            // setter fails.
            try
            {
                meshingDriver.RawDriver.ReferenceManager = referenceManager.ReferenceManager;
                meshingDriver.RawDriver.SetWBConfigManager(configurationMgr, configuration.Id);
                driver.InitializationMode = InitializationMode.ConfigurationManager;
            }
            catch
            {
                throw new ApplicationException("Could Not Setup Configuration Manager.");
            }
        }
    }
}
