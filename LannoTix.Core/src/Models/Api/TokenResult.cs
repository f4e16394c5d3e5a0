/*
 * Holds a token type, an access token and a user name; without JsonProperty attributes, the JSON
 * keys are the property names.
 */
namespace LannoTix.Core.Models.Api
{
    public class TokenResult
    {
        public string Token_Type { get; set; }
        public string Access_Token { get; set; }
        public string UserName { get; set; }
    }
}
