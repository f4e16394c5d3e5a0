/*
 * Text helpers that map a file name to a FileType through the FileExtensionsHelper table, take up
 * to two initials from a name, and split a digit string into spaced groups.
 */
using System.Collections.Generic;
using System.IO;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The extension is lowercased, stripped of its dot and cut to eight characters before
        /// lookup, so "scan.JPEG" looks up "jpeg". A name with no extension, or with one missing
        /// from the table, gives Unknow.
        /// </summary>
        public static FileType GetFileType(this string fileName)
        {
            var extension = Path.GetExtension(fileName);

            if(string.IsNullOrEmpty(extension))
                return FileType.Unknow;

            extension = extension.ToLower();

            if (extension.StartsWith("."))
            {
                extension = extension.Substring(1, extension.Length - 1);
            }

            if (extension.Length > 8)
            {
                extension = extension.Substring(0, 8);
            }

            return FileExtensionsHelper.ToType.GetValueOrDefault(extension, FileType.Unknow);
        }

        /// <summary>
        /// Takes the uppercased first character of at most the first two space-separated words, so
        /// "jean paul marie" gives "JP". oldC starts as a space, so the first character counts as a
        /// word start.
        /// </summary>
        public static string ToInitials(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            string result = string.Empty;
            var oldC = ' ';
            var count = 0;
            foreach (var c in str)
            {
                if (c != ' ' && oldC == ' ')
                {
                    result += char.ToUpper(c);
                    count++;
                }

                if (count == 2)
                    break;
                
                oldC = c;
            }

            return result;
        }

        /// <summary>
        /// Drops every space and inserts one before the characters at positions 1, 3, 5, 7, 10 and
        /// 13 of the remaining text. For example, "123456789012345" becomes "1 23 45 67 890 123
        /// 45".
        /// </summary>
        public static string FormatNir(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            string result = string.Empty;
            int count = 0;
            foreach (var c in str)
            {
                if (c != ' ')
                {
                    if (count == 1 || count == 3 || count == 5 || count == 7 || count == 10 || count == 13)
                    {
                        result += " ";
                    }

                    result += c;
                    count++;
                }
            }

            return result;
        }
    }
}
