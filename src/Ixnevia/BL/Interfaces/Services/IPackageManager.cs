using System;
using System.Collections.Generic;

namespace IxneVia.BL.Interfaces.Services
{
    /// <summary>
    /// The host app's package service; the host implements it and hands it in.
    /// </summary>
    public interface IPackageManager
    {
        /// <summary>
        /// Raised with the whole list of installed package ids whenever it is set.
        /// </summary>
        event Action<List<string>> InstalledPackagesSet;

        List<string> GetInstalledPackagesByOrder();
    }
}
