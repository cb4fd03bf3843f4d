/*
 * Extends the base meshing driver wrapper with selective meshing. It passes a new selective
 * interop driver to the base constructor, then casts the base class's driver field to the
 * selective interface and routes every member here through that reference. The size and inflation
 * settings are separate objects bound to that same reference, so setting values through them and
 * calling InitializeTopology or ExecuteSelectiveMeshing all act on one interop instance.
 */
using System;
using System.Text;
using Melmedex.Study.Meshing.DortaVel.Contracts;
using Melmedex.Study.Meshing.DortaVel.Contracts.Enums;
using Melmedex.Study.Meshing.DortaVel.Contracts.Structs;
using CommDriver = Melmedex.Common.Interop.DortaVel;
using IMeshingDriver = Melmedex.Study.Meshing.DortaVel.Contracts.IMeshingDriver;
using ISelectiveMeshingDriver = Melmedex.Study.Meshing.DortaVel.Contracts.ISelectiveMeshingDriver;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class SelectiveMeshingDriverWrapper : MeshingDriverWrapper, ISelectiveMeshingDriver, IMeshingDriver
    {
        CommDriver.ISelectiveMeshingDriver _selectiveMeshingDriver;

        public SelectiveMeshingDriverWrapper()
            : base(new Common.Interop.DortaVel.SelectiveMeshingDriver())
        {
            // The as operator yields null if _driver does not implement the selective interface.
            // In that case the settings objects below would hold null and fail on first use.
            _selectiveMeshingDriver = _driver as CommDriver.ISelectiveMeshingDriver;
            // Must follow the assignment above, because each settings object captures the driver
            // reference once, when it is built.
            SizeSettings = new SelectiveMeshingDriverSizeSettings(_selectiveMeshingDriver);
            InflationSettings = new SelectiveMeshingInflationSettings(_selectiveMeshingDriver);
        }

        /// <summary>
        /// These are get-only auto-properties, so they are set only in the constructor and stay
        /// bound to the same driver for the wrapper's lifetime.
        /// </summary>
        public ISelectiveMeshingDriverSizeSettings SizeSettings
        {
            get; 
        }

        public ISelectiveMeshingInflationSettings InflationSettings
        {
            get;
        }

        public void InitializeTopology(MeshingDriverTopologyInput topologyInputs)
        {
            _selectiveMeshingDriver.InitializeTopology(DortaVelWrapperFactory.Convert(topologyInputs));
        }

        public void ExecuteSelectiveMeshing()
        {
            _selectiveMeshingDriver.ExecuteSelectiveMeshing();
        }

        public uint NumCPUs
        {
            get
            {
                return _selectiveMeshingDriver.NumCPUs;
            }
            set
            {
                _selectiveMeshingDriver.NumCPUs = value;
            }
        }

        /// <summary>
        /// Exposed as NumRetries, but maps to the driver's MeshingNumRetries member.
        /// </summary>
        public uint NumRetries
        {
            get
            {
                return _selectiveMeshingDriver.MeshingNumRetries;
            }
            set
            {
                _selectiveMeshingDriver.MeshingNumRetries = value;
            }
        }

        /// <summary>
        /// Converted in both directions by numeric value, so the contract and interop
        /// DefaultMultiZoneSweepOption enums must share values.
        /// </summary>
        public DefaultMultiZoneSweepOption DefaultMultiZoneSweep
        {
            get
            {
                return (DefaultMultiZoneSweepOption)_selectiveMeshingDriver.DefaultMultiZoneSweep;
            }
            set
            {
                _selectiveMeshingDriver.DefaultMultiZoneSweep = (CommDriver.DefaultMultiZoneSweepOption)value;
            }
        }
        /// <summary>
        /// These uint options have no enum here, and their values go to the driver unchecked.
        /// </summary>
        public uint ShapeChecking
        {
            get
            {
                return _selectiveMeshingDriver.ShapeChecking;
            }
            set
            {
                _selectiveMeshingDriver.ShapeChecking = value;
            }
        }

        public uint TriangleSurfaceMeshType
        {
            get
            {
                return _selectiveMeshingDriver.TriangleSurfaceMeshType;
            }
            set
            {
                _selectiveMeshingDriver.TriangleSurfaceMeshType = value;
            }
        }

        public uint StraightSidedElements
        {
            get
            {
                return _selectiveMeshingDriver.StraightSidedElements;
            }
            set
            {
                _selectiveMeshingDriver.StraightSidedElements = value;
            }
        }

        /// <summary>
        /// Tolerances are forwarded as given, with no range or sign check.
        /// </summary>
        public double RemovalHoleTolerance
        {
            get
            {
                return _selectiveMeshingDriver.RemovalHoleTolerance;
            }
            set
            {
                _selectiveMeshingDriver.RemovalHoleTolerance = value;
            }
        }

        public double MeshBasedDefeatureTol
        {
            get
            {
                return _selectiveMeshingDriver.MeshBasedDefeatureTol;
            }
            set
            {
                _selectiveMeshingDriver.MeshBasedDefeatureTol = value;
            }
        }
    }
}
