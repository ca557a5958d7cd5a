/*
 * Serves its public lists unchanged through the getters, so a test fills a snapshot before
 * constructing the fetcher. Each Raise method spins until its event has a subscriber, then invokes
 * it directly on the caller's thread. This lets a test raise an event right after constructing the
 * fetcher without racing the background wiring, and it means the handler's work is done when Raise
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Ixnevia.Extensions;
using Ixnevia.Subscriptions;
using Ixnevia.Subscriptions.Model;
using IxneVia.BL.Interfaces.Services;
using IxneVia.BL.Interfaces.Settings;
using Xunit;

namespace UninstallerService.Tests
{
    /// <summary>
    /// The host app's services in memory. Each Raise method waits until the fetcher's background
    /// wiring has attached its handler.
    /// </summary>
    public class FakeHost : ISubscriptionManager, IUpdatesServiceManager, IPackageManager, IExtensionDataService,
        IExtensionSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// These are public fields, so a test may replace a list or fill it through a collection
        /// initializer.
        /// </summary>
        public List<Subscription> ActiveSubscriptions = new List<Subscription>();
        public List<string> Packages = new List<string>();
        public List<IExtensionData> Extensions = new List<IExtensionData>();

        public event Action<Subscription> SubscriptionChanged;
        public event Action<string> UserInfoUpdated;
        public event Action<List<string>> InstalledPackagesSet;
        public event EventHandler<ExtensionDataEvent> ExtensionEvent;
        /// <summary>
        /// The accessors drop every handler, so PropertyChanged never fires.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        public IEnumerable<Subscription> GetActiveSubscriptions() => ActiveSubscriptions;

        public List<string> GetInstalledPackagesByOrder() => Packages;

        public IEnumerable<IExtensionData> GetAllExtensions() => Extensions;

        public void RaiseSubscriptionChanged(string extensionId, Subscription.eState state)
        {
            WaitUntilAttached(() => SubscriptionChanged != null);
            // The event is called without a null check because the wait above proved a handler
            // exists; a timeout fails the assert first.
            SubscriptionChanged(new Subscription { ExtensionId = extensionId, State = state });
        }

        public void RaiseUserInfoUpdated(string username)
        {
            WaitUntilAttached(() => UserInfoUpdated != null);
            UserInfoUpdated(username);
        }

        public void RaiseInstalledPackagesSet(params string[] packages)
        {
            WaitUntilAttached(() => InstalledPackagesSet != null);
            // A fresh list built from the arguments, so handlers never share Packages.
            InstalledPackagesSet(new List<string>(packages));
        }

        public void RaiseExtensionEvent(ExtensionDataEventType type, IExtensionData extension)
        {
            WaitUntilAttached(() => ExtensionEvent != null);
            ExtensionEvent(this, new ExtensionDataEvent { Type = type, ExtensionData = extension });
        }

        private static void WaitUntilAttached(Func<bool> attached)
        {
            // SpinUntil returns false after ten seconds without a handler, and the assert turns
            // that into a test failure with a message.
            Assert.True(SpinWait.SpinUntil(attached, TimeSpan.FromSeconds(10)), "the handler was never attached");
        }
    }

    /// <summary>
    /// An add-on that qualifies for the uninstaller unless a test sets otherwise.
    /// </summary>
    public class FakeExtension : IExtensionData
    {
        /// <summary>
        /// The defaults make an extension qualify; PathOnDisk stays null unless a test sets it.
        /// </summary>
        public ExtensionType Type { get; set; } = ExtensionType.Extension;
        public bool IsInstalled { get; set; } = true;
        public bool IsUnpacked { get; set; }
        public bool DisableAddToUninstaller { get; set; }
        public bool HasLauncherIcon { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public string PathOnDisk { get; set; }
    }
}
