/*
 * Builds identities from the incoming request and from the OIDC provider's UserInfo endpoint. The
 * basic identity is read straight from the current HttpContext user. Full user info is cached per
 * identifier for five minutes. On a cache miss, the service reads the request's access token and
 * discovers the provider's endpoints from the configured Authority. It then calls UserInfo and
 * caches the response.
 */
using Duende.IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Caching.Memory;
using System.Security.Claims;

namespace OfficeTheGathering.Server.Services;

public class OidcIdentityService : ProviderIdentityService
{
	IHttpContextAccessor httpContextAccessor;
	IConfiguration configuration;
	IMemoryCache memoryCache;

	public OidcIdentityService(
		IHttpContextAccessor _httpContextAccessor, 
		IConfiguration _configuration, 
		IMemoryCache _memoryCache)
	{
		this.httpContextAccessor = _httpContextAccessor;
		this.configuration = _configuration;
		this.memoryCache = _memoryCache;
	}

	public override ClaimsIdentity GetBaseInfo()
	{
		// Returns null when there is no HttpContext or user, or when the identity is not a
		// ClaimsIdentity.
		return httpContextAccessor?.HttpContext?.User?.Identity as ClaimsIdentity;
	}

	public override async Task<ClaimsIdentity> GetUserInfo(CancellationToken cancellationToken = default)
	{
		// The key includes the current identifier, so each signed-in user gets a separate cache
		// entry.
		string getUserInfoCacheKey = $"GetUserInfoAsync({CurrentIdentifier})";

		if (!memoryCache.TryGetValue(getUserInfoCacheKey, out UserInfoResponse response))
		{
			string accessToken = await httpContextAccessor.HttpContext.GetTokenAsync("access_token");

			IConfigurationSection section = configuration.GetSection("Authentication:Oidc");

			string authority = section["Authority"];

			using var httpClient = new HttpClient();

			// Discovery requires HTTPS, so an http Authority makes discovery report an error and
			// the method throws.
			var discoveryResponse = await httpClient.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest
			{
				Address = authority,
				Policy = new DiscoveryPolicy
				{
					RequireHttps = true
				}
			}, cancellationToken);

			// Each failure, whether in discovery, a missing endpoint or the UserInfo call, throws
			// InvalidOperationException before anything is cached. Only successful responses are
			// stored.
			if (discoveryResponse.IsError)
			{
				throw new InvalidOperationException(
					$"OIDC discovery failed: {discoveryResponse.Error}");
			}

			if (string.IsNullOrWhiteSpace(discoveryResponse.UserInfoEndpoint))
			{
				throw new InvalidOperationException(
					"The OIDC provider does not expose a UserInfo endpoint.");
			}

			response = await httpClient.GetUserInfoAsync(new UserInfoRequest
			{
				Address = discoveryResponse.UserInfoEndpoint,
				Token = accessToken
			}, cancellationToken);

			if (response.IsError)
			{
				throw new InvalidOperationException(
					$"OIDC UserInfo failed: {response.Error}");
			}

			// Absolute expiry: the entry is dropped five minutes after it is stored, however often
			// it is read.
			memoryCache.Set(getUserInfoCacheKey, response, DateTimeOffset.UtcNow.AddMinutes(5));
		}

		if (response != null)
		{
			// The returned identity holds only the claims from UserInfo, not those from the
			// request's own identity.
			return new ClaimsIdentity(response.Claims);
		}

		throw new InvalidOperationException("OIDC UserInfo failed");
	}
}
