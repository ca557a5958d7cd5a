/*
 * Event data naming an add-on and whether it was added or deleted.
 */
using System;

namespace Ixnevia.Extensions
{
    public class ExtensionDataEvent : EventArgs
    {
        public ExtensionDataEventType Type { get; set; }

        public IExtensionData ExtensionData { get; set; }
    }
}
