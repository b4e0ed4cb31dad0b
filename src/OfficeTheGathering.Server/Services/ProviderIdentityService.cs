/*
 * Defines the identity source that services use to find the signed-in user. Subclasses supply the
 * request identity and the provider's full user info.
 */
using System.Security.Claims;

namespace OfficeTheGathering.Server.Services;

public abstract class ProviderIdentityService
{
	/// <summary>
	/// The standard NameIdentifier claim is preferred, with "sub" as the fallback. The result is
	/// null when neither claim exists or there is no identity.
	/// </summary>
	public string CurrentIdentifier => GetBaseInfo()
		?.FindFirst(ClaimTypes.NameIdentifier)?.Value ??
		GetBaseInfo()
		?.FindFirst("sub")?.Value;

	public abstract ClaimsIdentity GetBaseInfo();

	public abstract Task<ClaimsIdentity> GetUserInfo(CancellationToken cancellationToken = default);
}
