using Melmedex.Common.Interop.AnsCoreObjects;
using Melmedex.Study.Core.AnsCoreObjects.Logic;
using Melmedex.Study.Core.FeatureNames;
using Melmedex.Study.Core.MeshingData.Contracts;
using Melmedex.Study.Core.MeshingData.Logic;
using Melmedex.Study.Core.ReferenceManager.Contracts;
using Melmedex.Study.Core.ReferenceManager.Logic;
using Melmedex.Study.IoC;
using IoC = Melmedex.Study.IoC;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Utilities;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    using Interop = Melmedex.Common.Interop;

    /// <summary>
    /// The mesh management class in the driver layer.
    /// Implementation - Wrapper.
    /// </summary>
    public class MeshingDriverWrapper : IMeshingDriver
    {
        /// <summary>
        /// The raw mesh program controls interop interface.
        /// </summary>
        protected Interop.DortaVel.IDortaVel _driver;

        /// <summary>
        /// Constructor.  This is the only place that a concrete instance of
        /// IMeshingDriver should ever be created.  DortaVel will always be
        /// the addin responsible for creation of the concrete driver.
        /// </summary>
        /// <param name="driver">The actual mechanical driver.</param>
        public MeshingDriverWrapper(Interop.DortaVel.IDortaVel driver)
        {
            // The driver is stored before the mode check, because the mode is set on the driver
            // itself.
            _driver = driver;
            // MMI is enabled, set meshing driver mode to MMI
            if (Features.Current.GetFeatureState("AIM.ModelManagerIntegration").IsEnabled)
            {
                // Mode 1 is the model manager integration mode. It is set once at construction, so
                // a later change to the feature flag does not change this driver.
                _driver.MeshingDriverMode = 1;
            }
            // Every driver starts uninitialized. Refresh does nothing until the mode becomes Full.
            InitializationMode = InitializationMode.Uninitialized;
        }

        /// <summary>
        /// Gets the raw driver object.
        /// </summary>
        public Interop.DortaVel.IDortaVel RawDriver { get { return _driver; } }

        /// <summary>
        /// Register wrapped drivers.
        /// </summary>
        /// <param name="container">Container to populate.</param>
        public static void RegisterDependencies(IoC.UnityContainer container)
        {
            // Resolving the raw progress interface creates a new engine MeshingProgress on each
            // resolve under default Unity registration.
            container.RegisterType<Interop.DortaVel.IMeshingProgress, Interop.DortaVel.MeshingProgress>();
            // The state engine, its initializer and loader, and the driver initializer target the
            // model manager when its feature is on, else the configuration manager.
            if (ModelManagerFeatureHelper.IsModelManagerEnabled())
            {
                container.RegisterType<IMeshingStateEngineInitializer, Model_Manager_Implementation.MeshingStateEngineInitializer>();
                container.RegisterType<IMeshingStateEngineLoader, Model_Manager_Implementation.MeshingStateEngineLoader>();
                container.RegisterType<IMeshingDriverInitializer, Model_Manager_Implementation.MeshingDriverInitializer>();
                container.RegisterType<IAimMeshingStateEngine, Model_Manager_Implementation.AimMeshingStateEngine>();
            }
            else
            {
                container.RegisterType<IMeshingStateEngineInitializer, Configuration_Manager_Implementation.MeshingStateEngineInitializerWrapper>();
                container.RegisterType<IMeshingStateEngineLoader, Configuration_Manager_Implementation.MeshingStateEngineLoaderWrapper>();
                container.RegisterType<IMeshingDriverInitializer, Configuration_Manager_Implementation.MeshingDriverInitializerWrapper>();
                container.RegisterType<IAimMeshingStateEngine, Configuration_Manager_Implementation.AimMeshingStateEngineWrapper>();
            }
        }

        /// <summary>Gets or sets the initialization mode impacting behaviour 
        /// performed when a property of the mesh driver is set.</summary>
        public InitializationMode InitializationMode { get; set; }

        /// <summary>Determines whether the driver has been initialized.</summary>
        public bool IsInitialized
        {
            get
            {
                // Full mode also requires a reference manager. Partial mode counts as initialized
                // without one.
                if (InitializationMode == InitializationMode.Full)
                {
                    // The ReferenceManager getter always returns a new wrapper, so this never
                    // gives false.
                    return ReferenceManager != null;
                }
                else if (InitializationMode == InitializationMode.Partial)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Method to call when we want to clear all the states in a driver.
        /// </summary>
        public void Clear()
        {
            _driver.Clear();
        }

        /// <summary>
        /// Gets and sets the project directory.
        /// </summary>
        public string ProjectDirectory
        {
            get
            {
                return _driver.ProjectDirectory;
            }
            set
            {
                _driver.ProjectDirectory = value;
            }
        }

        /// <summary>
        /// Gets and sets the project name.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _driver.ProjectName;
            }
            set
            {
                _driver.ProjectName = value;
            }
        }

        /// <summary>
        /// Gets and sets the meshing progress object.
        /// </summary>
        public IMeshingProgress MeshingProgress
        {
            get
            {
                // A null engine progress comes back as null rather than as an empty wrapper.
                return DortaVelWrapperFactory.Convert(_driver.MeshingProgress);
            }
            set
            {
                // Setting a progress not created by the factory passes null to the engine.
                _driver.MeshingProgress = DortaVelWrapperFactory.Convert(value);
            }
        }

        /// <summary>
        /// Gets and sets the collection of meshing controls.
        /// </summary>
        public IMeshingControlCollection MeshingControls
        {
            get
            {
                // A value that does not implement the standard control collection interface is
                // cast to null before conversion.
                return AnsMeshingStandardObjectsFactory.Convert(_driver.MeshingControls as Interop.AnsStdObjects.IAnsMeshControlColl);
            }
            set
            { 
                _driver.MeshingControls = AnsMeshingStandardObjectsFactory.Convert(value);
            }
        }

        #region Update Operations and Queries
        /// <summary>Updates the internal data structures. If the TAS
        /// is syncronized with the source data structures, no action is taken. 
        /// If the TAS is not synchronized with the source data structures, the 
        /// internal TAS data structures are updated. This may be slow. 
        /// </summary>
        /// <param name="updateState">The update state passed to the driver.</param>
        /// <returns>True if a refresh was needed.</returns>
        public bool Refresh(UpdateState updateState)
        {
            // Partial and uninitialized drivers skip the engine refresh and report that no refresh
            // was needed.
            if (InitializationMode != InitializationMode.Full)
            {
                return false;
            }

            return _driver.Refresh((Interop.DortaVel.UpdateState)updateState);
        }
        #endregion

        #region AssemblyMesh Management
        /// <summary>Gets or sets the assembly mesh interface in the mesh driver.</summary>
        /// <value> The assembly mesh interface.</value>
        public IAssemblyMesh AssemblyMesh
        {
            get
            {
                var assemblyMesh = _driver.AssemblyMesh as Interop.AnsStdObjects.IAssemblyMesh;
                // A null value or a non-standard assembly mesh maps to null instead of being
                // passed to the factory.
                if (assemblyMesh == null)
                {
                    return null;
                }
                return AnsMeshingStandardObjectsFactory.Convert(assemblyMesh);
            }
            set
            {
                // Values that are not AssemblyMeshWrapper, including null, are ignored silently.
                // The engine keeps its previous assembly mesh.
                if (value is AssemblyMeshWrapper wrappedAssemblyMesh)
                {
                    _driver.AssemblyMesh = wrappedAssemblyMesh.RawAssemblyMesh;
                }
            }
        }
        #endregion

        #region ReferenceManager Management
        /// <summary>
        /// Gets and sets the reference manager interface in the mesh driver.
        /// </summary>
        public IWrapReferenceManager ReferenceManager
        {
            get
            {
                // A new wrapper is built on each read. If the engine object does not implement
                // IReferenceManager, the wrapper holds null.
                return new ReferenceManagerWrapper(_driver.ReferenceManager as IReferenceManager);
            }
            set 
            {
                // Only ReferenceManagerWrapper values reach the engine. Others, including null,
                // leave the current manager in place.
                if (value is ReferenceManagerWrapper wrapper)
                {
                    _driver.ReferenceManager = wrapper.ReferenceManager;
                }
            }
        }
        #endregion

        #region Context Management

        /// <summary>Gets or sets the meshing context.</summary>
        /// <value>The meshing context.</value>
        public MeshingContext MeshingContext
        {
            get
            {
                // A read converts the raw context, so AssemblyId in the result always equals
                // ConfigurationId.
                return DortaVelWrapperFactory.Convert(_driver.MeshingContext);
            }
            set
            {
               // Conversion applies the model manager rule, so the config id stored may be the
               // AssemblyId that was set.
               _driver.MeshingContext = DortaVelWrapperFactory.Convert(value);
             }
        }
        #endregion

        /// <summary>Gets or sets the mesh driver`s state.</summary>
        public IMeshingState MeshingState
        {
            get
            {
                // A state that is not the interop IMeshingState type is cast to null and returned
                // as null.
                return DortaVelWrapperFactory.Convert(_driver.MeshingState as Interop.DortaVel.IMeshingState);
            }
            set
            {
                // Only wrappers produced by this layer unwrap. Any other state sets null on the
                // engine.
                _driver.MeshingState = DortaVelWrapperFactory.Convert(value);
            }
        }
    }
}
