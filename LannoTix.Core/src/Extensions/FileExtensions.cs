/*
 * Returns the lowercased text after the last dot, or empty for blank names or names without a dot;
 * "a.tar.GZ" gives "gz".
 */
using System.Linq;

namespace LannoTix.Core.Extensions
{
    public class FileExtensions
    {
        public static string GetFileExtension(string name)
        {
            if(string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }

            if(name.Contains("."))
            {
                return name.Split('.').Last().ToLower();
            }

            return string.Empty;
        }
    }
}
