using System;

namespace IxneVia.BL.Interfaces.Services
{
    /// <summary>
    /// The host app's updates service; the host implements it and hands it in.
    /// </summary>
    public interface IUpdatesServiceManager
    {
        /// <summary>
        /// Raised with the username whenever the user's info is updated.
        /// </summary>
        event Action<string> UserInfoUpdated;
    }
}
