using System;
using System.IO;
using System.Threading;
using Ixnevia.Extensions;
using IxneviaUpdater;
using UninstallerService;

namespace UninstallerServiceExample
{
    /// <summary>
    /// Does the host app's part: hands its services to the library, changes a few things and
    /// prints the info.ini that follows them.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var infoIni = Path.Combine(IxneviaInfo.IxneviaLocalApplicationData, "Uninstall", "info.ini");
            // Start from no file, so that what is printed comes from this run alone.
            if (File.Exists(infoIni))
            {
                File.Delete(infoIni);
            }

            var addonsFolder = Path.Combine(Path.GetTempPath(), "IxneviaAddons");
            var host = new InMemoryHost(addonsFolder);
            new UninstallerInfoFetcher(new RequiredServices
            {
                SubscriptionManager = host,
                UpdatesServiceManager = host,
                PackageManager = host,
                ExtensionSettings = host,
                ExtensionDataManager = host
            });

            // The wiring runs in the background and writes the extension folders last: wait until
            // both qualifying add-ons (the theme is left out) are on disk.
            SpinWait.SpinUntil(() => UninstallInfo.SafeGet()?.InstalledExtensionsManifestPaths.Count == 2, TimeSpan.FromSeconds(10));

            host.EndSubscription("translator");
            host.UpdateUserInfo("alice");
            host.SetInstalledPackages("core", "maps", "core");
            host.AddExtension(new Addon(Path.Combine(addonsFolder, "notes", "manifest.json"), ExtensionType.Extension));
            host.DeleteExtension(host.Extensions[0]);

            Console.WriteLine(infoIni);
            Console.WriteLine(File.ReadAllText(infoIni));
        }
    }
}
