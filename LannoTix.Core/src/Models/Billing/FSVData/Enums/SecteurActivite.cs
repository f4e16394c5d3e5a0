namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Values are sparse two-digit codes with gaps, so members cannot be renumbered or sorted by
	/// value.
	/// </summary>
	enum SecteurActivite
	{
		/// <summary>
		/// Établissement public de santé 
		/// </summary>
		EtablissementPublicDeSanté=10,

		/// <summary>
		/// Hôpitaux militaires
		/// </summary>
		HôpitauxMilitaires=11,

		/// <summary>
		/// Établissement privé participant au service public hospitalier
		/// (PSPH) 
		/// </summary>
		EtablissementPrivéPSPH=16,

		/// <summary>
		/// Établissement privé non participant au service public hospitalier 
		///(non PSPH) 
		/// </summary>
		EtablissementPrivéNonPSPH=17,

		/// <summary>
		/// Dispensaire de soins
		/// </summary>
		DispensaireDeSoins=25,

		/// <summary>
		///  Autres structures de soins
		/// relevant du service de santé des armées 
		/// </summary>
		AutresStructuresDeSoinsRelevantDuServiceDeSantéDesArmées=26,

		/// <summary>
		/// Cabinet individuel
		/// </summary>
		CabinetIndividuel=31,

		/// <summary>
		/// Cabinet de groupe
		/// </summary>
		CabinetDeGroupe=32,

		/// <summary>
		/// Exercice en société
		/// </summary>
		ExerciceEnSociété=33,

		/// <summary>
		/// Secteur privé PH à temps plein
		/// </summary>
		SecteurPrivéPHTempsPlein=34,

		/// <summary>
		/// Transport sanitaire
		/// </summary>
		TransportSanitaire=35,

		/// <summary>
		/// Entreprise d’intérim
		/// </summary>
		EntrepriseDIntérim=37,

		/// <summary>
		/// Établissement de soins et prévention,
		///hors milieu scolaire,
		///hors entreprise
		/// </summary>
		EtablissementDeSoinsEtPrévention=41,

		/// <summary>
		/// Prévention et soins en entreprise
		/// </summary>
		PréventionEtSoinsEnEntreprise=42,

		/// <summary>
		/// S anté scolaire universitaire
		/// </summary>
		SantéScolaireUniversitaire=43,

		/// <summary>
		/// Recrutement/gestion RH
		/// </summary>
		RecrutementGestionRH=44,

		/// <summary>
		///  PMI/planification familiale 
		/// </summary>

		PMIPlanificationFamiliale=45,
	
		/// <summary>
		/// Établissement pour handicapés
		/// </summary>
		EtablissementPourHandicapés=51,

		/// <summary>
		/// Com/Marketing/Consulting/Media
		/// </summary>
		ComMarketingConsultingMedia=52,

		
		/// <summary>
		///Établissement personnes âgées
		/// </summary>
		EtablissementPersonnesAgées=53,

		
		/// <summary>
		/// Établissement aide à la famille
		/// </summary>
		EtablissementAideàLaFamille=54,

		/// <summary>
		/// Établissement d’enseignement
		/// </summary>
		EtablissementDEnseignement=55,

		/// <summary>
		/// Établissements de protection de l’enfance 
		/// </summary>
		EtablissementsDeProtectionDeLEnfance=56,

		/// <summary>
		/// Établissements d’hébergement et de réadaptation 
		/// </summary>

		EtablissementsDHébergementEtDeRéadaptation=57,

		/// <summary>
		/// Recherche
		/// </summary>
		Recherche=58,

		/// <summary>
		/// Assurance privée
		/// </summary>
		AssurancePrivée=61,

		/// <summary>
		/// Organisme de sécurité sociale 
		/// </summary>
		OrganismeDeSécuritéSociale=62,

		/// <summary>
		/// Ministère / services déconcentrés 
		/// </summary>
		MinistèreServDéconcentrés=65,

		/// <summary>
		/// Collectivités territoriales
		/// </summary>
		CollectivitésTerritoriales=66,

		/// <summary>
		/// Asso et Orga Humanitaire
		/// </summary>
		AssoEtOrgaHumanitaire=68,

		/// <summary>
		/// LABM
		/// </summary>
		LABM=71,

		/// <summary>
		/// Autre établissement sanitaire 
		/// </summary>
		AutreétablissementSanitaire=75,

		/// <summary>
		/// Prod et comm. gros des biens médicaux 
		/// </summary>
		ProdComGrosBienMed=81,

		/// <summary>
		/// Comm de détail de biens médicaux
		/// </summary>
		CommDétailDeBiensMédicaux=85,

		/// <summary>
		/// Pharmacie d’officine 
		/// </summary>
		PharmacieDOfficine=86,

		/// <summary>
		/// Centre de dialyse 
		/// </summary>
		CentreDeDialyse=87,

		/// <summary>
		///Parapharmacie
		/// </summary>
		Parapharmacie=88,

		/// <summary>
		/// Autre secteur d ’ activité
		/// </summary>
		AutreSecteurDActivité=91,

		/// <summary>
		/// Secteur non défini
		/// </summary>
		SecteurNonDéfini=92,

		/// <summary>
		/// Centre anticancer 
		/// </summary>
		CentreAnticancer=93,

		/// <summary>
		/// Centre de transfusion sanguine 
		/// </summary>
		CentreDeTransfusionSanguine=94,

		/// <summary>
		/// Répart/distrib, fab, exploit , import
		/// médicaments et dispositifs médicaux
		/// </summary>
		RépartDistribFabExploitImportMédicamentsEtDispositifsMédicaux=95,

		
		/// <summary>
		/// Incendies et Secours
		/// </summary>
		IncendiesEtSecours=96,


		/// <summary>
		/// Entreprises industrielles et tertiaires
		/// (hors industries pharmaceutiques)
		/// </summary>
		EntreprisesIndustriellesEtTertiairesHorsIndustriesPharmaceutiques=97,

		/// <summary>
		/// Entité d’un TOM
		/// </summary>
		EntitéDUnTOM=98,


		/// <summary>
		/// Fab, exploit. Import medicaments 
		/// et dispositifs médicaux
		/// </summary>
		FabExploitImportMédicamentsEtDispositifsMédicaux=99
	}
}
