/*
 * Holds a login and password passed to the constructor, plus a Token that stays null until
 * something assigns it.
 */
namespace LannoTix.Core.Models.Api
{
    public class ApiCredentials
    {
        public ApiCredentials(string login, string password)
        {
            Login = login;
            Password = password;
        }

        public string? Token { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
