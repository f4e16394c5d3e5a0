/*
 * Lets a contact page be set to one ContactType: Idea, Bug or Contact.
 */
using LannoTix.Core.Models.Api;

namespace LannoTix.Core.Interfaces.Views
{
	public interface IContactPage
	{
		void SetType(ContactType type);
	}
}
