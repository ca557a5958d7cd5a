namespace IxneVia.BL.Interfaces.Settings
{
    /// <summary>
    /// The host app's extension settings; the host implements it, with INotifyPropertyChanged,
    /// and hands it in.
    /// </summary>
    public interface IExtensionSettings
    {
    }
}
