namespace Ixnevia.Extensions
{
    /// <summary>
    /// An add-on as the host app's extension data service describes it.
    /// </summary>
    public interface IExtensionData
    {
        ExtensionType Type { get; }

        bool IsInstalled { get; }

        bool IsUnpacked { get; }

        bool DisableAddToUninstaller { get; }

        bool HasLauncherIcon { get; }

        bool IsEnabled { get; }

        /// <summary>
        /// The add-on's manifest file; its parent folder is what the uninstaller records.
        /// </summary>
        string PathOnDisk { get; }
    }
}
