/*
 * Groups the blocks that can describe one billed prestation into a single object. Each property
 * carries a DataMapping position, a second numeric tag and an occurrence rule. PrestationDetail,
 * PrestationIfd and PrestationIk are marked Undefined, and the complement and forcing blocks are
 * marked Optional. BaseRemboursementAmo is the only block marked Compulsory.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class FacturePrestation
    {
        [DataMapping(0, 1610, DataOccurrence.Undefined)]
        public PrestationDetail PrestationDetail { get; set; }

        /// <summary>
        /// Unlike the other block types, PrestationIfd's type is written with its full Enums
        /// namespace. The others resolve through this namespace or its enclosing ones.
        /// </summary>
        [DataMapping(1, 1620, DataOccurrence.Undefined)]
        public LannoTix.Core.Models.Billing.FSVData.Enums.PrestationIfd PrestationIfd { get; set; }

        [DataMapping(2, 1630, DataOccurrence.Undefined)]
        public PrestationIk PrestationIk { get; set; }

        [DataMapping(3, 1820, DataOccurrence.Optional)]
        public ComplementPrestationExonerationTicketModerateur ExonerationTicketModerateur { get; set; }

        [DataMapping(4, 1830, DataOccurrence.Optional)]
        public ComplementPrestationDmtMtOuTelemedecine DmtMtOuTelemedecine { get; set; }

        [DataMapping(5, 1870, DataOccurrence.Optional)]
        public ComplementPrestationExecutant Executant { get; set; }

        [DataMapping(6, 1880, DataOccurrence.Optional)]
        public ComplementPrestationLieuExercice LieuExercice { get; set; }

        [DataMapping(7, 1890, DataOccurrence.Optional)]
        public ComplementPrestationReseauOuFiliereDeSoins ReseauOuFiliereDeSoins { get; set; }

        [DataMapping(8, 2000, DataOccurrence.Optional)]
        public ForcageAmoNiveauActe ForcageAmoNiveauActe { get; set; }

        [DataMapping(9, 2010, DataOccurrence.Optional)]
        public ForcageAmcNiveauActe ForcageAmcNiveauActe { get; set; }

        /// <summary>
        /// BaseRemboursementAmo has its own NumeroPrestation, as does each complement and forcing
        /// class shown here. The prestation number is therefore set separately inside each nested
        /// block.
        /// </summary>
        [DataMapping(10, 2020, DataOccurrence.Compulsory)]
        public BaseRemboursementAmo BaseRemboursementAmo { get; set; }

        [DataMapping(11, 2030, DataOccurrence.Optional)] 
        public PreventionCommuneAmoAmc PreventionCommuneAmoAmc { get; set; }
    }
}
