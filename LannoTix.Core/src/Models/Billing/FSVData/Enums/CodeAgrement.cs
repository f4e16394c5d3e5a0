namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Codes 7 and 8 are not defined; Test only serves software tests.
	/// </summary>
	enum CodeAgrement
	{
		/// <summary>
		/// Pas d'agrément Radio (NGAP, CCAM)
		/// </summary>
		PasDAgrémentRadio = 0,

		/// <summary>
		/// Agrément D (ou A) Agrément DDASS (CCAM)
		/// </summary>
		AgrémentDOuAgrémentDDASS = 1,

		/// <summary>
		/// Agrément A,B,C,E,F (NGAP) 
		/// </summary>
		AgrémentABCEEtF = 2,

		///<summary>
		///Agrément G,H,J (NGAP) 
		///</summary>
		AgrémentGHEtJ = 3,

		/// <summary>
		/// Agrément K (actes spécifiques NGAP) 
		/// </summary>
		AgrémentK = 4,

		/// <summary>
		/// Agrément L (biologie médical NGAP)
		/// </summary>
		AgrémentL = 5,

		/// <summary>
		/// Agrément M (acte de sage-femme SFT)
		/// </summary>
		AgrémentM = 6,

		/// <summary>
		/// Code de test dans le cadre des tests fonctionnels des logiciels
		/// </summary>
		Test = 9
	}
}
