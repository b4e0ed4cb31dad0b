namespace Cloud.Dralenex.Shared.Models;

/// <summary>
/// The manifest published beside an update package
/// </summary>
public class UpdateManifest
{
    /// <summary>
    /// The version of the package, a decimal number such as 20260905.1
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Where the package can be downloaded
    /// </summary>
    public string PackageUri { get; set; }
}
