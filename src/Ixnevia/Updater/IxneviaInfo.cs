using System;
using System.IO;
using Ixnevia.Client;

namespace IxneviaUpdater
{
    public static class IxneviaInfo
    {
        /// <summary>
        /// The product's folder under the user's local application data, read on each access. The
        /// local application data folder is created when missing, since otherwise an empty path
        /// comes back and files would land in the working folder.
        /// </summary>
        public static string IxneviaLocalApplicationData =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), VersionNumber.PRODUCT_NAME);
    }
}
