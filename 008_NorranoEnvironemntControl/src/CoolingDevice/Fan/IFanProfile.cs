using System;
using System.Linq;
using System.Xml.Serialization;
using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    /// <summary>
    /// Fan configuration profile interface.
    /// </summary>
    public interface IFanProfile
    {
        /// <summary>
        /// Determines whether [is profile exist].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is profile exist]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsProfileExist();
        /// <summary>
        /// Determines whether the specified fan control index is profile exist.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <returns>
        ///   <c>true</c> if the specified fan control index is profile exist; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsProfileExist(Int32 fanControlIndex);
        /// <summary>
        /// Determines whether [is fan config change4 profile] [the specified fan control index].
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="currentFanConfig">The current fan config.</param>
        /// <returns>
        ///   <c>true</c> if [is fan config change4 profile] [the specified fan control index]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsFanConfigChange4Profile(Int32 fanControlIndex, ref SmartFanConfig currentFanConfig);
        /// <summary>
        /// Creates the new profiles.
        /// </summary>
        void CreateNewProfiles();
        /// <summary>
        /// Creates the new profile.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        void CreateNewProfile(Int32 fanControlIndex);
        /// <summary>
        /// Gets the profile last write time.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        void GetProfileLastWriteTime(Int32 fanControlIndex, out DateTime lastWriteTime);
        /// <summary>
        /// Reads the fan config from profile.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="pFanConfig">The p fan config.</param>
        void ReadFanConfigFromProfile(Int32 fanControlIndex, ref SmartFanConfig pFanConfig);
        /// <summary>
        /// Writes the fan config in profile.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="pFanConfig">The p fan config.</param>
        void WriteFanConfigInProfile(Int32 fanControlIndex, ref SmartFanConfig pFanConfig);
    }
}
