namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Letters name the codes but their stored numbers come from order, 0 to 7, so reordering
	/// changes the values.
	/// </summary>
	enum QualificatifDepense
	{
		/// <summary>
		/// Médicaments
		/// (depuis le 01/01/1995 : médicaments remboursables à 40 %)
		/// </summary>
		D=0,

		/// <summary>
		///  Autres produits pharmaceutiques
		/// </summary>
		E=1,

		/// <summary>
		/// Honoraires 
		/// </summary>
		F=2,

		/// <summary>
		/// Frais de soins divers 
		/// </summary>
		G=3,

		/// <summary>
		/// Prime de responsabilité (régime SNCF SEITA, RATP,
	/// Mines SEITA - MSA minier R.F.I.)
		/// </summary>
		N =4,
	
		/// <summary>
		/// Médicaments = occasionnels ; 
		/// médicaments remboursés à 65 %
		/// </summary>
		A=5,

		/// <summary>
		/// Médicaments = occasionnels ; 
		/// médicaments remboursés à 40 %
		/// </summary>
		B=6,
	
		/// <summary>
		/// Dépenses des assurés non bénéficiaires de la loi 
		/// n°75-535 du 30 juin 1975 (caisses générales et MSA groupe 2)
		/// </summary>
		L=7
	}
}
