/*
 * Holds three live lists (subscriptions, package ids and add-ons) and serves them through every
 * host service interface, so one object can be handed in as each required service. Getters return
 * the lists themselves, not copies. Each changing method updates its list first and only then
 * raises the matching event, so a handler that reads back through a getter already sees the new
 * state. Addon is a record with fixed flags, so two Addons with the same path and type are equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Ixnevia.Extensions;
using Ixnevia.Subscriptions;
using Ixnevia.Subscriptions.Model;
using IxneVia.BL.Interfaces.Services;
using IxneVia.BL.Interfaces.Settings;

namespace UninstallerServiceExample
{
    /// <summary>
    /// The host app's services, in memory: a few subscriptions, packages and add-ons, with plain
    /// methods that change them and raise the matching events.
    /// </summary>
    class InMemoryHost : ISubscriptionManager, IUpdatesServiceManager, IPackageManager, IExtensionDataService,
        IExtensionSettings, INotifyPropertyChanged
    {
        public readonly List<Subscription> Subscriptions;
        /// <summary>
        /// Package ids in install order; GetInstalledPackagesByOrder and InstalledPackagesSet both
        /// hand out this very list.
        /// </summary>
        public readonly List<string> Packages = new List<string> { "core", "maps", "voice" };
        public readonly List<IExtensionData> Extensions;

        public InMemoryHost(string addonsFolder)
        {
            // All three start as SUBSCRIBED, so GetActiveSubscriptions first yields translator,
            // weather and chess.
            Subscriptions = new[] { "translator", "weather", "chess" }
                .Select(id => new Subscription { ExtensionId = id, State = Subscription.eState.SUBSCRIBED }).ToList();
            // Only the path strings are stored, so the folder need not exist. The theme entry is
            // one of the three add-ons handed out.
            Extensions = new List<IExtensionData>
            {
                new Addon(Path.Combine(addonsFolder, "translator", "manifest.json"), ExtensionType.Extension),
                new Addon(Path.Combine(addonsFolder, "chess", "manifest.json"), ExtensionType.Application),
                new Addon(Path.Combine(addonsFolder, "dark-theme", "manifest.json"), ExtensionType.Theme),
            };
        }

        public event Action<Subscription> SubscriptionChanged;
        public event Action<string> UserInfoUpdated;
        public event Action<List<string>> InstalledPackagesSet;
        public event EventHandler<ExtensionDataEvent> ExtensionEvent;
        /// <summary>
        /// The accessors drop every handler, so PropertyChanged never fires.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        /// <summary>
        /// This is a deferred query over the live list, so a state change made before enumeration
        /// is still reflected.
        /// </summary>
        public IEnumerable<Subscription> GetActiveSubscriptions() =>
            Subscriptions.Where(sub => sub.State == Subscription.eState.SUBSCRIBED);

        public List<string> GetInstalledPackagesByOrder() => Packages;

        public IEnumerable<IExtensionData> GetAllExtensions() => Extensions;

        public void EndSubscription(string extensionId)
        {
            // First throws InvalidOperationException for an unknown id. The state is changed on
            // the listed object itself, so the list is already updated when handlers run.
            var subscription = Subscriptions.First(sub => sub.ExtensionId == extensionId);
            subscription.State = Subscription.eState.UNSUBSCRIBED;
            SubscriptionChanged?.Invoke(subscription);
        }

        public void UpdateUserInfo(string username) => UserInfoUpdated?.Invoke(username);

        public void SetInstalledPackages(params string[] packages)
        {
            // Duplicates are kept as passed: ("core", "maps", "core") leaves three entries, and
            // the same list object is raised.
            Packages.Clear();
            Packages.AddRange(packages);
            InstalledPackagesSet?.Invoke(Packages);
        }

        public void AddExtension(IExtensionData extension)
        {
            Extensions.Add(extension);
            ExtensionEvent?.Invoke(this, new ExtensionDataEvent { Type = ExtensionDataEventType.AddOrUpdate, ExtensionData = extension });
        }

        public void DeleteExtension(IExtensionData extension)
        {
            // Remove uses record equality, so an Addon built anew with the same path and type
            // would match too.
            Extensions.Remove(extension);
            ExtensionEvent?.Invoke(this, new ExtensionDataEvent { Type = ExtensionDataEventType.DeleteIfExist, ExtensionData = extension });
        }
    }

    /// <summary>
    /// An installed, packed, enabled add-on with a launcher icon.
    /// </summary>
    record Addon(string PathOnDisk, ExtensionType Type) : IExtensionData
    {
        /// <summary>
        /// These flags are fixed, so every Addon is installed, packed, enabled, opted in and has an
        /// icon.
        /// </summary>
        public bool IsInstalled => true;
        public bool IsUnpacked => false;
        public bool DisableAddToUninstaller => false;
        public bool HasLauncherIcon => true;
        public bool IsEnabled => true;
    }
}
