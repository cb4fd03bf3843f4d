/*
 * Exposes the size-related settings of a selective meshing driver through the contract interface.
 * Each property reads or writes the driver directly, with no local copy, validation or conversion,
 * so a read returns whatever the driver reports at that moment. SelectiveMeshingDriverWrapper
 * builds one instance over its driver during construction, alongside the inflation settings bound
 * to the same driver.
 */
using Melmedex.Study.Meshing.DortaVel.Contracts;
using ISelectiveMeshingDriver = Melmedex.Common.Interop.DortaVel.ISelectiveMeshingDriver;

namespace Melmedex.Study.Meshing.DortaVel.Logic
{
    public class SelectiveMeshingDriverSizeSettings : ISelectiveMeshingDriverSizeSettings
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so every property acts on the same
        /// driver. It is not null-checked.
        /// </summary>
        ISelectiveMeshingDriver _driver;
        public SelectiveMeshingDriverSizeSettings(ISelectiveMeshingDriver driver)
        {
            _driver = driver;
        }

        /// <summary>
        /// No enum wraps this code here, so callers must pass the driver's own numbering.
        /// </summary>
        public uint AdvancedSizeFunction
        {
            get
            {
                return _driver.AdvancedSizeFunction;
            }
            set
            {
                _driver.AdvancedSizeFunction = value;
            }
        }

        /// <summary>
        /// This is a signed int, unlike the uint option codes in this class, and it reaches the
        /// driver without a range check.
        /// </summary>
        public int ProximitySourceType
        {
            get
            {
                return _driver.ProximitySourceType;
            }
            set
            {
                _driver.ProximitySourceType = value;
            }
        }

        public double ProximityMinSizeSF
        {
            get
            {
                return _driver.ProximityMinSizeSF;
            }
            set
            {
                _driver.ProximityMinSizeSF = value;
            }
        }

        /// <summary>
        /// FullAssemblyDiagonal and ActiveAssemblyDiagonal are separate driver values, and setting
        /// one here does not change the other.
        /// </summary>
        public double FullAssemblyDiagonal
        {
            get
            {
                return _driver.FullAssemblyDiagonal;
            }
            set
            {
                _driver.FullAssemblyDiagonal = value;
            }
        }

        public double ActiveAssemblyDiagonal
        {
            get
            {
                return _driver.ActiveAssemblyDiagonal;
            }
            set
            {
                _driver.ActiveAssemblyDiagonal = value;
            }
        }

        public double ElementSize
        {
            get
            {
                return _driver.ElementSize;
            }
            set
            {
                _driver.ElementSize = value;
            }
        }

        public double MinSizeSF
        {
            get
            {
                return _driver.MinSizeSF;
            }
            set
            {
                _driver.MinSizeSF = value;
            }
        }

        public double MaxSizeSF
        {
            get
            {
                return _driver.MaxSizeSF;
            }
            set
            {
                _driver.MaxSizeSF = value;
            }
        }

        /// <summary>
        /// Doubles such as this are forwarded unchanged, so NaN, zero or negative values reach the
        /// driver as given.
        /// </summary>
        public double TransitionSF
        {
            get
            {
                return _driver.TransitionSF;
            }
            set
            {
                _driver.TransitionSF = value;
            }
        }

        public uint NumCellGapSF
        {
            get
            {
                return _driver.NumCellGapSF;
            }
            set
            {
                _driver.NumCellGapSF = value;
            }
        }

        public uint SmoothingOption
        {
            get
            {
                return _driver.SmoothingOption;
            }
            set
            {
                _driver.SmoothingOption = value;
            }
        }

        public double SpanningAngleSF
        {
            get
            {
                return _driver.SpanningAngleSF;
            }
            set
            {
                _driver.SpanningAngleSF = value;
            }
        }

        public double Relevance
        {
            get
            {
                return _driver.Relevance;
            }
            set
            {
                _driver.Relevance = value;
            }
        }

        /// <summary>
        /// A plain bool pass-through, and the only flag in this class that is not a numeric code.
        /// </summary>
        public bool UseFixedSFForSheets
        {
            get
            {
                return _driver.UseFixedSFForSheets;
            }
            set
            {
                _driver.UseFixedSFForSheets = value;
            }
        }
    }
}
