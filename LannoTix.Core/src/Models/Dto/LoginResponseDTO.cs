/*
 * Holds a login token response, reading the snake_case keys access_token, token_type and
 * expires_in into these properties.
 */
namespace LannoTix.Core.Models.Dto
{
	public class LoginResponseDTO
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "access_token")]
		public string Token { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "token_type")]
		public string TokenType { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "expires_in")]
		public int ExpiresIn { get; set; }
	}
}
