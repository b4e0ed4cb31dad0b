/*
 * Holds the subject, body and summary text of an email.
 */
namespace OfficeTheGathering.Server.Models.EmailTemplates;

class BaseEmailContext
{
	public string Subject { get; set; }
	public string Body { get; set; }
	public string Summary { get; set; }
}
