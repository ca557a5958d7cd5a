/*
 * Bundles the five service interfaces that UninstallerInfoFetcher hooks into. Any field may be
 * left null, because the fetcher logs a missing service and skips it.
 */
using IxneVia.BL.Interfaces.Services;
using Ixnevia.Subscriptions;
using IxneVia.BL.Interfaces.Settings;
using Ixnevia.Extensions;

namespace UninstallerService
{
    public struct RequiredServices
    {
        public ISubscriptionManager SubscriptionManager;
        public IUpdatesServiceManager UpdatesServiceManager;
        public IPackageManager PackageManager;
        public IExtensionSettings ExtensionSettings;
        public IExtensionDataService ExtensionDataManager;
    }
}
