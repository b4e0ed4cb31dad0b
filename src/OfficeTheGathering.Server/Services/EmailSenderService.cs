/*
 * Sends game notification emails over SMTP unless the NoEmail setting is true. The public overload
 * turns an invitation into subject and body text and hands it to the private sender.
 */
using OfficeTheGathering.Server.Models;
using OfficeTheGathering.Server.Models.EmailTemplates;
using System.Net;
using System.Net.Mail;

namespace OfficeTheGathering.Server.Services;

public class EmailSenderService
{
	public const string NoEmailSettingKey = "NoEmail";

	SettingsService settingsService;
	IConfiguration configuration;

	public EmailSenderService(SettingsService _settingsService, IConfiguration _configuration)
	{
		this.settingsService = _settingsService;
		this.configuration = _configuration;
	}

	internal async Task SendAsync(string to, InviteToGame model)
	{
		await SendAsync(to, new BaseEmailContext
		{
			Subject = $"{model.InvitingUserDisplayName} ti invita a {model.GameDisplayName}",
			Summary = $"Invito alla partita {model.GameDisplayName}",
			Body = $"Ciao {model.InvitedUserDisplayName},\n\n{model.InvitingUserDisplayName} ti ha invitato alla partita \"{model.GameDisplayName}\" di Office The Gathering.\nEntra nel gioco per accettare o rifiutare l'invito.",
		});
	}

	async Task SendAsync(string to, BaseEmailContext email)
	{
		// With NoEmail set, the call returns without sending and without error.
		if (await settingsService.GetAsync<bool>(NoEmailSettingKey))
		{
			return;
		}

		// Uses the first configured SMTP entry marked Default, and First throws if none is. The
		// account's Username doubles as the From address.
		SmtpSettings smtpSettings = configuration.GetSection("SmtpSettings").Get<List<SmtpSettings>>().First(o => o.Default);

		using var client = new SmtpClient(smtpSettings.Host, smtpSettings.Port)
		{
			Credentials = new NetworkCredential(smtpSettings.Username, smtpSettings.Password),
			EnableSsl = smtpSettings.EnableSsl
		};
		await client.SendMailAsync(new MailMessage(smtpSettings.Username, to, email.Subject, email.Body));
	}
}
