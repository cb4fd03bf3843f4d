/*
 * Checks the generic behavior of the meshing driver wrappers. The tests cover session values that
 * round-trip or are remapped, how MeshingContext is stored in each mode set by Program.Start, when
 * Refresh reaches the raw driver, and how the two initializers bind a driver to a configuration or
 * reject it. Every test first calls Program.Start, with true only in the two model-manager tests,
 * and builds configurations with Program.CreateConfiguration. Wrapped values are checked by
 * casting back to the wrapper and comparing the raw object with Assert.Same, which tests identity
 * rather than equality.
 */
using System;
using Melmedex.Common.Interop.AnsStdObjects;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.MeshingData.Logic;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Meshing.DortaVel.Example;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation;
using Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation;
using Xunit;
using RawMeshingDriver = Melmedex.Common.Interop.DortaVel.MeshingDriver;
using RawReferenceManager = Melmedex.Common.Interop.AnsCoreObjects.ReferenceManager;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    public class MeshingDriverTests
    {
        /// <summary>An assembly mesh that the host did not create.</summary>
        private class OtherAssemblyMesh : Melmedex.Study.Core.MeshingData.Contracts.IAssemblyMesh
        {
        }

        [Fact]
        public void SessionValuesRoundTripThroughTheDriver()
        {
            Program.Start(false);
            MeshingDriverWrapper driver = new SelectiveMeshingDriverWrapper();
            // A new driver starts with no progress and no meshing state.
            Assert.Null(driver.MeshingProgress);
            Assert.Null(driver.MeshingState);

            driver.ProjectDirectory = "project";
            driver.ProjectName = "name";
            // AssemblyId 7 differs from ConfigurationId 3, so the read-back shows which of the two
            // is kept.
            driver.MeshingContext = new MeshingContext { ConfigurationId = 3, MeshId = 4, AssemblyId = 7 };
            AnsMeshControlColl controls = new AnsMeshControlColl();
            driver.MeshingControls = AnsMeshingStandardObjectsFactory.Convert(controls);
            AssemblyMesh assemblyMesh = new AssemblyMesh();
            driver.AssemblyMesh = new AssemblyMeshWrapper(assemblyMesh);
            // Assigning an assembly mesh that is not an AssemblyMeshWrapper leaves the earlier one
            // in place: the assertion below still finds assemblyMesh.
            driver.AssemblyMesh = new OtherAssemblyMesh();
            RawReferenceManager references = new RawReferenceManager();
            driver.ReferenceManager = new ReferenceManagerWrapper(references);
            IMeshingState state = AssemblyMeshingDriverTests.NewMeshingState();
            driver.MeshingState = state;
            MeshingProgressWrapper progress = new MeshingProgressWrapper();
            driver.MeshingProgress = progress;

            Assert.Equal("project", driver.ProjectDirectory);
            Assert.Equal("name", driver.ProjectName);
            // In this mode the context comes back with AssemblyId equal to ConfigurationId: 3 was
            // written and 3 is expected for both, so the 7 is dropped.
            Assert.Equal(new MeshingContext { ConfigurationId = 3, MeshId = 4, AssemblyId = 3 }, driver.MeshingContext);
            Assert.Same(controls, ((MeshingControlCollectionWrapper)driver.MeshingControls).RawMeshControlColl);
            Assert.Same(assemblyMesh, ((AssemblyMeshWrapper)driver.AssemblyMesh).RawAssemblyMesh);
            Assert.Same(references, ((ReferenceManagerWrapper)driver.ReferenceManager).ReferenceManager);
            // State and progress are compared through their raw objects, so the test holds whether
            // the driver keeps the given wrapper or wraps the raw object anew.
            Assert.Same(((MeshingStateWrapper)state).RawMeshingState, ((MeshingStateWrapper)driver.MeshingState).RawMeshingState);
            Assert.Same(progress.RawMeshingProgress, ((MeshingProgressWrapper)driver.MeshingProgress).RawMeshingProgress);

            // Clear empties the session, and afterwards the state and the controls read null.
            driver.Clear();
            Assert.Null(driver.MeshingState);
            Assert.Null(driver.MeshingControls);
        }

        [Fact]
        public void ModelManagerKeysTheContextByAssembly()
        {
            Program.Start(true);
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();

            driver.MeshingContext = new MeshingContext { ConfigurationId = 3, MeshId = 4, AssemblyId = 7 };

            // With Program.Start(true) the raw driver reads mode 1 and keys its context by the
            // assembly. The raw _ConfigId becomes 7, and the wrapper returns ConfigurationId 7 in
            // place of the 3 written.
            Assert.Equal(1, driver.RawDriver.MeshingDriverMode);
            Assert.Equal(7u, driver.RawDriver.MeshingContext._ConfigId);
            Assert.Equal(new MeshingContext { ConfigurationId = 7, MeshId = 4, AssemblyId = 7 }, driver.MeshingContext);
        }

        [Fact]
        public void RefreshReachesTheDriverOnlyWhenFullyInitialized()
        {
            Program.Start(false);
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            // A context is set first, so that only InitializationMode changes between the Refresh
            // calls below.
            driver.MeshingContext = new MeshingContext { ConfigurationId = 1, MeshId = 1, AssemblyId = 1 };

            Assert.False(driver.IsInitialized);
            // Refresh returns true only once the mode is Full. Partial already counts as
            // initialized but still gives false, and a second Update right after a successful one
            // gives false again.
            Assert.False(driver.Refresh(UpdateState.Update));
            driver.InitializationMode = InitializationMode.Partial;
            Assert.True(driver.IsInitialized);
            Assert.False(driver.Refresh(UpdateState.Update));
            driver.InitializationMode = InitializationMode.Full;
            Assert.True(driver.IsInitialized);
            Assert.True(driver.Refresh(UpdateState.Update));
            Assert.False(driver.Refresh(UpdateState.Update));
        }

        [Fact]
        public void ConfigurationManagerInitializerBindsTheDriverToTheManagers()
        {
            Program.Start(false);
            ConfigurationWrapper configuration = Program.CreateConfiguration();
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();

            // The test never assigns InitializationMode, so Initialize itself must set it to Full,
            // and the first Refresh afterwards succeeds.
            new MeshingDriverInitializerWrapper().Initialize(driver, configuration);

            // The raw reference manager, the configuration's WbConfigurationManager and
            // configuration id 1 must all end up on the raw driver.
            Assert.Same(((ReferenceManagerWrapper)configuration.ReferenceManager).ReferenceManager, driver.RawDriver.ReferenceManager);
            Assert.Same(configuration.WbConfigurationManager, ((RawMeshingDriver)driver.RawDriver).WBConfigurationMgr);
            Assert.Equal(1u, ((RawMeshingDriver)driver.RawDriver).ConfigurationId);
            Assert.Equal(InitializationMode.Full, driver.InitializationMode);
            Assert.True(driver.IsInitialized);
            Assert.True(driver.Refresh(UpdateState.Update));
        }

        [Fact]
        public void ModelManagerInitializerBindsTheDriverToThePartManager()
        {
            Program.Start(true);
            ConfigurationWrapper configuration = Program.CreateConfiguration();
            SelectiveMeshingDriverWrapper driver = new SelectiveMeshingDriverWrapper();

            new MeshingDriverInitializer().Initialize(driver, configuration);

            // The expected component id 100 is not set in this test, so it depends on
            // Program.Start and Program.CreateConfiguration above.
            Assert.Same(((PartManager)configuration.PartManager).PmPartMgr, ((RawMeshingDriver)driver.RawDriver).PmPartMgr);
            Assert.Equal(100u, ((RawMeshingDriver)driver.RawDriver).ComponentId);
            Assert.Equal(InitializationMode.Full, driver.InitializationMode);
            Assert.True(driver.IsInitialized);
            Assert.True(driver.Refresh(UpdateState.Update));
        }

        [Fact]
        public void InitializersRejectWhatTheyCannotBind()
        {
            Program.Start(false);
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            IMeshingDriverInitializer configurationManagerInitializer = new MeshingDriverInitializerWrapper();
            IMeshingDriverInitializer modelManagerInitializer = new MeshingDriverInitializer();
            ConfigurationWrapper configuration = Program.CreateConfiguration();

            // Both initializers reject a null driver with ApplicationException.
            Assert.Throws<ApplicationException>(() => configurationManagerInitializer.Initialize(null, configuration));
            Assert.Throws<ApplicationException>(() => modelManagerInitializer.Initialize(null, configuration));
            Assert.Throws<ApplicationException>(() => configurationManagerInitializer.Initialize(driver, null));
            // Managers are removed from the same configuration one after another, so each later
            // call also sees every earlier removal.
            configuration.WbConfigurationManager = null;
            Assert.Throws<ApplicationException>(() => configurationManagerInitializer.Initialize(driver, configuration));
            configuration.ReferenceManager = null;
            Assert.Throws<ApplicationException>(() => configurationManagerInitializer.Initialize(driver, configuration));
            configuration.PartManager = null;
            Assert.Throws<ApplicationException>(() => modelManagerInitializer.Initialize(driver, configuration));
            // None of the rejected calls leaves the driver initialized.
            Assert.False(driver.IsInitialized);
        }
    }
}
