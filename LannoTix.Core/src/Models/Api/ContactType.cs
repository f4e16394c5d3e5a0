namespace LannoTix.Core.Models.Api
{
	/// <summary>
	/// Kind of message sent from the contact menu.
	/// </summary>
	public enum ContactType
	{
		Idea,     // Menu contact - Proposition d'idée
		Bug,      // Menu contact - Reporter un bug
		Contact   // Menu contact - Contact
	}
}
