/*
 * The kinds of change an extension event can report.
 */
namespace Ixnevia.Extensions
{
    public enum ExtensionDataEventType
    {
        AddOrUpdate,
        DeleteIfExist
    }
}
