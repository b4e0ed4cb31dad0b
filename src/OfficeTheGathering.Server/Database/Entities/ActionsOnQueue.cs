/*
 * Queue actions a perk can apply to the messages of the current turn. Each Description attribute
 * holds the player-facing Italian text for its action.
 */
using System.ComponentModel;

namespace OfficeTheGathering.Server.Database.Entities;

public enum ActionsOnQueue
{
    /// <summary>
    /// None has an empty description and is the zero default that PerkType.ActionOnQueue takes when
    /// unset.
    /// </summary>
    [Description("")]
    None = 0,

    [Description("I messaggi di questo turno vengono inoltrati ad altri giocatori scelti a caso.")]
    ForwardToRandom = 1,

    [Description("I messaggi di questo turno vengono copiati ad altri giocatori scelti a caso.")]
    CopyToRandom = 2,

    [Description("Un messaggio di questo turno viene scambiato casualmente con uno di un altro giocatore, sempre del turno corrente.")]
    ExchangeOneWithRandom = 3,

    [Description("I messaggi di questo turno vengono copiati a tutti i giocatori.")]
    CopyToAll = 4,
}
