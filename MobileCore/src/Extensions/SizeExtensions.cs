using System;

namespace Mobile.Core.Extensions
{
    public static class SizeExtensions
    {
        private static readonly string[] Units = ["o", "Ko", "Mo", "Go", "To"];

        /// <summary>
        /// Taille lisible avec decimals chiffres après la virgule : 1258291 donne "1,2 Mo" (culture
        /// courante). Les octets sont donnés sans décimale.
        /// </summary>
        public static string ToFileSize(this long bytes, int decimals)
        {
            double size = bytes;
            var unit = 0;
            while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return unit == 0
                ? $"{bytes} {Units[0]}"
                : $"{size.ToString("N" + decimals)} {Units[unit]}";
        }
    }
}
