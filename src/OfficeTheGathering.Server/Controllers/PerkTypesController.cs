/*
 * Administrator-only CRUD endpoints for perk types. Every action forwards its input to
 * PerkTypesService and returns what the service yields.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Services;

namespace OfficeTheGathering.Server.Controllers;

[ApiController]
[Authorize(Roles = "administrator")]
[Route("api/perk-types")]
public class PerkTypesController : ControllerBase
{
    /// <summary>
    /// All persistence goes through this service, and the controller keeps no state of its own.
    /// </summary>
    private readonly PerkTypesService _perkTypesService;

    public PerkTypesController(PerkTypesService _perkTypesService)
    {
        this._perkTypesService = _perkTypesService;
    }

    [HttpGet]
    public async Task<ActionResult<List<PerkType>>> GetAll()
    {
        return await _perkTypesService.GetAllAsync();
    }

    [HttpGet("{id}")]
    public async Task<ActionResult<PerkType>> GetById(string id)
    {
        return await _perkTypesService.GetByIdAsync(id);
    }

    /// <summary>
    /// The posted entity reaches the service exactly as it was bound, and any Id it carries is not
    /// cleared here.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<PerkType>> Create(PerkType perkType)
    {
        return await _perkTypesService.CreateAsync(perkType);
    }

    /// <summary>
    /// The route id is copied onto the body before saving, so the URL picks the perk type whatever
    /// Id the client sent.
    /// </summary>
    [HttpPut("{id}")]
    public async Task<ActionResult<PerkType>> Update(string id, PerkType perkType)
    {
        perkType.Id = id;
        return await _perkTypesService.UpdateAsync(perkType);
    }

    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(string id)
    {
        await _perkTypesService.DeleteAsync(id);
        return Ok();
    }
}
