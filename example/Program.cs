/*
 * Runs one meshing pass the way a host would, then prints what the state engine reports. Main
 * first calls Start, which sets the model manager feature and makes one container the add-in's
 * resolver. It then builds configuration 1 and resolves the state engine and the driver
 * initializer from that container. The engine builds the configuration's state before the meshing
 * context is read. The driver gets that context and the engine's state for it, then runs wrapping
 * and after that surface to volume meshing. Last, the state is saved to a temp file, loaded again
 * through CreateModelManagement, and printed a second time.
 */
using System;
using System.IO;
using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Common.Interop.DSPartMgr;
using Melmedex.Common.Interop.WBConfigMgr;
using Melmedex.Study.Core.CfgMgmt.Contracts.Enums;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.ExtensionMethods;
using Melmedex.Study.Core.PartManagement.Logic;
using Melmedex.Study.Core.ReferenceManager.Contracts.Enums;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.IoC;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Melmedex.Utilities;

namespace Melmedex.Study.Meshing.DortaVel.Example
{
    /// <summary>
    /// Does the host's part: registers the add-in, builds a configuration, meshes it through the
    /// assembly meshing driver, and saves and reloads the meshing state.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The feature is on only when the first argument is exactly "model-manager". The
            // string comparison is ordinal and case-sensitive, so running with no arguments, or
            // with "Model-Manager", leaves it off.
            UnityContainer container = Start(args.Length > 0 && args[0] == "model-manager");
            ConfigurationWrapper configuration = CreateConfiguration();

            IAimMeshingStateEngine engine = container.Resolve<IAimMeshingStateEngine>();
            IMeshingDriverInitializer driverInitializer = container.Resolve<IMeshingDriverInitializer>();
            // Builds the state of configuration 1 with model mesh id 1 before any context is
            // looked up. The next call asks for a context with the same value 1.
            engine.InitializeConfigurationState(configuration, 1);
            configuration.TryGetMeshingContext(1, out MeshingContext context);

            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            driverInitializer.Initialize(driver, configuration);
            // The context and the meshing state are given after Initialize and before the runs.
            // The state is the one the engine keeps for this context, and the queries printed
            // below ask the engine about that same context.
            driver.MeshingContext = context;
            driver.MeshingState = engine.GetMeshingState(context);
            // The project directory is a "dortavel-example" folder under Path.GetTempPath. This
            // code never creates that folder itself.
            driver.ProjectDirectory = Path.Combine(Path.GetTempPath(), "dortavel-example");
            driver.ProjectName = "assembly";
            // Only part 1 with body reference 11, the first body built in CreateConfiguration,
            // goes to the driver. Part 2 and reference 21 are not part of this topology.
            driver.InitializeTopology(new MeshingDriverTopologyInput { PartId = 1, RefId = 11 });
            // Wrapping runs before the surface to volume mesh. The two output names are printed
            // below in the same order.
            driver.ExecuteWrappingOperation();
            driver.ExecuteSurfaceToVolumeMesh();

            // Prints the concrete class that the registrations made by
            // MeshingDriverWrapper.RegisterDependencies supplied for IAimMeshingStateEngine.
            Console.WriteLine("State engine: " + engine.GetType().FullName);
            Console.WriteLine("Configuration state: " + engine.GetStateEngineConfigurationState(context));
            Console.WriteLine("Generated data state: " + engine.GetGeneratedDataState(context));
            // Feedback is read for the same context the driver ran on. Each message prints its
            // message id, its part and its object reference id.
            foreach (MeshingMessageInformation message in engine.CollectFeedbackMessagesFromMesher(context))
            {
                Console.WriteLine("Feedback: " + message.MessageId + " on part " + message.PartId + ", reference " + message.ObjRefId);
            }
            Console.WriteLine("Wrap output: " + driver.WrapOutputSizeFieldFileName);
            Console.WriteLine("Volume mesh output: " + driver.VolumeMeshOutputFileName);

            // The state file has a fixed name in the temp path, so every run of the example uses
            // the same file.
            string stateFile = Path.Combine(Path.GetTempPath(), "dortavel-example-state.txt");
            engine.SaveToFile(stateFile, configuration);
            // Reloads from the file just written, using a ConfigurationManagement made from this
            // configuration's reference and configuration managers. It then prints the
            // configuration state of the same context again, to compare with the value printed
            // before saving.
            engine.LoadFromFile(stateFile, CreateModelManagement(configuration), configuration);
            Console.WriteLine("Configuration state after reload: " + engine.GetStateEngineConfigurationState(context));
        }

        /// <summary>
        /// Sets the model manager feature, registers the add-in in a new container and hands that
        /// container to the add-in as its resolver.
        /// </summary>
        public static UnityContainer Start(bool modelManager)
        {
            // Sets the feature flag before the container is created and filled, so anything that
            // reads the flag during registration or later sees the value chosen in Main.
            Features.Current.GetFeatureState("AIM.ModelManagerIntegration").IsEnabled = modelManager;
            UnityContainer container = new UnityContainer();
            MeshingDriverWrapper.RegisterDependencies(container);
            // Makes the container the add-in's resolver. Main's Resolve calls and the add-in's
            // lookups through AimDependencyResolver therefore share one set of registrations.
            AimDependencyResolver.Resolver = container;
            return container;
        }

        /// <summary>
        /// Configuration 1: an assembly of two bodies, part 1 with body reference 11 and part 2
        /// with body reference 21, with its reference, part and configuration managers.
        /// </summary>
        public static ConfigurationWrapper CreateConfiguration()
        {
            ReferenceManager references = new ReferenceManager();
            // Both references are stored with the integer value of WrappedTopologyType.Body as
            // their type.
            references.References.Add(11, (int)WrappedTopologyType.Body);
            references.References.Add(21, (int)WrappedTopologyType.Body);
            PmPartMgr parts = new PmPartMgr();
            // Lists the body ids of each part as uint arrays: part 1 holds 11 and part 2 holds 21.
            // These are the two ids registered in the reference manager above.
            parts.BodyIdsByPart.Add(1, new uint[] { 11 });
            parts.BodyIdsByPart.Add(2, new uint[] { 21 });
            // Configuration 1 is both the active configuration and the only one listed, matching
            // the wrapper's Id of 1 below.
            WBConfigurationMgr configurationManager = new WBConfigurationMgr { ActiveConfiguration = 1 };
            configurationManager.Configurations.Add(1);
            ConfigurationWrapper configuration = new ConfigurationWrapper
            {
                Id = 1,
                ReferenceManager = new ReferenceManagerWrapper(references),
                PartManager = new PartManager { PmPartMgr = parts },
                WbConfigurationManager = configurationManager,
            };
            // The component tree is assembly 100 holding bodies 101 and 102, which point at parts
            // 1 and 2. These internal ids are numbered separately from the part ids and the
            // reference ids.
            ConfigurationComponent assembly = new ConfigurationComponent { InternalId = 100, ComponentType = ComponentType.Assembly };
            assembly.ConfigurationComponents.Add(new ConfigurationComponent { InternalId = 101, ComponentType = ComponentType.Body, Part = new Part { Id = 1 } });
            assembly.ConfigurationComponents.Add(new ConfigurationComponent { InternalId = 102, ComponentType = ComponentType.Body, Part = new Part { Id = 2 } });
            configuration.ConfigurationComponents.Add(assembly);
            return configuration;
        }

        /// <summary>The configuration management holding the configuration's managers.</summary>
        public static ConfigurationManagement CreateModelManagement(ConfigurationWrapper configuration)
        {
            // Only the reference manager and the configuration manager are carried over. The
            // configuration's part manager is not set here.
            return new ConfigurationManagement
            {
                ReferenceManager = configuration.ReferenceManager,
                ConfigMgr = configuration.WbConfigurationManager,
            };
        }
    }
}
