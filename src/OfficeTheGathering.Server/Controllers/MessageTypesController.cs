/*
 * Create, read, update and delete endpoints for message types. Each one forwards its input to
 * MessageTypesService and adds no checks of its own.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Services;

namespace OfficeTheGathering.Server.Controllers;

/// <summary>
/// Roles = "administrator" limits every action to callers who hold that role claim, and other
/// authenticated users are refused.
/// </summary>
[ApiController]
[Authorize(Roles = "administrator")]
[Route("api/message-types")]
public class MessageTypesController : ControllerBase
{
    private readonly MessageTypesService _messageTypesService;

    public MessageTypesController(MessageTypesService _messageTypesService)
    {
        this._messageTypesService = _messageTypesService;
    }

    [HttpGet]
    public async Task<ActionResult<List<MessageType>>> GetAll()
    {
        return await _messageTypesService.GetAllAsync();
    }

    [HttpGet("{id}")]
    public async Task<ActionResult<MessageType>> GetById(string id)
    {
        return await _messageTypesService.GetByIdAsync(id);
    }

    [HttpPost]
    public async Task<ActionResult<MessageType>> Create(MessageType messageType)
    {
        return await _messageTypesService.CreateAsync(messageType);
    }

    /// <summary>
    /// The route id overwrites any Id in the body, so the URL, not the payload, decides which
    /// record is updated.
    /// </summary>
    [HttpPut("{id}")]
    public async Task<ActionResult<MessageType>> Update(string id, MessageType messageType)
    {
        messageType.Id = id;
        return await _messageTypesService.UpdateAsync(messageType);
    }

    /// <summary>
    /// Answers 200 with no body once the service call returns.
    /// </summary>
    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(string id)
    {
        await _messageTypesService.DeleteAsync(id);
        return Ok();
    }
}
