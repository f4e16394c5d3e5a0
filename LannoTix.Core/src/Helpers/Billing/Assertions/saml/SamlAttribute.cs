namespace LannoTix.Core.Helpers.Billing.Assertions.saml
{
    /// <summary>
    /// Un attribut SAML 2.0 (nom et valeur texte) ajouté à l'assertion.
    /// </summary>
    public class SamlAttribute
    {
        public SamlAttribute()
        {
        }

        public SamlAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
