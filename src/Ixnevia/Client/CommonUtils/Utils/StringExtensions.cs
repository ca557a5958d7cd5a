using System.IO;

namespace IxneVia.Client.CommonUtils.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// The parent folder of a path, or null where there is none or the path is null, empty or
        /// holds characters that no path may hold.
        /// </summary>
        public static string GetParentOrNull(this string path)
        {
            var parent = path == null || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ? null : Path.GetDirectoryName(path);
            return string.IsNullOrEmpty(parent) ? null : parent;
        }
    }
}
