using System;

namespace Installer.Interfaces
{
    /// <summary>
    /// Specifies an url that contains version-data. 
    /// </summary>
    public interface IVersionedDataUrl
    {
        /// <summary>
        /// Returns version. (E.g. for Aurora data - 1.4.6.)
        /// </summary>
        System.Version GetVersion();

        /// <summary>
        /// Returns url for data.
        /// </summary>
        /// <param name="isFast">
        /// True - returns fast url.
        /// False - returns slished url.
        /// </param>
        string GetDataUrl(bool isFast);

        /// <summary>
        /// Returns whether properties are valid or not. 
        /// If returns false - InstallController starts updating of the installer otherwise it performs data update standartly. 
        /// </summary>
        bool IsValid();
    }
}
