/*
 * Runs the self-hosted updater from the base class as a background task under the host's lifetime.
 * Configuration supplies the manifest URI and the current version. Updates go to "./Updates", and
 * the install directory is the parent of the app's base directory.
 */
using Cloud.Dralenex.Shared.Web.Services;

using Microsoft.Extensions.Hosting;

using NLog;

using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http.Json;
using System.Threading;

namespace OfficeTheGathering.Server.Services
{
	internal class UpdaterService : SelfHostedUpdaterServiceBase, IHostedService
	{
		private CancellationTokenSource _stoppingCts;
		private Task _executingTask;

		/// <summary>
		/// Version is parsed with the invariant culture, so "1.5" reads as 1.5 on any locale. A
		/// missing or non-numeric value throws here, at construction.
		/// </summary>
		public UpdaterService(IConfiguration configuration) : base(configuration["UpdaterManifestUri"],
			decimal.Parse(configuration["Version"], CultureInfo.InvariantCulture), "./Updates", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..")), "OfficeTheGathering.Server")
		{

		}

		public Task StartAsync(CancellationToken cancellationToken)
		{
			_stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

			// The updater loop is started but not awaited, so host startup goes on while it runs.
			_executingTask = base.ExecuteAsync(_stoppingCts.Token);

			return Task.CompletedTask;
		}

		public async Task StopAsync(CancellationToken cancellationToken)
		{
			if (_executingTask == null)
			{
				return;
			}

			try
			{
				// Cancels the linked token to ask the loop to stop.
				_stoppingCts.Cancel();
			}
			finally
			{
				// Task.Delay with an infinite timeout finishes only when the host's token is
				// cancelled. The wait therefore ends when the loop stops or when the host stops
				// waiting, whichever comes first.
				await Task.WhenAny(_executingTask, Task.Delay(Timeout.Infinite, cancellationToken));
			}
		}
	}
}
