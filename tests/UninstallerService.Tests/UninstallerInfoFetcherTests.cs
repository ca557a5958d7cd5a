/*
 * Each test points XDG_DATA_HOME at a new random temp folder, where info.ini is expected under
 * Ixnevia/Uninstall. It wires FakeHost with one or more services, then polls through AssertStored
 * because the fetcher stores the snapshots in the background. Dispose removes the folder
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ixnevia.Extensions;
using Ixnevia.Subscriptions.Model;
using Xunit;

namespace UninstallerService.Tests
{
    /// <summary>
    /// Wires fake host services as the host app does, then reads info.ini back through a fresh
    /// UninstallInfo.SafeGet(), as the uninstaller does. Each test gets its own data folder; the
    /// tests of one class never run in parallel.
    /// </summary>
    public class UninstallerInfoFetcherTests : IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UninstallerInfoFetcherTests()
        {
            // xUnit creates one instance per test, so each test gets its own folder. The variable
            // is process-wide, which is why these tests must not run in parallel.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            // The check is needed because a test may end before anything was written.
            if (Directory.Exists(_dataHome))
            {
                Directory.Delete(_dataHome, true);
            }
        }

        /// <summary>
        /// Waits for the background wiring to store the expected list, then asserts it.
        /// </summary>
        private static void AssertStored(IEnumerable<string> expected, Func<UninstallInfo, List<string>> list)
        {
            UninstallInfo info = null;
            // The SpinUntil result is ignored on purpose: after a timeout, the assert below
            // reports the last list read, or fails on null.
            SpinWait.SpinUntil(() => (info = UninstallInfo.SafeGet()) != null && list(info).SequenceEqual(expected), TimeSpan.FromSeconds(10));
            Assert.Equal(expected, info == null ? null : list(info));
        }

        [Fact]
        public void ActiveSubscriptionsFollowSnapshotThenEvents()
        {
            var host = new FakeHost
            {
                ActiveSubscriptions = new[] { "a", "b", "c" }.Select(id => new Subscription { ExtensionId = id, State = Subscription.eState.SUBSCRIBED }).ToList()
            };
            new UninstallerInfoFetcher(new RequiredServices { SubscriptionManager = host });
            AssertStored(new[] { "a", "b", "c" }, info => info.ExtensionsWithActiveSubscriptions);

            // Trace: "d" is appended, "b" is subscribed again without being duplicated, then "b"
            // is removed, leaving a, c, d.
            host.RaiseSubscriptionChanged("d", Subscription.eState.SUBSCRIBED);
            host.RaiseSubscriptionChanged("b", Subscription.eState.SUBSCRIBED);
            host.RaiseSubscriptionChanged("b", Subscription.eState.UNSUBSCRIBED);

            AssertStored(new[] { "a", "c", "d" }, info => info.ExtensionsWithActiveSubscriptions);
        }

        [Fact]
        public void UserInfoUpdatedStoresLastKnownUsername()
        {
            var host = new FakeHost();
            new UninstallerInfoFetcher(new RequiredServices { UpdatesServiceManager = host });

            // No polling is needed: Raise waits for the handler and runs it on this thread, so the
            // username should be stored on return.
            host.RaiseUserInfoUpdated("alice");

            Assert.Equal("alice", UninstallInfo.SafeGet().LastKnownUsername);
        }

        [Fact]
        public void InstalledPackagesFollowSnapshotThenEventDeduplicated()
        {
            var host = new FakeHost { Packages = { "a", "b", "c" } };
            new UninstallerInfoFetcher(new RequiredServices { PackageManager = host });
            AssertStored(new[] { "a", "b", "c" }, info => info.InstalledPackages);

            // Duplicates are dropped keeping first occurrences in order: c, a, c gives c, a.
            host.RaiseInstalledPackagesSet("c", "a", "c");

            AssertStored(new[] { "c", "a" }, info => info.InstalledPackages);
        }

        [Fact]
        public void InstalledExtensionFoldersKeepQualifyingOnesAndFollowEvents()
        {
            var host = new FakeHost
            {
                Extensions =
                {
                    new FakeExtension { PathOnDisk = "/addons/ext/manifest.json" },
                    new FakeExtension { PathOnDisk = "/addons/app/manifest.json", Type = ExtensionType.Application },
                    new FakeExtension { PathOnDisk = "/addons/theme/manifest.json", Type = ExtensionType.Theme },
                    new FakeExtension { PathOnDisk = "/addons/missing/manifest.json", IsInstalled = false },
                    new FakeExtension { PathOnDisk = "/addons/unpacked/manifest.json", IsUnpacked = true },
                    new FakeExtension { PathOnDisk = "/addons/optout/manifest.json", DisableAddToUninstaller = true },
                    new FakeExtension { PathOnDisk = "/addons/noicon/manifest.json", HasLauncherIcon = false },
                    new FakeExtension { PathOnDisk = "/addons/disabled/manifest.json", IsEnabled = false },
                    new FakeExtension { PathOnDisk = "manifest.json" },
                }
            };
            new UninstallerInfoFetcher(new RequiredServices { ExtensionDataManager = host });
            // Only two of the nine qualify. The theme is left out by its type, each other one
            // fails one flag, and a bare "manifest.json" has no parent folder. The stored values
            // are parent folders, not manifest paths.
            AssertStored(new[] { "/addons/ext", "/addons/app" }, info => info.InstalledExtensionsManifestPaths);

            host.RaiseExtensionEvent(ExtensionDataEventType.AddOrUpdate, new FakeExtension { PathOnDisk = "/addons/new/manifest.json" });
            // This deletes /addons/ext; the new folder is expected to come after /addons/app.
            host.RaiseExtensionEvent(ExtensionDataEventType.DeleteIfExist, host.Extensions[0]);

            AssertStored(new[] { "/addons/app", "/addons/new" }, info => info.InstalledExtensionsManifestPaths);
        }

        [Fact]
        public void NullServicesDoNotStopTheOthersFromBeingWired()
        {
            var host = new FakeHost { Packages = { "a" }, Extensions = { new FakeExtension { PathOnDisk = "/addons/ext/manifest.json" } } };
            // The other services stay null, and the two given ones must still be wired.
            new UninstallerInfoFetcher(new RequiredServices { PackageManager = host, ExtensionDataManager = host });

            AssertStored(new[] { "a" }, info => info.InstalledPackages);
            AssertStored(new[] { "/addons/ext" }, info => info.InstalledExtensionsManifestPaths);
        }

        [Fact]
        public void UnloadableInfoIniGivesNullAndHandlersDoNothing()
        {
            // A directory in place of info.ini makes it unloadable, so SafeGet returns null.
            Directory.CreateDirectory(Path.Combine(_dataHome, "Ixnevia", "Uninstall", "info.ini"));
            Assert.Null(UninstallInfo.SafeGet());

            var host = new FakeHost();
            new UninstallerInfoFetcher(new RequiredServices { SubscriptionManager = host, UpdatesServiceManager = host, PackageManager = host, ExtensionDataManager = host });

            // The test passes only if no handler throws while info.ini cannot be loaded.
            host.RaiseSubscriptionChanged("ext", Subscription.eState.SUBSCRIBED);
            host.RaiseUserInfoUpdated("alice");
            host.RaiseInstalledPackagesSet("a");
            host.RaiseExtensionEvent(ExtensionDataEventType.AddOrUpdate, new FakeExtension { PathOnDisk = "/addons/ext/manifest.json" });
        }

        [Fact]
        public void AssemblyVersionIsVersionNumbers()
        {
            var assembly = typeof(UninstallInfo).Assembly;
            // The type is looked up by name and its static Version field is compared with the
            // assembly's version.
            var versionNumber = assembly.GetType("Ixnevia.Client.VersionNumber");

            Assert.Equal(versionNumber.GetField("Version").GetValue(null), assembly.GetName().Version);
        }
    }
}
