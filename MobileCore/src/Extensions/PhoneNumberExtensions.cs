using System.Linq;
using System.Text;

namespace Mobile.Core.Extensions
{
    /// <summary>
    /// Numéros de téléphone (français) : forme normalisée, type et affichage.
    /// </summary>
    public static class PhoneNumberExtensions
    {
        private static readonly string[] MobilePrefixes = ["06", "07", "336", "337", "+336", "+337", "00336", "00337"];

        /// <summary>
        /// Forme normalisée pour comparer et enregistrer : seuls les chiffres sont gardés, avec le
        /// "+" de tête. L'indicatif n'est pas réécrit : "+33 6 12-34.56 78" donne "+33612345678".
        /// </summary>
        public static string ToPhone(this string phone)
        {
            if (string.IsNullOrEmpty(phone))
                return phone;

            var trimmed = phone.Trim();
            var result = new StringBuilder();
            if (trimmed.StartsWith("+"))
                result.Append('+');
            foreach (var c in trimmed.Where(char.IsDigit))
                result.Append(c);
            return result.ToString();
        }

        /// <summary>
        /// Portable français (06 / 07, en national ou avec l'indicatif 33, +33 ou 0033) de
        /// 9 chiffres hors préfixe.
        /// </summary>
        public static bool IsMobilePhone(this string phone)
        {
            var number = phone.ToPhone();
            if (string.IsNullOrEmpty(number))
                return false;

            var prefix = MobilePrefixes.FirstOrDefault(number.StartsWith);
            if (prefix == null)
                return false;

            // Le préfixe finit par le 6 ou le 7, qui est le premier des 9 chiffres.
            return number.Length - prefix.Length == 8;
        }

        /// <summary>
        /// Le texte (déjà sans espaces ni tirets) ne contient que des chiffres, avec au plus un "+"
        /// de tête, des points ou des parenthèses.
        /// </summary>
        public static bool IsPhoneNumber(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var body = text.Trim().TrimStart('+');
            return body.Any(char.IsDigit) && body.All(c => char.IsDigit(c) || c == '.' || c == '(' || c == ')' || c == ' ' || c == '-');
        }

        /// <summary>
        /// Les 9 derniers chiffres (le numéro sans 0 ni indicatif) ; un numéro plus court est gardé
        /// entier.
        /// </summary>
        public static string To9NumbersPhone(this string phone)
        {
            var number = phone.ToPhone();
            if (number == null || number.Length < 9)
                return number;
            return number[^9..];
        }

        /// <summary>
        /// Affichage par paires : "06 12 34 56 78", "+33 6 12 34 56 78". Un numéro d'une autre
        /// forme est rendu normalisé.
        /// </summary>
        public static string ToWhiteSpacePhone(this string phone)
        {
            var number = phone.ToPhone();
            if (string.IsNullOrEmpty(number))
                return number;

            if (number.Length == 10 && number[0] == '0')
                return Pairs(number);

            foreach (var prefix in new[] { "+33", "0033" })
            {
                if (number.StartsWith(prefix) && number.Length == prefix.Length + 9)
                    return $"{prefix} {number[prefix.Length]} {Pairs(number[(prefix.Length + 1)..])}";
            }

            return number;
        }

        private static string Pairs(string digits)
        {
            var result = new StringBuilder();
            for (var i = 0; i < digits.Length; i += 2)
            {
                if (i > 0)
                    result.Append(' ');
                result.Append(digits, i, System.Math.Min(2, digits.Length - i));
            }
            return result.ToString();
        }
    }
}
