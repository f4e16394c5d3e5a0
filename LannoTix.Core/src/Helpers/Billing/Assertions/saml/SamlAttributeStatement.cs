using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace LannoTix.Core.Helpers.Billing.Assertions.saml
{
    /// <summary>
    /// L'AttributeStatement SAML 2.0 de l'assertion : un élément Attribute par attribut ajouté, dans
    /// l'ordre d'ajout. Sans attribut, rien n'est écrit.
    /// </summary>
    public class SamlAttributeStatement
    {
        private readonly List<SamlAttribute> _attributes = new();

        public void addAttribute(SamlAttribute attribute)
        {
            _attributes.Add(attribute);
        }

        /// <summary>
        /// Texte XML inséré tel quel avant la fin de l'assertion ; noms et valeurs sont échappés.
        /// </summary>
        public string SerializedAttributeStatement => _attributes.Count == 0
            ? string.Empty
            : "<AttributeStatement>"
              + string.Concat(_attributes.Select(a =>
                  $"<Attribute Name=\"{SecurityElement.Escape(a.Name)}\"><AttributeValue>{SecurityElement.Escape(a.Value)}</AttributeValue></Attribute>"))
              + "</AttributeStatement>";
    }
}
