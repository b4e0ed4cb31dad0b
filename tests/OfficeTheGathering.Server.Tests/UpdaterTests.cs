/*
 * Exercises the self-hosted updater against a manifest and a zip served from a temporary folder by
 * a throwaway web app. A manifest with the same version must download nothing. A newer one must be
 * extracted into a folder named after that version beside the program's folder, and an older
 * version folder there must be removed. A subclass that overrides ReconfigureAndRestartAsync must
 * receive the new version. The finally block stops the server and removes both the served folder
 * and the extracted version.
 */
using Cloud.Dralenex.Shared.Web.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using OfficeTheGathering.Server.Services;
using System.Globalization;
using System.IO.Compression;
using Xunit;

namespace OfficeTheGathering.Server.Tests;

public class UpdaterTests
{
	/// <summary>
	/// Builds UpdaterService from configuration that holds only the manifest address and the
	/// current version.
	/// </summary>
	static UpdaterService Updater(string manifestUri) => new(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
	{
		["UpdaterManifestUri"] = manifestUri,
		["Version"] = "20260905.1",
	}).Build());

	/// <summary>
	/// Overrides the restart step so the test records the version it is given instead of restarting
	/// anything.
	/// </summary>
	class ReconfiguredUpdater(string manifestUri, string unzipPath) : SelfHostedUpdaterServiceBase(manifestUri, 20260905.1m, "./Updates", unzipPath, "OfficeTheGathering.Server")
	{
		public string ReconfiguredVersion;

		protected override Task ReconfigureAndRestartAsync(string unzipPath, string version, CancellationToken cancellationToken)
		{
			ReconfiguredVersion = version;
			return Task.CompletedTask;
		}
	}

	[Fact]
	public async Task NewerVersionIsDownloadedAndExtractedBesideTheProgram()
	{
		// versions are written with a dot whatever the culture
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
		string served = Directory.CreateTempSubdirectory().FullName;
		string programParent = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, ".."));
		// The older folder is created beforehand so the test can check that the update removes it.
		string newer = Path.Combine(programParent, "20991231.1"), older = Path.Combine(programParent, "20200101.1");
		Directory.CreateDirectory(older);
		using (var zip = ZipFile.Open(Path.Combine(served, "package.zip"), ZipArchiveMode.Create))
		{
			// The zip holds one file under bin/, which the test later expects inside the new
			// version's folder.
			using var writer = new StreamWriter(zip.CreateEntry("bin/OfficeTheGathering.Server.txt").Open());
			writer.Write("new version");
		}

		// Port 0 lets the system pick a free port; the bound address is read back from Urls after
		// the start.
		var server = WebApplication.Create(["--urls", "http://127.0.0.1:0"]);
		server.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(served) });
		await server.StartAsync();
		string baseUri = server.Urls.First();
		try
		{
			File.WriteAllText(Path.Combine(served, "same.json"), "{\"Version\": \"20260905.1\", \"PackageUri\": \"" + baseUri + "/package.zip\"}");
			await Updater($"{baseUri}/same.json").CheckForUpdateAsync();
			// The manifest's version equals the configured one, so nothing is downloaded into
			// ./Updates.
			Assert.Empty(Directory.GetFiles("./Updates"));

			File.WriteAllText(Path.Combine(served, "newer.json"), "{\"Version\": \"20991231.1\", \"PackageUri\": \"" + baseUri + "/package.zip\"}");
			UpdaterService updater = Updater($"{baseUri}/newer.json");
			await updater.StartAsync(CancellationToken.None);
			string extracted = Path.Combine(newer, "bin", "OfficeTheGathering.Server.txt");
			// StartAsync returns while the update keeps running in the background. The loop polls
			// up to 100 × 100 ms = 10 s until the file is extracted and the older folder is gone.
			for (int i = 0; i < 100 && (!File.Exists(extracted) || Directory.Exists(older)); i++)
			{
				await Task.Delay(100);
			}
			await updater.StopAsync(CancellationToken.None);

			Assert.Equal("new version", File.ReadAllText(extracted));
			Assert.False(Directory.Exists(older));

			// The served folder is passed as the unzip path, and the check must hand "20991231.1"
			// to the override.
			var reconfigured = new ReconfiguredUpdater($"{baseUri}/newer.json", served);
			await reconfigured.CheckForUpdateAsync();
			Assert.Equal("20991231.1", reconfigured.ReconfiguredVersion);
		}
		finally
		{
			await server.StopAsync();
			Directory.Delete(served, true);
			if (Directory.Exists(newer))
			{
				Directory.Delete(newer, true);
			}
		}
	}
}
