/*
 * Builds the prescriber group either from an explicit prescriber or, when none is given, from the
 * health professional's own card data. In that fallback, the billing number and key come from the
 * selected situation and the national number and key come from the card holder. The practice
 * condition and the structure stay unset. Neither constructor sets the prescription date, so
 * callers must fill it.
 */
using Calnotia.Billing.Interfaces;
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1211 : le prescripteur de la prescription facturée. Sans prescripteur, le PS de la
    /// carte (situation choisie) se déclare prescripteur.
    /// </summary>
    internal class PrescriptionPS
    {
        public PrescriptionPS()
        {
        }

        public PrescriptionPS(IPrescriber prescriber, InfoPS infoPs)
        {
            if (prescriber == null)
            {
                // Every read here is null-conditional, so a null infoPs, situation or holder
                // leaves the matching fields null instead of throwing.
                var situation = infoPs?.SelectedSituationPS;
                NumeroIdentificationPrescripteur = situation?.IdentificationFacturation;
                ClePrescripteur = situation?.CleFacturation.ToString();
                RppsPrescripteur = infoPs?.TitulairePS?.NumeroIdentificationNational;
                ClePrescripteurRpps = infoPs?.TitulairePS?.CleNumeroIdentificationNational.ToString();
                // The speciality is assigned only when a situation exists; without one it keeps
                // its default value.
                if (situation != null)
                {
                    CodeSpecialite = situation.CodeSpecialite;
                }
                return;
            }

            NumeroIdentificationPrescripteur = prescriber.IdentificationFacturationPrescripteur;
            ClePrescripteur = prescriber.CleFacturationPrescripteur;
            // A missing practice code becomes the enum's default value.
            CodeConditionExercice = prescriber.CodeExercicePrescripteur.GetValueOrDefault();
            CodeSpecialite = prescriber.CodeSpecialiteSalarie;
            RppsPrescripteur = prescriber.Rpps;
            ClePrescripteurRpps = prescriber.CleRPPSPrescripteur;
            IdentificationStructure = prescriber.IdentificationStructureSalarie;
        }

        [DataMapping(0, DateTimeFormat = "AAAAMMJJ0000")]
        public string DatePrescriptionPS { get; set; }

        [DataMapping(1)]
        public string NumeroIdentificationPrescripteur { get; set; }

        [DataMapping(2)]
        public string ClePrescripteur { get; set; }

        [DataMapping(3, IsEnumByName = true)]
        public CodeExercice CodeConditionExercice { get; set; }

        [DataMapping(4)]
        public CodeSpecialite CodeSpecialite { get; set; }

        [DataMapping(5)]
        public string RppsPrescripteur { get; set; }

        [DataMapping(6)]
        public string ClePrescripteurRpps { get; set; }

        [DataMapping(7)]
        public string IdentificationStructure { get; set; }
    }
}
