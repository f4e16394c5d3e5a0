/*
 * Civility titles with explicit codes 1 to 41 in alphabetical order, and None as 0 when no title
 * is set. Casting an int outside 0 to 41 does not fail but gives an unnamed enum value.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum CodeCivilite
	{
		None = 0,// Pas une valeur des fichiers FSV
		Adjudant = 1,
		Amiral = 2,
		Aspirant = 3,
		Aumônier = 4,
		Capitaine = 5,
		Cardinal = 6,
		Chanoine = 7,
		Colonel = 8,
		Commandant = 9,
		Commissaire = 10,
		Conseiller = 11,
		Directeur = 12,
		Docteur = 13,
		Douanier = 14,	
		Epoux = 15,
		Evêque = 16,
		Général = 17,
		Gouverneur = 18,
		Ingénieur = 19,
		Inspecteur = 20,
		Lieutenant = 21,
		Madame = 22,
		Mademoiselle = 23,
		Maître = 24,
		Maréchal = 25,
		Médecin = 26,
		Mesdames = 27,
		Mesdemoiselles = 28,
		Messieurs = 29,
		Monseigneur = 30,
		Monsieur = 31,
		NotreDame= 32,
		Pasteur = 33,
		Préfet = 34,
		Président = 35,
		Professeur = 36,
		Recteur = 37,
		Sergent = 38,
		SousPréfet = 39,
		Technicien = 40,
		Veuve = 41
	}
}
