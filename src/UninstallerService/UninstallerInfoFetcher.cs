/*
 * Keeps UninstallInfo in step with the running services. It loads the stored info once, and for
 * each supplied service it hooks a change event and, where the service allows, stores a current
 * snapshot. The constructor starts InitializeServices without waiting for it. That method runs
 * each service's setup on the thread pool, one after another, and gives each its own try/catch so
 * that one failure does not stop the rest. If UninstallInfo could not be loaded, _info is null and
 * every handler does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixnevia.Subscriptions;
using Ixnevia.Subscriptions.Model;
using IxneVia.BL.Interfaces.Services;
using IxneVia.Client.CommonUtils.Logging;
using IxneVia.BL.Interfaces.Settings;
using System.ComponentModel;
using Ixnevia.Extensions;
using IxneVia.Client.CommonUtils.Utils;

namespace UninstallerService
{
    public class UninstallerInfoFetcher
    {
        private RequiredServices _services;
        private readonly UninstallInfo _info;

        static readonly ILogger _logger = LogHelper.GetLogger(false);

        public UninstallerInfoFetcher(RequiredServices requiredServices)
        {
            _services = requiredServices;
            _info = UninstallInfo.SafeGet();
            InitializeServices();
        }

        /// <summary>
        /// Because this is async void, the constructor returns before setup completes, and callers
        /// cannot await it. The setups run in a fixed order: subscriptions, updates, packages,
        /// extension settings, then extension data.
        /// </summary>
        private async void InitializeServices()
        {
            try
            {
                await Task.Run(() => InitializeSubscriptionService(_services.SubscriptionManager));
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to initialize subscription service", ex);
            }
            try
            {
                await Task.Run(() => InitializeUpdatesService(_services.UpdatesServiceManager));
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to initialize updates service", ex);
            }
            try
            {
                await Task.Run(() => InitializePackageService(_services.PackageManager));
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to initialize package service", ex);
            }
            try
            {
                await Task.Run(() => InitializeExtensionSettingsService(_services.ExtensionSettings));
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to initialize extension settings service", ex);
            }
            try
            {
                await Task.Run(() => InitializeExtensionDataService(_services.ExtensionDataManager));
            }
            catch(Exception ex)
            {
                _logger.LogErrorEx("Failed to initialize extension data manager service", ex);
            }
        }

        private void InitializeSubscriptionService(ISubscriptionManager subscriptionManager)
        {
            if (subscriptionManager == null)
            {
                _logger.LogError("Subscription service is null!");
                return;
            }

            // The handler is attached before the snapshot is read, so changes that arrive
            // meanwhile are recorded. The snapshot then replaces the whole list.
            subscriptionManager.SubscriptionChanged += (Subscription sub) =>
            {
                // Any state other than SUBSCRIBED removes the extension id.
                if(sub.State == Subscription.eState.SUBSCRIBED)
                {
                    _info?.AddExtensionWithActiveSubscription(sub.ExtensionId);
                }
                else
                {
                    _info?.RemoveExtensionWithActiveSubscriptions(sub.ExtensionId);
                }
            };

            var activeSubscriptions = subscriptionManager.GetActiveSubscriptions();
            // A null result clears the stored list, because SetExtensionsWithActiveSubscriptions
            // treats null as empty.
            _info?.SetExtensionsWithActiveSubscriptions(activeSubscriptions?.Select(sub => sub.ExtensionId));
        }

        private void InitializeUpdatesService(IUpdatesServiceManager updatesServiceManager)
        {
            if(updatesServiceManager == null)
            {
                _logger.LogError("Updates service is null!");
                return;
            }

            // Only this event updates the username. No initial value is fetched, so the stored
            // name stays as it was last saved until the event fires.
            updatesServiceManager.UserInfoUpdated += (string username) =>
            {
                if (_info != null)
                {
                    _info.LastKnownUsername = username;
                }
            };
        }

        private void InitializePackageService(IPackageManager packageManager)
        {
            if(packageManager == null)
            {
                _logger.LogError("Package service is null!");
                return;
            }

            packageManager.InstalledPackagesSet += (List<string> packages) =>
            {
                // Lists from the event are deduplicated here, while the initial
                // GetInstalledPackagesByOrder result below is stored as given.
                _info?.SetInstalledPackages(packages.Distinct().ToList());
            };
            _info?.SetInstalledPackages(packageManager.GetInstalledPackagesByOrder());
        }

        private void InitializeExtensionSettingsService(IExtensionSettings extensionSettings)
        {
            if(extensionSettings == null)
            {
                _logger.LogError("Extension settings service is null!");
                return;
            }

            ((INotifyPropertyChanged)extensionSettings).PropertyChanged += (object s, PropertyChangedEventArgs args) =>
            {
            };
        }

        private void InitializeExtensionDataService(IExtensionDataService extensionDataManager)
        {
            if(extensionDataManager == null)
            {
                _logger.LogError("Extension data manager service is null!");
                return;
            }

            // The stored folder is the parent of PathOnDisk. A DeleteIfExist event removes the
            // folder whatever the filter says, and an AddOrUpdate event that fails the filter
            // changes nothing. An extension that stops qualifying therefore stays listed until it
            // is deleted.
            extensionDataManager.ExtensionEvent += (object s, ExtensionDataEvent e) =>
            {
                if(e.Type == ExtensionDataEventType.AddOrUpdate && ShouldAddToInstalledExtensions(e.ExtensionData))
                {
                    _info?.AddInstalledExtensionManifestPath(e.ExtensionData.PathOnDisk.GetParentOrNull());
                }
                else if(e.Type == ExtensionDataEventType.DeleteIfExist)
                {
                    _info?.RemoveInstalledExtensionManifestPath(e.ExtensionData.PathOnDisk.GetParentOrNull());
                }
            };
            // The snapshot adds an IsEnabled check and drops null or empty parent paths, which the
            // event handler does not do.
            _info?.SetInstalledExtensionsManifestPaths(extensionDataManager.GetAllExtensions()?.Where(ext => ShouldAddToInstalledExtensions(ext) && ext.IsEnabled).Select(ext => ext.PathOnDisk.GetParentOrNull()).Where(path => !string.IsNullOrEmpty(path)));
        }

        /// <summary>
        /// Only installed Extension or Application types that are not unpacked, not opted out and
        /// have a launcher icon qualify. For example, an installed Application with IsUnpacked set
        /// to true is excluded.
        /// </summary>
        private bool ShouldAddToInstalledExtensions(IExtensionData extData)
        {
            return (extData.Type == ExtensionType.Extension || extData.Type == ExtensionType.Application) &&
                        extData.IsInstalled && !extData.IsUnpacked && !extData.DisableAddToUninstaller && extData.HasLauncherIcon;
        }
    }
}
