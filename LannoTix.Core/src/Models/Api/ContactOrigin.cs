namespace LannoTix.Core.Models.Api
{
	/// <summary>
	/// Tells which app a contact message was posted from.
	/// </summary>
	public enum ContactOrigin
	{
		MonRdvKine,   // Message posté depuis l'app iOS MesRdvKine
		MesRevenusKine // Message posté depuis l'appli iOS MesRevenusKine
	}
}
