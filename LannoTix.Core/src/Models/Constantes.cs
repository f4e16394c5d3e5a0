namespace LannoTix.Core.Models
{
    public static class Constantes
    {
        /// <summary>
        /// Aperçu d'un texte : au-delà de maxLength caractères, le texte est coupé et finit par "…",
        /// et truncated le signale. Un texte null ou assez court est rendu tel quel.
        /// </summary>
        public static string Insight(this string text, int maxLength, out bool truncated)
        {
            truncated = text != null && text.Length > maxLength;
            return truncated ? text.Substring(0, maxLength).TrimEnd() + "…" : text;
        }
    }
}
