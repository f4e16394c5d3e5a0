using Calnotia.Billing.Helpers;


namespace Calnotia.Billing.Models.Enums
{
    /// <summary>
    /// FL – Code des spécialités médicales ou professions
    /// Identifiant attribué par la CNAM à chaque spécialité médicale ou à chaque catégorie de profession de santé.
    /// </summary>
    public enum CodeSpecialite
    {
        /// <summary>
        /// 00 - Aucune
        /// Aucune spécialité médicale ou actes d'auxiliaire médical
        /// </summary>
        [EnumDescription("Aucune", false, 2)] Aucune = 00,

        /// <summary>
        /// 01 - Médecine Générale
        /// Médecine Générale - Compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Médecine générale", false, 1)] MédecineGénérale = 01,

        /// <summary>
        /// 02 - Anesthésie-Réanimation
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Anesthésie-Réanimation", false, 0)] AnesthésieRéanimation = 02,

        /// <summary>
        /// 03 - Cardiologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Cardiologie", false, 0)] Cardiologie = 03,

        /// <summary>
        /// 04 - Chirurgie Générale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Chirurgie Générale", false, 0)] ChirurgieGénérale = 04,

        /// <summary>
        /// 05 - Dermatologie et Vénérologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Dermatologie et Vénérologie", false, 0)] DermatologieEtVénérologie = 05,

        /// <summary>
        /// 06 - Radiologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Radiologie", false, 0)] Radiologie = 06,

        /// <summary>
        /// 07 - Gynécologie obstétrique
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Gynécologie obstétrique", false, 0)] GynécologieObstétrique = 07,

        /// <summary>
        /// 08 - Gastro-Entérologie et Hépatologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Gastro-Entérologie et Hépatologie", false, 0)] GastroEntérologieEtHépatologie = 08,

        /// <summary>
        /// 09 - Médecine interne
        /// Compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Médecine interne", false, 1)] MédecineInterne = 09,

        /// <summary>
        /// 10 - Neuro-Chirurgie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Neuro-Chirurgie", false, 0)] NeuroChirurgie = 10,

        /// <summary>
        /// 11 - Oto-Rhino-Laryngologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Oto-Rhino-Laryngologie", false, 0)] OtoRhinoLaryngologie = 11,

        /// <summary>
        /// 12 - Pédiatrie
        /// Compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Pédiatrie", false, 1)] Pédiatrie = 12,

        /// <summary>
        /// 13 - Pneumologie
        /// Compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Pneumologie", false, 1)] Pneumologie = 13,

        /// <summary>
        /// 14 - Rhumatologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Rhumatologie", false, 0)] Rhumatologie = 14,

        /// <summary>
        /// 15 - Ophtalmologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Ophtalmologie", false, 0)] Ophtalmologie = 15,

        /// <summary>
        /// 16 - Chirurgie urologique
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Chirurgie urologique", false, 0)] ChirurgieUrologique = 16,

        /// <summary>
        /// 17 - Neuro-Psychiatrie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Neuro-Psychiatrie", false, 0)] NeuroPsychiatrie = 17,

        /// <summary>
        /// 18 - Stomatologie
        /// Spécialité en exclusivité (chirurgiens dentistes et médecins stomatologues)
        /// </summary>
        [EnumDescription("Stomatologie", false, 0)] Stomatologie = 18,

        /// <summary>
        /// 19 - Chirurgien dentiste
        /// Chirurgien dentiste stomatologiste, spécialité en exclusivité
        /// </summary>
        [EnumDescription("Chirurgien dentiste", false, 0)] ChirurgienDentiste = 19,

        /// <summary>
        /// 20 - Réanimation médicale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Réanimation médicale", false, 0)] RéanimationMédicale = 20,

        /// <summary>
        /// 21 - Sage-femme
        /// Compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Sage-femme", false, 1)] Sagefemme = 21,

        /// <summary>
        /// 22 - Spécialiste en médecine générale avec diplôme
        /// Médecin omnipraticien spécialiste avec diplôme, compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Spécialiste en médecine générale avec diplôme", false, 1)] SpécialisteEnMédecineGénéraleAvecDiplôme = 22,

        /// <summary>
        /// 23 - Spécialiste en médecine générale reconnu par l’Ordre
        /// Médecin omnipraticien spécialiste reconnu par l’Ordre sans diplôme, compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Spécialiste en médecine générale reconnu par l’Ordre", false, 1)] SpécialisteEnMédecineGénéraleReconnuParLOrdre = 23,

        /// <summary>
        /// 24 - Infirmier
        /// Infirmier uniquement - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Infirmier", false, 0)] Infirmier = 24,

        /// <summary>
        /// 25 - Psychologue
        /// Psychologue uniquement - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Psychologue", false, 0)] Psychologue = 25,

        /// <summary>
        /// 26 - Masseur Kinésithérapeute
        /// Masseur Kinésithérapeute uniquement - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Masseur Kinésithérapeute", false, 0)] MasseurKinésithérapeute = 26,

        /// <summary>
        /// 27 - Pédicure Podologue
        /// Pédicure Podologue uniquement - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Pédicure Podologue", false, 0)] PédicurePodologue = 27,

        /// <summary>
        /// 28 - Orthophoniste
        /// Orthophoniste uniquement, compatible avec actes d'auxi médical
        /// </summary>
        [EnumDescription("Orthophoniste", false, 1)] Orthophoniste = 28,

        /// <summary>
        /// 29 - Orthoptiste
        /// Orthoptiste uniquement - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Orthoptiste", false, 0)] Orthoptiste = 29,

        /// <summary>
        /// 30 - Laboratoire d'analyses médicales
        /// Compatible avec actes d'auxi médical (à l’exception des Personnes morales)
        /// </summary>
        [EnumDescription("Laboratoire d'analyses médicales", false, 0)] LaboratoireDAnalysesMédicales = 30,

        /// <summary>
        /// 31 - Rééducation Réadaptation fonctionnelle
        /// Ergothérapeutes, Psychomotriciens, Diététiciens, Dentistes de Rééducation-Réadaptation Fonctionnelle - En exclusivité - À l’installation, ce code doit être complété par le spécialiste avec le code science adéquat
        /// </summary>
        [EnumDescription("Rééducation Réadaptation fonctionnelle", false, 0)] RééducationRéadaptationFonctionnelle = 31,

        /// <summary>
        /// 32 - Neurologie
        /// En exclusivité uniquement, spécialité qui ne pourra pas être sélectionnée en complément d’un code science dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Neurologie", false, 0)] Neurologie = 32,

        /// <summary>
        /// 33 - Psychiatrie
        /// En exclusivité uniquement, spécialité qui ne pourra pas être sélectionnée en complément d’un code science dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Psychiatrie", false, 0)] Psychiatrie = 33,

        /// <summary>
        /// 34 - Gériatrie
        /// Obsolète
        /// </summary>
        [EnumDescription("Gériatrie", false, 1)] Gériatrie = 34,

        /// <summary>
        /// 35 - Néphrologie
        /// Obsolète
        /// </summary>
        [EnumDescription("Néphrologie", false, 0)] Néphrologie = 35,

        /// <summary>
        /// 36 - Chirurgie Dentaire spécialité O.D.F
        /// Obsolète
        /// </summary>
        [EnumDescription("Chirurgie Dentaire spécialité O.D.F", false, 0)] ChirurgieDentaireSpécialitéODF = 36,

        /// <summary>
        /// 37 - Anatomo-Cyto-Pathologie
        /// Anatomo-Cyto-Pathologiste uniquement
        /// </summary>
        [EnumDescription("Anatomo-Cyto-Pathologie", false, 0)] AnatomoCytoPathologie = 37,

        /// <summary>
        /// 38 - Médecin biologiste
        /// Uniquement en exclusivité pour la structure de coopération pour laboratoire d'analyse de biologie médicale ; compatible avec actes d'auxiliaires médicaux dans le cadre de prélèvements au laboratoire
        /// </summary>
        [EnumDescription("Médecin biologiste", false, 0)] MédecinBiologiste = 38,

        /// <summary>
        /// 39 - Laboratoire polyvalent
        /// Laboratoire polyvalent - Uniquement en exclusivité pour la structure de coopération pour laboratoire d'analyse de biologie médicale
        /// </summary>
        [EnumDescription("Laboratoire polyvalent", false, 0)] LaboratoirePolyvalent = 39,

        /// <summary>
        /// 40 - Laboratoire d’anatomo-cyto-pathologique
        /// Laboratoire d’anatomo-cyto-pathologique uniquement en exclusivité pour la structure de coopération pour laboratoire d'analyse de biologie médicale
        /// </summary>
        [EnumDescription("Laboratoire d’anatomo-cyto-pathologique", false, 0)] LaboratoireDAnatomocytopathologique = 40,

        /// <summary>
        /// 41 - Chirurgie Orthopédique et Traumatologie
        /// Spécialité non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie Orthopédique et Traumatologie", false, 1)] ChirurgieOrthopédiqueEtTraumatologie = 41,

        /// <summary>
        /// 42 - Endocrinologie et Métabolisme
        /// Spécialité qui ne pourra pas être sélectionnée en complément d’un code science dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Endocrinologie et Métabolisme", false, 0)] EndocrinologieEtMétabolisme = 42,

        /// <summary>
        /// 43 - Chirurgie infantile
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie infantile", false, 1)] ChirurgieInfantile = 43,

        /// <summary>
        /// 44 - Chirurgie maxillo-faciale
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie maxillo-faciale", false, 1)] ChirurgieMaxillofaciale = 44,

        /// <summary>
        /// 45 - Chirurgie maxillo-faciale et stomatologie
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie maxillo-faciale et stomatologie", false, 1)] ChirurgieMaxillofacialeEtStomatologie = 45,

        /// <summary>
        /// 46 - Chirurgie plastique reconstructrice et esthétique
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie plastique reconstructrice et esthétique", false, 1)] ChirurgiePlastiqueReconstructriceEtEsthétique = 46,

        /// <summary>
        /// 47 - Chirurgie thoracique et cardio-vasculaire
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie thoracique et cardio-vasculaire", false, 1)] ChirurgieThoraciqueEtCardiovasculaire = 47,

        /// <summary>
        /// 48 - Chirurgie vasculaire
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie vasculaire", false, 1)] ChirurgieVasculaire = 48,

        /// <summary>
        /// 49 - Chirurgie viscérale et digestive
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie viscérale et digestive", false, 1)] ChirurgieViscéraleEtDigestive = 49,

        /// <summary>
        /// 50 - Pharmacie d’officine
        /// Uniquement en exclusivité pour la structure de coopération « nouveau tarif des pharmaciens d’officine dans le cadre du Contrat de Bon Usage »
        /// </summary>
        [EnumDescription("Pharmacie d’officine", false, 0)] PharmacieDOfficine = 50,

        /// <summary>
        /// 51 - Pharmacie Mutualiste
        /// Uniquement en exclusivité pour la structure de coopération « nouveau tarif des pharmaciens d’officine dans le cadre du Contrat de Bon Usage »
        /// </summary>
        [EnumDescription("Pharmacie Mutualiste", false, 0)] PharmacieMutualiste = 51,

        /// <summary>
        /// 53 - Chirurgien dentiste spécialité C.O.
        /// Spécialité $C$ : (Chirurgien d’appareillage en réparation prothétique)
        /// </summary>
        [EnumDescription("Chirurgien dentiste spécialité C.O.", false, 0)] ChirurgienDentisteSpécialitéCO = 53,

        /// <summary>
        /// 54 - Chirurgien dentiste spécialité M.B.D.
        /// Spécialité $I_{B}$ (Médecine bucco-dentaire)
        /// </summary>
        [EnumDescription("Chirurgien dentiste spécialité M.B.D.", false, 0)] ChirurgienDentisteSpécialitéMBD = 54,

        /// <summary>
        /// 60 - Prestataire de type société
        /// Uniquement en exclusivité pour une Société ayant tout comme activité principale ou exclusive l’activité de prestataire de services
        /// </summary>
        [EnumDescription("Prestataire de type société", false, 0)] PrestataireDeTypeSociété = 60,

        /// <summary>
        /// 61 - Prestataire artisan
        /// Uniquement en exclusivité pour un Ets à compétence économique avec le code NAF 77.31 Z
        /// </summary>
        [EnumDescription("Prestataire artisan", false, 0)] PrestataireArtisan = 61,

        /// <summary>
        /// 62 - Prestataire de type association
        /// Uniquement en exclusivité pour une société avec le code NAF 88
        /// </summary>
        [EnumDescription("Prestataire de type association", false, 0)] PrestataireDeTypeAssociation = 62,

        /// <summary>
        /// 63 - Orthésiste
        /// Spécialité $O$ (Spécialistes articulaire, musculaire et autre orthopédiste)
        /// </summary>
        [EnumDescription("Orthésiste", false, 0)] Orthésiste = 63,

        /// <summary>
        /// 64 - Opticien
        /// Spécialité $L_{O}$ (Opticien Lunetier) Uniquement en exclusivité pour un Ets économique
        /// </summary>
        [EnumDescription("Opticien", false, 0)] Opticien = 64,

        /// <summary>
        /// 65 - Audioprothésiste
        /// Spécialité $A$ (Audioprothésistes)
        /// </summary>
        [EnumDescription("Audioprothésiste", false, 0)] Audioprothésiste = 65,

        /// <summary>
        /// 66 - Épithésiste Oculariste
        /// Spécialité $\\mathrm{E}_{0}$ (Épithésistes-Oculaistes)
        /// </summary>
        [EnumDescription("Épithésiste Oculariste", false, 0)] ÉpithésisteOculariste = 66,

        /// <summary>
        /// 67 - Podo-orthésiste
        /// Spécialité $P_{\\mathrm{A}}$ (Podo-orthésistes)
        /// </summary>
        [EnumDescription("Podo-orthésiste", false, 0)] Podoorthésiste = 67,

        /// <summary>
        /// 68 - Orthoprothésiste
        /// Spécialité $OP$ (excluant les orthésistes $O$)
        /// </summary>
        [EnumDescription("Orthoprothésiste", false, 1)] Orthoprothésiste = 68,

        /// <summary>
        /// 69 - Chirurgie orale
        /// Spécialité uniquement non compatible avec les codes sciences dont la valeur est égale à « 99 » (Test)
        /// </summary>
        [EnumDescription("Chirurgie orale", false, 1)] ChirurgieOrale = 69,

        /// <summary>
        /// 70 - Gynécologie médicale
        /// Obsolète - Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Gynécologie médicale", false, 0)] GynécologieMédicale = 70,

        /// <summary>
        /// 71 - Hématologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Hématologie", false, 0)] Hématologie = 71,

        /// <summary>
        /// 72 - Médecine nucléaire
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Médecine nucléaire", false, 0)] MédecineNucléaire = 72,

        /// <summary>
        /// 73 - Oncologie médicale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Oncologie médicale", false, 0)] OncologieMédicale = 73,

        /// <summary>
        /// 74 - Oncologie radiothérapique
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Oncologie radiothérapique", false, 0)] OncologieRadiothérapique = 74,

        /// <summary>
        /// 75 - Psychiatrie de l’enfant et de l’adolescent
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Psychiatrie de l’enfant et de l’adolescent", false, 0)] PsychiatrieDeLEnfantEtDeLAdolescent = 75,

        /// <summary>
        /// 76 - Radiothérapie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Radiothérapie", false, 0)] Radiothérapie = 76,

        /// <summary>
        /// 77 - Obstétrique
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Obstétrique", false, 0)] Obstétrique = 77,

        /// <summary>
        /// 78 - Génétique médicale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Génétique médicale", false, 0)] GénétiqueMédicale = 78,

        /// <summary>
        /// 79 - Obstétrique et Gynécologie médicale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Obstétrique et Gynécologie médicale", false, 0)] ObstétriqueEtGynécologieMédicale = 79,

        /// <summary>
        /// 80 - Santé publique et médecine sociale
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Santé publique et médecine sociale", false, 0)] SantéPubliqueEtMédecineSociale = 80,

        /// <summary>
        /// 81 - Médecine des Maladies infectieuses et tropicales
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Médecine des Maladies infectieuses et tropicales", false, 0)] MédecineDesMaladiesInfectieusesEtTropicales = 81,

        /// <summary>
        /// 82 - Médecine légale et expertises médicales
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Médecine légale et expertises médicales", false, 0)] MédecineLégaleEtExpertisesMédicales = 82,

        /// <summary>
        /// 83 - Médecine d’urgence
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Médecine d’urgence", false, 1)] MédecineDUrgence = 83,

        /// <summary>
        /// 84 - Médecine vasculaire
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Médecine vasculaire", false, 1)] MédecineVasculaire = 84,

        /// <summary>
        /// 85 - Allergologie
        /// Spécialité en exclusivité
        /// </summary>
        [EnumDescription("Allergologie", false, 0)] Allergologie = 85,

        /// <summary>
        /// 86 - Infirmier exerçant en Pratiques Avancées (IPA)
        /// En exclusivité uniquement
        /// </summary>
        [EnumDescription("Infirmier exerçant en Pratiques Avancées (IPA)", false, 0)] InfirmierExerçantEnPratiquesAvancéesIPA = 86,

        /// <summary>
        /// 99 - Test
        /// En exclusivité uniquement et est propre à chaque logiciel
        /// </summary>
        [EnumDescription("Test", true, 0)] Test = 99
    }
}
