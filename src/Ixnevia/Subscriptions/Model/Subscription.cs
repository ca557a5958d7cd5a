namespace Ixnevia.Subscriptions.Model
{
    /// <summary>
    /// An extension's subscription; any state other than SUBSCRIBED means no active plan.
    /// </summary>
    public class Subscription
    {
        public enum eState
        {
            UNSUBSCRIBED,
            SUBSCRIBED
        }

        public string ExtensionId { get; set; }

        public eState State { get; set; }
    }
}
