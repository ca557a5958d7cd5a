using System;
using System.Collections.Generic;

namespace Ixnevia.Extensions
{
    /// <summary>
    /// The host app's extension data service; the host implements it and hands it in.
    /// </summary>
    public interface IExtensionDataService
    {
        event EventHandler<ExtensionDataEvent> ExtensionEvent;

        IEnumerable<IExtensionData> GetAllExtensions();
    }
}
