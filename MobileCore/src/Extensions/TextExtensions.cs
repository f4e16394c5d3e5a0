using System.Globalization;
using System.Linq;
using System.Text;

namespace Mobile.Core.Extensions
{
    public static class TextExtensions
    {
        /// <summary>
        /// Retire les accents : "Émile Brontë" donne "Emile Bronte".
        /// </summary>
        public static string RemoveDiacritics(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            var decomposed = s.Normalize(NormalizationForm.FormD);
            var result = decomposed.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(result.ToArray()).Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Nom court d'un nom complet de type : "A.B.AppointmentRepository" donne
        /// "AppointmentRepository".
        /// </summary>
        public static string GetClassName(this string typeFullName)
        {
            return typeFullName?[(typeFullName.LastIndexOf('.') + 1)..];
        }

        /// <summary>
        /// Extension d'un nom de fichier, sans le point et en minuscules : "a.PDF" donne "pdf".
        /// </summary>
        public static string GetFileExtension(this string fileName)
        {
            var extension = System.IO.Path.GetExtension(fileName);
            return string.IsNullOrEmpty(extension) ? string.Empty : extension[1..].ToLowerInvariant();
        }
    }
}
