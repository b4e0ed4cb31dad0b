/*
 * Keeps a Windows service up to date from a remote manifest. ExecuteAsync first prunes older
 * extracted versions in the background, then calls CheckForUpdateAsync at once and again every 20
 * minutes. Each check asks the base class for an available update, downloads its package into a
 * freshly emptied folder, extracts it into a per-version folder under the unzip path, and hands
 * that folder to ReconfigureAndRestartAsync. NotifyAsync is called once after an update is found
 * and once after extraction. Both it and the reconfiguration step are virtual, so subclasses can
 * replace them.
 */
using Cloud.Dralenex.Shared.Models;
using Cloud.Dralenex.Shared.Services;
using SharpCompress.Archives;
using SharpCompress.Common;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cloud.Dralenex.Shared.Web.Services;

/// <summary>
/// Self-hosted updater. Periodically checks for a new version, downloads and
/// extracts the package, reconfigures the Windows Service to point to the new
/// binary, and restarts.
///
/// Notifications can be plugged in by overriding <see cref="NotifyAsync"/>.
/// </summary>
public abstract class SelfHostedUpdaterServiceBase : ManifestUpdateCheckerBase
{
    /// <summary>
    /// Shared by every instance; it sets the PeriodicTimer period and is also the interval written
    /// to the start log.
    /// </summary>
    protected static readonly TimeSpan _checkInterval = TimeSpan.FromMinutes(20);

    /// <summary>
    /// Read only by the log line in CheckForUpdateAsync; the base class gets its own copy through
    /// the constructor.
    /// </summary>
    private string _manifestUri;
    /// <summary>
    /// Compared against extracted folder names in ConsolidateUpdate; folders with a lower number
    /// are deleted.
    /// </summary>
    private decimal _thisVersion;
    /// <summary>
    /// Download folder; CheckForUpdateAsync deletes and recreates it on every check, so nothing in
    /// it survives from one check to the next.
    /// </summary>
    private string _toBeInstalledPath;
    /// <summary>
    /// Parent of the per-version extraction folders, so version 12345678.1 extracts to &lt;unzip
    /// path&gt;/12345678.1; ConsolidateUpdate scans its direct subfolders.
    /// </summary>
    private string _unzipPath;
    /// <summary>
    /// Used both as the sc.exe service name and as the executable name ({name}.exe) inside the
    /// extracted folder, so the package has to contain an exe named after the service.
    /// </summary>
    private string _winServiceName;

    protected SelfHostedUpdaterServiceBase(string manifestUri, decimal thisVersion, string toBeInstalledPath, string unzipPath, string winServiceName)
        : base(manifestUri, thisVersion)
    {
        _manifestUri = manifestUri;
        _thisVersion = thisVersion;
        _toBeInstalledPath = toBeInstalledPath;
        _unzipPath = unzipPath;
        _winServiceName = winServiceName;
    }

    /// <summary>
    /// Hook for sending notifications.
    /// The base implementation does nothing.
    /// </summary>
    protected virtual Task NotifyAsync(string title, string message, CancellationToken cancellationToken) =>
        Task.CompletedTask;

    /// <summary>
    /// Declared without override, so a subclass or host has to call it with its stopping token.
    /// Consolidation is started without being awaited, so it may run alongside the first update
    /// check.
    /// </summary>
    protected async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _log.Info($"Update checker started. Check interval: {_checkInterval}.");

        // Consolidate old versions in background.
        _ = Task.Run(() =>
        {
            // Failures are caught inside the task because nothing awaits it; otherwise its
            // exception would go unobserved.
            try { ConsolidateUpdate(); }
            catch (Exception ex) { _log.Error(ex, "Consolidate update failed."); }
        }, stoppingToken);

        // Disposed when ExecuteAsync leaves, which stops any further ticks.
        using var timer = new PeriodicTimer(_checkInterval);

        // Run once right away, then on a fixed interval.
        do
        {
            // The first check runs before any wait, and a failed check is logged so the loop goes
            // on to the next tick. Cancellation during the wait surfaces from WaitForNextTickAsync
            // as an OperationCanceledException, outside this try, and ends the method.
            try
            {
                await CheckForUpdateAsync(stoppingToken);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Update check failed.");
            }
        } while (await timer.WaitForNextTickAsync(stoppingToken));
    }

    /// <summary>
    /// OS-specific reconfiguration of the running service so it points at the new binary.
    /// The base implementation handles Windows only and only logs a warning on macOS and Linux.
    /// </summary>
    protected virtual async Task ReconfigureAndRestartAsync(string unzipPath, string version, CancellationToken cancellationToken)
    {
        // Any platform other than macOS and Linux takes the Windows path below.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            _log.Warn("Self-update reconfiguration is not implemented on this platform.");
            return;
        }

        // Windows: point the service at the new binary with sc.exe.
        var binPath = Path.Combine(unzipPath, $"{_winServiceName}.exe");
        _log.Info($"Reconfiguring service '{_winServiceName}' to use '{binPath}'.");

        // ArgumentList passes each item as a separate argument, so 'binPath=' and the path stay
        // two tokens as sc.exe expects, and a path with spaces needs no manual quoting.
        var startInfo = new System.Diagnostics.ProcessStartInfo
        {
            FileName = "sc.exe",
            ArgumentList = { "config", _winServiceName ?? string.Empty, "binPath=", binPath },
            UseShellExecute = false,
            CreateNoWindow = true
        };
        using (var scProcess = System.Diagnostics.Process.Start(startInfo)!)
        {
            // The token cancels only this wait; sc.exe itself keeps running.
            await scProcess.WaitForExitAsync(cancellationToken);
            // A non-zero exit is only logged, and the restart below is issued either way.
            if (scProcess.ExitCode != 0)
            {
                _log.Error($"Failed to reconfigure service '{_winServiceName}' (sc.exe exited with code {scProcess.ExitCode}).");
            }
            else
            {
                _log.Info($"Reconfigured service '{_winServiceName}' to use '{binPath}'.");
            }
        }

        // Single quotes in the service name are doubled, which is how PowerShell escapes them
        // inside a single-quoted string. The PowerShell process is not awaited, so the method
        // returns as soon as it launches.
        _log.Info("Restarting.");

        // Restart via PowerShell.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = "powershell",
            ArgumentList = { "-NoProfile", "-Command", $"Restart-Service -Name '{_winServiceName?.Replace("'", "''")}'" },
            UseShellExecute = false,
            CreateNoWindow = true
        });
    }

    /// <summary>
    /// Public, so it can also be called outside the timer loop. The download folder is reset before
    /// the manifest is read, so it is emptied even when no update is found.
    /// </summary>
    public async Task CheckForUpdateAsync(CancellationToken cancellationToken = default)
    {
        _log.Info($"Checking for updates. Current version '{_thisVersion}'. Manifest URI: '{_manifestUri}'.");

        // Clean up any leftover download dir.
        if (Directory.Exists(_toBeInstalledPath))
        {
            // The recursive delete removes packages left over from earlier checks.
            Directory.Delete(_toBeInstalledPath, recursive: true);
        }
        Directory.CreateDirectory(_toBeInstalledPath);

        using var client = new HttpClient();

        // A null manifest means there is nothing to install, and the check ends without any
        // notification.
        var remoteManifest = await base.GetAvailableUpdateAsync(cancellationToken);
        if (remoteManifest is null)
        {
            return;
        }

        // This version string names both the zip file and the extraction folder, so it has to be a
        // valid path segment.
        string remoteVersion = remoteManifest.Version;
        _log.Info($"Proceeding with update to remote version '{remoteVersion}'.");

        await NotifyAsync("Found update", $"Found update. Remote version: '{remoteVersion}', current version '{_thisVersion}'. Proceeding with update.", cancellationToken);

        string toBeInstalledFilePath = Path.Combine(_toBeInstalledPath, $"{remoteVersion}.zip");

        // Download into a fresh path.
        if (File.Exists(toBeInstalledFilePath))
        {
            File.Delete(toBeInstalledFilePath);
            _log.Info($"Deleted '{toBeInstalledFilePath}'.");
            // A short pause follows each delete before the path is written again.
            await Task.Delay(500, cancellationToken);
        }

        // OpenWrite does not truncate an existing file; the delete above ensures the package is
        // written into an empty file.
        using (var stream = File.OpenWrite(toBeInstalledFilePath))
        {
            // The package body is copied into the file as it arrives.
            var remoteStream = await client.GetStreamAsync(remoteManifest.PackageUri, cancellationToken);
            await remoteStream.CopyToAsync(stream, cancellationToken);
            _log.Info($"Downloaded new package in '{toBeInstalledFilePath}'.");
        }

        // Extract.
        string unzipPath = Path.Combine(_unzipPath, remoteVersion);

        // Extracting into an emptied folder means no files from an earlier extraction of the same
        // version can remain.
        if (Directory.Exists(unzipPath))
        {
            Directory.Delete(unzipPath, recursive: true);
            _log.Info($"Deleted '{unzipPath}'.");
            await Task.Delay(500, cancellationToken);
        }

        Directory.CreateDirectory(unzipPath);

        // ArchiveFactory detects the archive format from the file's contents rather than from its
        // .zip name.
        using (var archive = ArchiveFactory.OpenArchive(toBeInstalledFilePath))
        {
            // Directory entries are skipped because ExtractFullPath recreates their folders from
            // each file's own path; Overwrite lets a repeated entry replace the earlier file.
            foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
            {
                entry.WriteToDirectory(unzipPath, new ExtractionOptions
                {
                    ExtractFullPath = true,
                    Overwrite = true
                });
            }
        }

        _log.Info($"Package content extracted to '{unzipPath}'.");

        // This is the last notification; nothing is sent after reconfiguration or the restart.
        await NotifyAsync("Update extracted", $"Version '{remoteVersion}' has been extracted. Reconfiguring and restarting.", cancellationToken);

        // Reconfigure the service.
        await ReconfigureAndRestartAsync(unzipPath, remoteVersion, cancellationToken);
    }

    /// <summary>
    /// Deletes extracted folders older than the running version and keeps the running version's own
    /// folder and any newer ones.
    /// </summary>
    public void ConsolidateUpdate()
    {
        _log.Info($"Consolidating updates in '{_unzipPath}'. Current version '{_thisVersion}'.");

        // Only direct subfolders are examined; GetDirectories throws if the unzip path does not
        // exist, and that error reaches the caller.
        foreach (var dir in Directory.GetDirectories(_unzipPath))
        {
            // Consider only directories that end with a version number.
            if (System.Text.RegularExpressions.Regex.IsMatch(dir, @"\d{8}\.\d*$"))
            {
                // The regex matches the end of the full path, but only the last segment is parsed.
                // For example, .../12345678.5 yields 12345678.5, which is deleted when the running
                // version is 12345678.6. A segment with other characters before the digits still
                // matches the regex but makes Parse throw.
                var version = decimal.Parse(dir.Split(Path.DirectorySeparatorChar).Last(), CultureInfo.InvariantCulture);
                if (version < _thisVersion)
                {
                    Directory.Delete(dir, recursive: true);
                    _log.Info($"Deleted old version directory '{dir}'.");
                }
            }
        }

        _log.Info("Consolidation complete.");
    }
}
