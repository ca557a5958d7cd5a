/*
 * The add-on kinds; the tests expect themes to be left out.
 */
namespace Ixnevia.Extensions
{
    public enum ExtensionType
    {
        Extension,
        Application,
        Theme
    }
}
