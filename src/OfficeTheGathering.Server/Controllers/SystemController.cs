/*
 * Two light endpoints with no [Authorize] attribute: one reports the configured version and the
 * other only shows that the server answers.
 */
using Microsoft.AspNetCore.Mvc;

namespace OfficeTheGathering.Server.Controllers;

[ApiController]
[Route("api/system")]
public class SystemController : ControllerBase
{
    private readonly IConfiguration _configuration;

    public SystemController(IConfiguration _configuration)
    {
        this._configuration = _configuration;
    }

    [HttpGet("version")]
    public IActionResult Version()
    {
        // Reads the "Version" configuration key and sends it back as text/plain.
        return Content(_configuration["Version"], "text/plain");
    }

    [HttpGet("heartbeat")]
    public IActionResult Heartbeat()
    {
        return NoContent();
    }
}
