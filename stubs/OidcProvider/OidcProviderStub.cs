// Stand-in for the OIDC sign-in provider (Auth0 in production): not the real service.
// Serves a discovery document, the JWKS of an RSA key made at start, a token endpoint that signs an
// access token for the sub, name, email and application/role it is given, and userinfo for such a token.
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using System.Security.Cryptography;

namespace OidcProvider;

public static class OidcProviderStub
{
	static readonly string[] ClaimNames = ["sub", "name", "email", "application/role"];

	public static void Main(string[] args) => Create(args).Run();

	public static WebApplication Create(string[] args)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		string audience = app.Configuration["Audience"] ?? "office-the-gathering";
		// The signing key is new on each start, so tokens from an earlier run fail at userinfo.
		var rsa = RSA.Create(2048);
		var key = new RsaSecurityKey(rsa) { KeyId = Guid.NewGuid().ToString("N") };
		var handler = new JsonWebTokenHandler();

		string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

		app.MapGet("/.well-known/openid-configuration", (HttpRequest request) => Results.Json(new Dictionary<string, object>
		{
			["issuer"] = Issuer(request),
			["jwks_uri"] = $"{Issuer(request)}/.well-known/jwks.json",
			["token_endpoint"] = $"{Issuer(request)}/oauth/token",
			["userinfo_endpoint"] = $"{Issuer(request)}/userinfo",
			["id_token_signing_alg_values_supported"] = new[] { SecurityAlgorithms.RsaSha256 },
		}));

		app.MapGet("/.well-known/jwks.json", () =>
		{
			RSAParameters parameters = rsa.ExportParameters(false);
			return Results.Json(new
			{
				keys = new[]
				{
					new { kty = "RSA", use = "sig", alg = SecurityAlgorithms.RsaSha256, kid = key.KeyId, n = Base64UrlEncoder.Encode(parameters.Modulus), e = Base64UrlEncoder.Encode(parameters.Exponent) }
				}
			});
		});

		// Unlike an OAuth 2.0 token endpoint, which rejects a request that lacks a valid
		// grant_type or client authentication, this one checks neither and signs whichever of the
		// listed claims the form carries.
		app.MapPost("/oauth/token", async (HttpRequest request) =>
		{
			IFormCollection form = await request.ReadFormAsync();
			string token = handler.CreateToken(new SecurityTokenDescriptor
			{
				Issuer = Issuer(request),
				Audience = audience,
				Claims = ClaimNames.Where(form.ContainsKey).ToDictionary(name => name, name => (object)form[name].ToString()),
				Expires = DateTime.UtcNow.AddHours(1),
				SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256),
			});
			return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
		});

		app.MapGet("/userinfo", async (HttpRequest request) =>
		{
			string token = request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty);
			TokenValidationResult result = await handler.ValidateTokenAsync(token, new TokenValidationParameters
			{
				ValidIssuer = Issuer(request),
				ValidAudience = audience,
				IssuerSigningKey = key,
			});
			return result.IsValid
				? Results.Json(ClaimNames.Where(result.Claims.ContainsKey).ToDictionary(name => name, name => result.Claims[name]))
				: Results.Unauthorized();
		});

		return app;
	}
}
