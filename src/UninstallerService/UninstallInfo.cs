/*
 * Keeps a record that an uninstaller can use in an info.ini file in an "Uninstall" folder under
 * the local application data folder. The record holds the last known username, the extension ids
 * with active subscriptions, the installed package ids and the installed extension manifest
 * folders. The private constructor loads everything, and SafeGet wraps construction so that a
 * failure is logged and returns null. Each list is stored in its own section under the keys "1",
 * "2", and so on. Every mutator changes the in-memory list and then rewrites that whole section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxneVia.Client.CommonUtils;
using IxneVia.Client.CommonUtils.Logging;
using IxneviaUpdater;

namespace UninstallerService
{
    public class UninstallInfo
    {
        private static ILogger _logger = LogHelper.GetLogger(false);

        /// <summary>
        /// The path is recomputed on each access, and reading it creates the folder if it is
        /// missing.
        /// </summary>
        private static string UninstallInfoFile => Path.Combine(IxneviaUninstallFolder, "info.ini");

        /// <summary>
        /// The getter has a side effect: it creates the directory so that the folder exists before
        /// the INI file inside it is opened.
        /// </summary>
        private static string IxneviaUninstallFolder
        {
            get
            {
                var ixneviaUninstallFolder = Path.Combine(IxneviaInfo.IxneviaLocalApplicationData, "Uninstall");
                if (!Directory.Exists(ixneviaUninstallFolder))
                {
                    Directory.CreateDirectory(ixneviaUninstallFolder);
                }
                return ixneviaUninstallFolder;
            }
        }

        public List<string> ExtensionsWithActiveSubscriptions { get; } = new List<string>();

        public List<string> InstalledPackages { get; } = new List<string>();

        public List<string> InstalledExtensionsManifestPaths { get; } = new List<string>();

        private const string kLastKnownUsername = "LastKnownUsername";
        private string _lastKnownUsername;
        public string LastKnownUsername
        {
            get
            {
                return _lastKnownUsername;
            }
            // The setter writes through to the file at once, and only code in this assembly can
            // call it.
            internal set
            {
                _lastKnownUsername = value;
                _infoIniFile.IniWriteValue(Section.General.ToString(), kLastKnownUsername, _lastKnownUsername);
            }
        }

        private IniFile _infoIniFile;
        /// <summary>
        /// The order matters here. _infoIniFile must exist before any read, and each Init method
        /// appends to a list that starts empty. Any exception propagates to SafeGet.
        /// </summary>
        private UninstallInfo()
        {
            var uninstallInfoFile = UninstallInfoFile;
            _logger.LogVerbose("Loading uninstall info from file: {0}", uninstallInfoFile);
            _infoIniFile = new IniFile(uninstallInfoFile);
            _lastKnownUsername = _infoIniFile.IniReadValue(Section.General.ToString(), kLastKnownUsername, true);
            InitActiveSubscriptions();
            InitInstalledPackages();
            InitInstalledExtensionsManifestPaths();
        }

        internal void AddExtensionWithActiveSubscription(string extensionId)
        {
            // A repeated report, such as a renewal, is ignored so a single remove ends it.
            if (ExtensionsWithActiveSubscriptions.Contains(extensionId))
            {
                return;
            }
            ExtensionsWithActiveSubscriptions?.Add(extensionId);
            SaveExtensionsWithActiveSubscriptions();
        }

        internal void RemoveExtensionWithActiveSubscriptions(string extensionId)
        {
            ExtensionsWithActiveSubscriptions?.Remove(extensionId);
            SaveExtensionsWithActiveSubscriptions();
        }

        /// <summary>
        /// Replaces the whole list with a full snapshot, and a null input empties it. Duplicates in
        /// the input are kept, unlike in AddExtensionWithActiveSubscription.
        /// </summary>
        internal void SetExtensionsWithActiveSubscriptions(IEnumerable<string> extensionIds)
        {
            ExtensionsWithActiveSubscriptions?.Clear();
            ExtensionsWithActiveSubscriptions?.AddRange(extensionIds ?? new List<string>());
            SaveExtensionsWithActiveSubscriptions();
        }

        private void DeleteSectionFromFile(Section section)
        {
            // Passes a null key and value for the section. The save methods rely on this to empty
            // the section before they rewrite it.
            _infoIniFile.IniWriteValue(section.ToString(), null, null);
        }

        /// <summary>
        /// Failures are logged and not thrown, so a calling event handler keeps running. In that
        /// case the in-memory list is updated even if the file is not.
        /// </summary>
        private void SaveExtensionsWithActiveSubscriptions()
        {
            try
            {
                // The section is cleared before every rewrite, so a shrinking list leaves no stale
                // higher-numbered keys.
                DeleteSectionFromFile(Section.Subscriptions);
                for (var i = 0; i < ExtensionsWithActiveSubscriptions.Count; i++)
                {
                    _infoIniFile.IniWriteValue(Section.Subscriptions.ToString(), (i + 1).ToString(), ExtensionsWithActiveSubscriptions[i]);
                }
            }
            catch (Exception ex)
            {
                _logger.LogErrorEx("Failed to save active subscriptions", ex);
            }
        }

        /// <summary>
        /// Reads keys 1, 2, 3 and so on until the first missing or empty value. For example, if
        /// keys 1, 2 and 4 are present, ids 1 and 2 load, key 3 comes back empty and ends the loop,
        /// and key 4 is never read. The save method writes contiguous keys.
        /// </summary>
        private void InitActiveSubscriptions()
        {
            int i = 1;
            string extensionId = null;
            do
            {
                extensionId = _infoIniFile.IniReadValue(Section.Subscriptions.ToString(), i.ToString(), true);
                if (!string.IsNullOrEmpty(extensionId))
                {
                    ExtensionsWithActiveSubscriptions?.Add(extensionId);
                }
                i++;
            }
            while (!string.IsNullOrEmpty(extensionId));
        }

        /// <summary>
        /// Clears and saves, then fills and saves again, so the section ends up holding the new
        /// list. A null argument makes AddRange throw after the section has already been emptied.
        /// </summary>
        internal void SetInstalledPackages(IEnumerable<string> installedPackages)
        {
            InstalledPackages.Clear();
            SaveInstalledPackages();
            InstalledPackages.AddRange(installedPackages);
            SaveInstalledPackages();
        }

        /// <summary>
        /// There is no duplicate check here. Adding the same id twice stores it twice, and one
        /// RemoveInstalledPackage call deletes only the first occurrence.
        /// </summary>
        internal void AddInstalledPackage(string packageId)
        {
            InstalledPackages.Add(packageId);
            SaveInstalledPackages();
        }

        internal void RemoveInstalledPackage(string packageId)
        {
            InstalledPackages.Remove(packageId);
            SaveInstalledPackages();
        }

        /// <summary>
        /// There is no try/catch here, unlike in the other save methods, so a file error reaches
        /// the caller.
        /// </summary>
        private void SaveInstalledPackages()
        {
            // The section is cleared before every rewrite, so a shrinking list leaves no stale
            // higher-numbered keys.
            DeleteSectionFromFile(Section.Packages);
            for (var i = 0; i < InstalledPackages.Count; i++)
            {
                _infoIniFile.IniWriteValue(Section.Packages.ToString(), (i + 1).ToString(), InstalledPackages[i]);
            }
        }

        private void InitInstalledPackages()
        {
            int i = 1;
            string packageId = null;
            do
            {
                packageId = _infoIniFile.IniReadValue(Section.Packages.ToString(), i.ToString(), true);
                if (!string.IsNullOrEmpty(packageId))
                {
                    InstalledPackages?.Add(packageId);
                }
                i++;
            }
            while (!string.IsNullOrEmpty(packageId));
        }

        /// <summary>
        /// Duplicates are detected by exact, case-sensitive string match. Paths that differ only in
        /// letter case are therefore stored separately.
        /// </summary>
        internal void AddInstalledExtensionManifestPath(string path)
        {
            if(InstalledExtensionsManifestPaths.Contains(path))
            {
                return;
            }
            InstalledExtensionsManifestPaths.Add(path);
            SaveInstalledExtensionsManifestPaths();
        }

        /// <summary>
        /// An unknown path is a no-op and skips the rewrite.
        /// </summary>
        internal void RemoveInstalledExtensionManifestPath(string path)
        {
            if(!InstalledExtensionsManifestPaths.Contains(path))
            {
                return;
            }
            InstalledExtensionsManifestPaths.Remove(path);
            SaveInstalledExtensionsManifestPaths();
        }

        /// <summary>
        /// This has the same clear-save-fill-save sequence as SetInstalledPackages, but a null
        /// argument gives an empty list.
        /// </summary>
        internal void SetInstalledExtensionsManifestPaths(IEnumerable<string> paths)
        {
            InstalledExtensionsManifestPaths.Clear();
            SaveInstalledExtensionsManifestPaths();
            InstalledExtensionsManifestPaths.AddRange(paths ?? new List<string>());
            SaveInstalledExtensionsManifestPaths();
        }
        
        private void SaveInstalledExtensionsManifestPaths()
        {
            try
            {
                DeleteSectionFromFile(Section.InstalledExtensionsPaths);
                for(var i = 0; i < InstalledExtensionsManifestPaths.Count; i++)
                {
                    _infoIniFile.IniWriteValue(Section.InstalledExtensionsPaths.ToString(), (i + 1).ToString(), InstalledExtensionsManifestPaths[i]);
                }
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to save installed extensions paths", ex);
            }
        }

        private void InitInstalledExtensionsManifestPaths()
        {
            int i = 1;
            string path = null;
            do
            {
                path = _infoIniFile.IniReadValue(Section.InstalledExtensionsPaths.ToString(), i.ToString(), true);
                if (!string.IsNullOrEmpty(path))
                {
                    InstalledExtensionsManifestPaths?.Add(path);
                }
                i++;
            }
            while (!string.IsNullOrEmpty(path));
        }

        /// <summary>
        /// Returns null when loading fails, for example if the folder cannot be created. Callers
        /// must check for null, as UninstallerInfoFetcher does with ?.
        /// </summary>
        public static UninstallInfo SafeGet()
        {
            try
            {
                return new UninstallInfo();
            }
            catch (Exception ex)
            {
                _logger.LogErrorEx("Failed initializing IxneviaInfo", ex);
            }

            return null;
        }

        /// <summary>
        /// The member names become INI section names through ToString. Renaming a member therefore
        /// points the code at a different section on disk.
        /// </summary>
        private enum Section
        {
            General,
            Subscriptions,
            Packages,
            InstalledExtensionsPaths,
            DownloadedExtensionsPaths
        }
    }
}
