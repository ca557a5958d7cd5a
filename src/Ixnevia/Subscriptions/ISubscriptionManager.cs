using System;
using System.Collections.Generic;
using Ixnevia.Subscriptions.Model;

namespace Ixnevia.Subscriptions
{
    /// <summary>
    /// The host app's subscription service; the host implements it and hands it in.
    /// </summary>
    public interface ISubscriptionManager
    {
        event Action<Subscription> SubscriptionChanged;

        IEnumerable<Subscription> GetActiveSubscriptions();
    }
}
