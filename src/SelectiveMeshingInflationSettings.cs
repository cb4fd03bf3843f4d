/*
 * Exposes the inflation settings of a selective meshing driver through the contract interface.
 * Every property forwards to the driver member of the same name with an Inflation prefix, reading
 * and writing the driver directly with no local copy or validation. SelectiveMeshingDriverWrapper
 * creates one instance bound to the same driver as its size settings.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;
using ISelectiveMeshingDriver = Melmedex.Common.Interop.DortaVel.ISelectiveMeshingDriver;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class SelectiveMeshingInflationSettings : ISelectiveMeshingInflationSettings
    {
        /// <summary>
        /// Set once in the constructor and not null-checked, so a null driver fails only when a
        /// property is used.
        /// </summary>
        ISelectiveMeshingDriver _driver;
        public SelectiveMeshingInflationSettings(ISelectiveMeshingDriver driver)
        {
            _driver = driver;
        }
        /// <summary>
        /// Option codes such as this are uint with no enum wrapper, so the driver's own numbering
        /// must be used.
        /// </summary>
        public uint CollisionAvoidanceMethod
        {
            get
            {
                return _driver.InflationCollisionAvoidanceMethod;
            }

            set
            {
                _driver.InflationCollisionAvoidanceMethod = value;
            }
        }

        public uint FixFirstLayer
        {
            get
            {
                return _driver.InflationFixFirstLayer;
            }

            set
            {
                _driver.InflationFixFirstLayer = value;
            }
        }

        /// <summary>
        /// Ratios and factors stored as doubles pass through unchanged, so zero, negative or NaN
        /// values reach the driver as given.
        /// </summary>
        public double GapFactor
        {
            get
            {
                return _driver.InflationGapFactor;
            }

            set
            {
                _driver.InflationGapFactor = value;
            }
        }

        public double AspectRatio
        {
            get
            {
                return _driver.InflationAspectRatio;
            }

            set
            {
                _driver.InflationAspectRatio = value;
            }
        }

        public double FilletRatio
        {
            get
            {
                return _driver.InflationFilletRatio;
            }

            set
            {
                _driver.InflationFilletRatio = value;
            }
        }

        /// <summary>
        /// This is a uint code rather than a bool, so values other than 0 and 1 are forwarded as
        /// well.
        /// </summary>
        public uint UsePostSmoothing
        {
            get
            {
                return _driver.InflationUsePostSmoothing;
            }

            set
            {
                _driver.InflationUsePostSmoothing = value;
            }
        }

        public uint ExpansionType
        {
            get
            {
                return _driver.InflationExpansionType;
            }

            set
            {
                _driver.InflationExpansionType = value;
            }
        }

        public double MaximumAngle
        {
            get
            {
                return _driver.InflationMaximumAngle;
            }

            set
            {
                _driver.InflationMaximumAngle = value;
            }
        }

        /// <summary>
        /// Counts such as this and SmoothingIterations are uint, so negative values cannot be
        /// expressed.
        /// </summary>
        public uint SingleSteps
        {
            get
            {
                return _driver.InflationSingleSteps;
            }

            set
            {
                _driver.InflationSingleSteps = value;
            }
        }

        public uint SmoothingIterations
        {
            get
            {
                return _driver.InflationSmoothingIterations;
            }

            set
            {
                _driver.InflationSmoothingIterations = value;
            }
        }
    }
}
