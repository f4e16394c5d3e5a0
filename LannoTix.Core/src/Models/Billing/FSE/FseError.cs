namespace LannoTix.Core.Models.Billing.FSE
{
    /// <summary>
    /// Une erreur rapportée sur une FSE : son code, sa catégorie et son message.
    /// </summary>
    internal class FseError
    {
        public int Code { get; set; }

        public string Categorie { get; set; }

        public string Message { get; set; }
    }
}
