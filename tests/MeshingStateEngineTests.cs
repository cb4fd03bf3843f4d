/*
 * Runs both IAimMeshingStateEngine implementations through the container that Program.Start
 * builds. Most theories run twice, once with the model-manager flag off and once with it on, and
 * separate facts pin behavior that only one engine has. Each test first calls StartEngine, which
 * fills the container, configuration and mesh-1 context fields that the later calls read. xUnit
 * creates a new class instance for every test case, so these fields never carry over between
 * tests. Tests change state through the Update, Set and Insert calls and read it back through the
 * Get and Is queries, with the driver run, save and load, and engine construction covered at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Core.Commands;
using Melmedex.Study.Core.CfgMgmt.Logic;
using Melmedex.Study.Core.ExtensionMethods;
using Melmedex.Study.IoC;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using Melmedex.Study.Meshing.DortaVel.Example;
using Melmedex.Study.Meshing.DortaVel.Logic;
using Melmedex.Study.Meshing.DortaVel.Logic.Configuration_Manager_Implementation;
using Melmedex.Study.Meshing.DortaVel.Logic.Model_Manager_Implementation;
using Xunit;

namespace Melmedex.Study.Meshing.DortaVel.Tests
{
    /// <summary>
    /// Both state engines as RegisterDependencies joins them: the configuration manager's with the
    /// model manager feature off, the model manager's with it on.
    /// </summary>
    public class MeshingStateEngineTests
    {
        /// <summary>
        /// Set only by StartEngine, so each test must call it before using these fields; the
        /// container is also needed later to resolve the driver initializer.
        /// </summary>
        private UnityContainer _container;
        private ConfigurationWrapper _configuration;
        /// <summary>
        /// Key for mesh 1 of configuration 1, taken from the configuration after the engine has
        /// initialized it.
        /// </summary>
        private MeshingContext _context;

        /// <summary>Starts the host and initializes configuration 1's meshing state for mesh 1.</summary>
        private IAimMeshingStateEngine StartEngine(bool modelManager)
        {
            // The flag picks which engine family the container registers (the wrapper types when
            // false, the model-manager types when true), so this one flag switches every later
            // call.
            _container = Program.Start(modelManager);
            _configuration = Program.CreateConfiguration();
            IAimMeshingStateEngine engine = _container.Resolve<IAimMeshingStateEngine>();
            // Initialization has to come before the context lookup and before any query, because
            // the tests assume a fresh NeedsMeshed state already exists for mesh 1.
            engine.InitializeConfigurationState(_configuration, 1);
            _configuration.TryGetMeshingContext(1, out _context);
            return engine;
        }

        /// <summary>
        /// A fresh engine reports NeedsMeshed and NotMeshedData. After the configuration and
        /// reference 11 are set to Meshed, queries over the whole configuration and over the list
        /// {11} report meshed. The list {11, 21} still reads NeedsMeshed because 21 was never
        /// meshed, so one unmeshed reference is enough to make the whole list need meshing.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConfigurationStateFollowsUpdates(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context));
            Assert.Equal(WrappedGeneratedDataState.NotMeshedData, engine.GetGeneratedDataState(_context));

            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            // Topology updates take ulong reference ids, while the list overloads of the queries
            // take uint ids.
            engine.UpdateTopologyState(_context, new List<ulong> { 11 }, MeshingProcessState.Meshed);

            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
            Assert.Equal(WrappedGeneratedDataState.MeshedData, engine.GetGeneratedDataState(_context));
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context, new List<uint> { 11 }));
            Assert.Equal(WrappedGeneratedDataState.MeshedData, engine.GetGeneratedDataState(_context, new List<uint> { 11 }));
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context, new List<uint> { 11, 21 }));
            Assert.Equal(WrappedGeneratedDataState.NotMeshedData, engine.GetGeneratedDataState(_context, new List<uint> { 11, 21 }));
        }

        /// <summary>
        /// Each MeshingProcessState value passed to UpdateTopologyState lands on one per-reference
        /// flag of IMeshingState. The state object is fetched once before any update, yet it shows
        /// every later change, so GetMeshingState hands back the engine's live state rather than a
        /// copy.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UpdateTopologyStateSetsEachReferenceState(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            IMeshingState state = engine.GetMeshingState(_context);
            List<ulong> references = new List<ulong> { 11 };

            engine.UpdateTopologyState(_context, references, MeshingProcessState.Meshed);
            Assert.True(state.IsMeshed(11));
            engine.UpdateTopologyState(_context, references, MeshingProcessState.NeedsMeshed);
            Assert.False(state.IsMeshed(11));
            engine.UpdateTopologyState(_context, references, MeshingProcessState.Suppressed);
            Assert.True(state.IsSuppressed(11));
            engine.UpdateTopologyState(_context, references, MeshingProcessState.UnSuppressed);
            Assert.False(state.IsSuppressed(11));
            engine.UpdateTopologyState(_context, references, MeshingProcessState.NeedsConnected);
            Assert.True(state.IsNeedsConnected(11));
            // Reference 21 was never named in an update, so only the referenced ids become
            // initialized.
            Assert.False(state.IsReferenceInitialized(21));
        }

        /// <summary>
        /// Covers the three ways to mark work as needing meshing: one reference, a list of
        /// references, and the whole configuration.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NeedsMeshedCallsMarkReferencesAndConfigurations(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            IMeshingState state = engine.GetMeshingState(_context);
            List<ulong> references = new List<ulong> { 11, 21 };

            // Both references are re-meshed before each call, so every step starts from the same
            // all-meshed state and measures only that call.
            engine.UpdateTopologyState(_context, references, MeshingProcessState.Meshed);
            engine.SetReferenceToNeedsMeshed(11, _configuration);
            Assert.False(state.IsMeshed(11));
            // Marking one reference leaves its sibling meshed.
            Assert.True(state.IsMeshed(21));

            engine.UpdateTopologyState(_context, references, MeshingProcessState.Meshed);
            engine.SetReferencesToNeedsMeshed(new List<uint> { 11, 21 }, _configuration);
            Assert.False(state.IsMeshed(11));
            Assert.False(state.IsMeshed(21));

            engine.UpdateTopologyState(_context, references, MeshingProcessState.Meshed);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            engine.SetConfigurationToNeedsMeshed(_configuration);
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context));
            // Setting the configuration to NeedsMeshed also clears the meshed flag of its
            // references, here 21, which was meshed just before.
            Assert.False(state.IsMeshed(21));
        }

        /// <summary>
        /// The two entity flags act differently on the configuration state. The dirtied flag shows
        /// up in IsEntityDirtiedOrRemovedFlagSet but leaves the state at Meshed, while the removed
        /// flag makes the state read NeedsMeshed. Each flag clears on its own, and the combined
        /// clear removes both at once.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EntityFlagsMarkTheContextForRemeshing(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);

            engine.InsertEntityDirtiedFlag(_context, true);
            Assert.True(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
            engine.ClearEntityDirtiedFlag(_context);
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));

            engine.InsertEntityRemovedFlag(_context, true);
            Assert.True(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context));
            engine.ClearEntityRemovedFlag(_context);
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));

            engine.InsertEntityDirtiedFlag(_context, true);
            engine.InsertEntityRemovedFlag(_context, true);
            engine.ClearEntityDirtiedAndRemovedFlags(_context);
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
        }

        /// <summary>
        /// Configuration-manager engine only: inserting the dirtied flag after the removed flag
        /// brings the state back to Meshed, and clearing just the dirtied flag clears the query.
        /// The later insert therefore replaces the earlier one for the context instead of adding to
        /// it.
        /// </summary>
        [Fact]
        public void ConfigurationManagerDirtiedFlagReplacesTheRemovedFlag()
        {
            IAimMeshingStateEngine engine = StartEngine(false);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            engine.InsertEntityRemovedFlag(_context, true);

            engine.InsertEntityDirtiedFlag(_context, true);

            Assert.True(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
            engine.ClearEntityDirtiedFlag(_context);
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
        }

        /// <summary>
        /// UpdateConfigurationMeshingStates leaves a clean, meshed configuration at Meshed. It sets
        /// the entity flag and NeedsMeshed when a component is dirty, and it also returns
        /// NeedsMeshed when a reference is suppressed.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DirtyOrSuppressedConfigurationsNeedMeshing(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            engine.UpdateConfigurationMeshingStates(_configuration);
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));

            // The body is the last child of the first top-level component; the cast is needed to
            // reach IsDirty.
            ConfigurationComponent body = (ConfigurationComponent)_configuration.ConfigurationComponents.First().ConfigurationComponents.Last();
            body.IsDirty = true;
            engine.UpdateConfigurationMeshingStates(_configuration);
            Assert.True(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context));

            // The dirty mark and the flags are reset first, so the last assertion is caused by the
            // suppression alone.
            body.IsDirty = false;
            engine.ClearEntityDirtiedAndRemovedFlags(_context);
            engine.UpdateTopologyState(_context, new List<ulong> { 21 }, MeshingProcessState.Suppressed);
            engine.UpdateConfigurationMeshingStates(_configuration);
            Assert.Equal(MeshingProcessState.NeedsMeshed, engine.GetStateEngineConfigurationState(_context));
        }

        /// <summary>
        /// UpdateMeshingContext re-keys everything held for the old context. The old key is left
        /// with no state and no flag, while the new key, which differs only in MeshId 2, carries
        /// both the Meshed state and the dirtied flag.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UpdateMeshingContextMovesStateAndFlags(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            engine.InsertEntityDirtiedFlag(_context, true);
            MeshingContext newContext = new MeshingContext { ConfigurationId = 1, MeshId = 2, AssemblyId = 1 };

            engine.UpdateMeshingContext(_context, newContext);

            Assert.Null(engine.GetMeshingState(_context));
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(newContext));
            Assert.True(engine.IsEntityDirtiedOrRemovedFlagSet(newContext));
        }

        /// <summary>
        /// Deletion removes the state and the flags and makes the generated-data state Unknown. The
        /// two engines report different configuration states for the missing entry: FailedMeshing
        /// for the configuration manager and Undefined for the model manager, so the inline data
        /// supplies the expected value.
        /// </summary>
        [Theory]
        [InlineData(false, MeshingProcessState.FailedMeshing)]
        [InlineData(true, MeshingProcessState.Undefined)]
        public void DeleteMeshingStateDropsStateAndFlags(bool modelManager, MeshingProcessState undefinedState)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            engine.InsertEntityRemovedFlag(_context, true);

            engine.DeleteMeshingState(_context);

            Assert.Null(engine.GetMeshingState(_context));
            Assert.False(engine.IsEntityDirtiedOrRemovedFlagSet(_context));
            Assert.Equal(undefinedState, engine.GetStateEngineConfigurationState(_context));
            Assert.Equal(WrappedGeneratedDataState.Unknown, engine.GetGeneratedDataState(_context));
        }

        /// <summary>
        /// Calls made with MeshId 0 create no state and change nothing. After initialization and
        /// two updates through such a context, there is still no state for it, and mesh 1 keeps
        /// Meshed with reference 11 unmeshed.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MeshIdZeroLeavesTheEngineAsItWas(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            MeshingContext noMesh = new MeshingContext { ConfigurationId = 1, MeshId = 0, AssemblyId = 1 };

            engine.InitializeConfigurationState(_configuration, 0);
            engine.UpdateConfigurationState(noMesh, MeshingProcessState.NeedsMeshed);
            engine.UpdateTopologyState(noMesh, new List<ulong> { 11 }, MeshingProcessState.Meshed);

            Assert.Null(engine.GetMeshingState(noMesh));
            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
            Assert.False(engine.GetMeshingState(_context).IsMeshed(11));
        }

        /// <summary>
        /// Model-manager engine only: Clear drops every engine it holds. Feedback collection then
        /// returns null rather than an empty collection.
        /// </summary>
        [Fact]
        public void ModelManagerClearDropsTheEngines()
        {
            IAimMeshingStateEngine engine = StartEngine(true);

            engine.Clear();

            Assert.Null(engine.GetMeshingState(_context));
            Assert.Equal(MeshingProcessState.Undefined, engine.GetStateEngineConfigurationState(_context));
            Assert.Null(engine.CollectFeedbackMessagesFromMesher(_context));
        }

        /// <summary>
        /// A real driver run produces the feedback. The driver is set up through the container's
        /// initializer and given the engine's own state for the context. Running the wrapping
        /// operation records exactly one message, whose id is the operation name and which carries
        /// the topology's part 1 and reference 11.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FeedbackMessagesComeFromTheDriverRun(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            AssemblyMeshingDriverWrapper driver = new AssemblyMeshingDriverWrapper();
            _container.Resolve<IMeshingDriverInitializer>().Initialize(driver, _configuration);
            driver.MeshingContext = _context;
            // The message is written into this state object, and that is how the engine's
            // collection call for the same context finds it.
            driver.MeshingState = engine.GetMeshingState(_context);
            driver.InitializeTopology(new MeshingDriverTopologyInput { PartId = 1, RefId = 11 });

            driver.ExecuteWrappingOperation();

            MeshingMessageInformation message = Assert.Single(engine.CollectFeedbackMessagesFromMesher(_context));
            Assert.Equal("ExecuteWrappingOperation", message.MessageId);
            Assert.Equal(1u, message.PartId);
            Assert.Equal(11u, message.ObjRefId);
            // A context that has no state yields an empty collection, not null; compare this with
            // the null that follows Clear.
            Assert.Empty(engine.CollectFeedbackMessagesFromMesher(new MeshingContext { ConfigurationId = 1, MeshId = 2, AssemblyId = 1 }));
            // Clearing empties the collection for this context only.
            engine.ClearFeedbackMessages(_context);
            Assert.Empty(engine.CollectFeedbackMessagesFromMesher(_context));
        }

        /// <summary>
        /// The file keeps the states as they were at save time. They are changed to NeedsMeshed
        /// after saving, and loading restores Meshed for both the configuration and reference 11.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavedStatesComeBackOnLoad(bool modelManager)
        {
            IAimMeshingStateEngine engine = StartEngine(modelManager);
            string file = Path.GetTempFileName();
            engine.UpdateTopologyState(_context, new List<ulong> { 11 }, MeshingProcessState.Meshed);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            engine.SaveToFile(file, _configuration);
            engine.UpdateTopologyState(_context, new List<ulong> { 11 }, MeshingProcessState.NeedsMeshed);
            engine.UpdateConfigurationState(_context, MeshingProcessState.NeedsMeshed);

            // Loading needs a model-management object built from the same configuration, as well
            // as the configuration itself.
            engine.LoadFromFile(file, Program.CreateModelManagement(_configuration), _configuration);

            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
            Assert.True(engine.GetMeshingState(_context).IsMeshed(11));
            File.Delete(file);
        }

        /// <summary>
        /// Configuration-manager engine only. A missing file raises FileNotFoundException. Once
        /// ReferenceManager is null, the same missing file raises ApplicationException instead, so
        /// the reference-manager check runs before the file is read. Neither failure changes the
        /// in-memory state.
        /// </summary>
        [Fact]
        public void ConfigurationManagerLoadFailureIsReportedAndLeavesTheStates()
        {
            IAimMeshingStateEngine engine = StartEngine(false);
            engine.UpdateConfigurationState(_context, MeshingProcessState.Meshed);
            ConfigurationManagement modelManagement = Program.CreateModelManagement(_configuration);
            string file = Path.Combine(Path.GetTempPath(), "no-such-state-file");

            Assert.Throws<FileNotFoundException>(() => engine.LoadFromFile(file, modelManagement, _configuration));
            modelManagement.ReferenceManager = null;
            Assert.Throws<ApplicationException>(() => engine.LoadFromFile(file, modelManagement, _configuration));

            Assert.Equal(MeshingProcessState.Meshed, engine.GetStateEngineConfigurationState(_context));
        }

        /// <summary>
        /// Model-manager engine only: the saved file exists, so the ApplicationException comes from
        /// the configuration having no PartManager.
        /// </summary>
        [Fact]
        public void ModelManagerLoadNeedsAPartManager()
        {
            IAimMeshingStateEngine engine = StartEngine(true);
            string file = Path.GetTempFileName();
            engine.SaveToFile(file, _configuration);
            _configuration.PartManager = null;

            Assert.Throws<ApplicationException>(() => engine.LoadFromFile(file, null, _configuration));
            File.Delete(file);
        }

        /// <summary>
        /// Drives IMeshingState directly. SetActive also initializes a reference. The active
        /// configuration state counts only active references, so it moves from NeedsMeshed to
        /// Meshed once 11 is meshed, even though 21 is untouched. IsEntityListMeshed needs every
        /// listed reference to be meshed.
        /// </summary>
        [Fact]
        public void MeshingStateTracksEachReference()
        {
            IMeshingState state = StartEngine(false).GetMeshingState(_context);

            state.SetActive(11, true);
            Assert.True(state.IsActive(11));
            Assert.False(state.IsActive(21));
            Assert.True(state.IsReferenceInitialized(11));
            Assert.False(state.IsReferenceInitialized(21));
            Assert.Equal(MeshingProcessState.NeedsMeshed, state.GetActiveConfigurationState());
            state.SetMeshed(11);
            Assert.True(state.IsMeshed(11));
            Assert.Equal(MeshingProcessState.Meshed, state.GetActiveConfigurationState());
            Assert.True(state.IsEntityListMeshed(new List<uint> { 11 }));
            Assert.False(state.IsEntityListMeshed(new List<uint> { 11, 21 }));
            state.SetSuppressed(11);
            Assert.True(state.IsSuppressed(11));
            state.SetUnSuppressed(11);
            Assert.False(state.IsSuppressed(11));
            // A reference reads as connected until SetNeedsConnected; from then on it reads as
            // needing connection and not connected.
            Assert.True(state.IsConnected(11));
            state.SetNeedsConnected(11);
            Assert.True(state.IsNeedsConnected(11));
            Assert.False(state.IsConnected(11));
            Assert.False(state.IsFailed(11));
            state.SetNeedsMeshed(11);
            Assert.False(state.IsMeshed(11));
            // Marking the only meshed reference as needing meshing pulls the configuration state
            // back to NeedsMeshed; SetConfigurationState then overrides it directly.
            Assert.Equal(MeshingProcessState.NeedsMeshed, state.GetConfigurationState());
            state.SetConfigurationState(MeshingProcessState.Meshed);
            Assert.Equal(MeshingProcessState.Meshed, state.GetConfigurationState());
            // Refresh with Update returns true on the first call and false on a second call made
            // right after it.
            Assert.True(state.Refresh(UpdateState.Update));
            Assert.False(state.Refresh(UpdateState.Update));

            // The cast reaches the raw interop state behind the wrapper, so the test can add a
            // message directly and then check that ClearMessageInformation empties it.
            Melmedex.Common.Interop.DortaVel.IMeshingState rawState = ((MeshingStateWrapper)state).RawMeshingState;
            rawState.AddMessageInfo(new Melmedex.Common.Interop.DortaVel.MeshingMessageInfo { _MessageId = "message" });
            state.ClearMessageInformation();
            Assert.Equal(0u, rawState.GetNumberofMessageInfo());
        }

        /// <summary>
        /// Both engine constructors need the feedback translation table. With the file moved aside,
        /// each constructor throws UserReadableFailureException.
        /// </summary>
        [Fact]
        public void EnginesNeedBothTranslationTables()
        {
            Program.Start(false);
            string table = Path.Combine(AppContext.BaseDirectory, "translations", "Melmedex.Study.Services.MeshingFeedback.ts");
            File.Move(table, table + ".aside");
            try
            {
                // The engines are constructed directly, not resolved, so the failure comes from
                // their constructors.
                Assert.Throws<UserReadableFailureException>(() => new AimMeshingStateEngineWrapper());
                Assert.Throws<UserReadableFailureException>(() => new AimMeshingStateEngine());
            }
            finally
            {
                File.Move(table + ".aside", table);
            }
            // With the file back, both constructors succeed, so its absence was the only cause of
            // the failures.
            Assert.NotNull(new AimMeshingStateEngineWrapper());
            Assert.NotNull(new AimMeshingStateEngine());
        }
    }
}
