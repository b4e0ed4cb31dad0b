/*
 * Administrator-only CRUD endpoints over stored Setting rows, with each operation delegated to
 * SettingsService.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Services;

namespace OfficeTheGathering.Server.Controllers;

[ApiController]
[Authorize(Roles = "administrator")]
[Route("api/settings")]
public class SettingsController : ControllerBase
{
    private readonly SettingsService _settingsService;

    public SettingsController(SettingsService _settingsService)
    {
        this._settingsService = _settingsService;
    }

    [HttpGet]
    public async Task<ActionResult<List<Setting>>> GetAll()
    {
        return await _settingsService.GetAllAsync();
    }

    [HttpGet("{id}")]
    public async Task<ActionResult<Setting>> GetById(string id)
    {
        return await _settingsService.GetByIdAsync(id);
    }

    /// <summary>
    /// This works on the untyped Setting, so StoredValue travels as the raw JSON text kept in the
    /// row and is not decoded through Setting&lt;T&gt;.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Setting>> Create(Setting setting)
    {
        return await _settingsService.CreateAsync(setting);
    }

    /// <summary>
    /// The route id is written onto the body so that the URL, not the payload, picks the setting to
    /// update.
    /// </summary>
    [HttpPut("{id}")]
    public async Task<ActionResult<Setting>> Update(string id, Setting setting)
    {
        setting.Id = id;
        return await _settingsService.UpdateAsync(setting);
    }

    /// <summary>
    /// Returns 200 once the service's delete completes.
    /// </summary>
    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(string id)
    {
        await _settingsService.DeleteAsync(id);
        return Ok();
    }
}
