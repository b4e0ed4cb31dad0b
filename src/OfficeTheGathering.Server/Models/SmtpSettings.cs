/*
 * Holds connection settings for one SMTP server, selected by Key or by the Default flag. SSL is on
 * unless it is turned off.
 */
namespace OfficeTheGathering.Server.Models;

public class SmtpSettings
{
	public string Key { get; set; }
	public string Host { get; set; }
	public bool Default { get; set; }
	public int Port { get; set; }
	public string Password { get; set; }
	public string Username { get; set; }
	public bool EnableSsl { get; set; } = true;
}
