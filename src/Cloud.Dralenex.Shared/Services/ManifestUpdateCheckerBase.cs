using Cloud.Dralenex.Shared.Models;
using NLog;
using System.Globalization;
using System.Net.Http.Json;

namespace Cloud.Dralenex.Shared.Services;

/// <summary>
/// Checks a remote manifest for a version newer than the running one
/// </summary>
public abstract class ManifestUpdateCheckerBase
{
    protected readonly Logger _log = LogManager.GetCurrentClassLogger();

    private readonly string _manifestUri;
    private readonly decimal _thisVersion;

    /// <param name="manifestUri">Where the manifest of the latest version is published</param>
    /// <param name="thisVersion">The version of the running program</param>
    protected ManifestUpdateCheckerBase(string manifestUri, decimal thisVersion)
    {
        _manifestUri = manifestUri;
        _thisVersion = thisVersion;
    }

    /// <summary>
    /// Downloads the manifest and returns it when it names a version newer than the running one, else null
    /// </summary>
    public async Task<UpdateManifest> GetAvailableUpdateAsync(CancellationToken cancellationToken = default)
    {
        using var client = new HttpClient();
        // The manifest's Version must parse with the invariant culture, with a dot as separator,
        // or the check throws.
        var manifest = await client.GetFromJsonAsync<UpdateManifest>(_manifestUri, cancellationToken);

        // Versions compare as decimals, not strings, and an equal version is not an update.
        // "20260905.10" equals 20260905.1, so it is not newer than .1, while "20260905.2" is.
        if (decimal.Parse(manifest.Version, CultureInfo.InvariantCulture) <= _thisVersion)
        {
            _log.Info($"No update available. Remote version '{manifest.Version}', current version '{_thisVersion}'.");
            return null;
        }

        return manifest;
    }
}
