/*
 * Catalog entry for a perk: name, description, cost, quantity, and the effect fields for queue
 * action, delay, multiplier and success chance. EffectsSummary turns those effect fields into
 * display text in Italian, builds it on first read and caches it in a private field.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Text;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("PerkTypes")]
[DebuggerDisplay("PerkType {DisplayName} ({Id})")]
public class PerkType : BaseEntity
{
    [Required]
    [MaxLength(100)]
    public string DisplayName { get; set; }

    [Required]
    [MaxLength(1000)]
    public string Description { get; set; }

    /// <summary>
    /// Cache for EffectsSummary; an empty value means the text has not been built yet.
    /// </summary>
    private string _effectsSummary;
    public string EffectsSummary
    {
        get
        {
            // A perk whose fields produce no text (None, no delay, multiplier 1, 100% chance)
            // leaves the cache empty, so this branch runs again on every read.
            if (string.IsNullOrEmpty(_effectsSummary))
            {
                var summary = new StringBuilder();

                summary.Append(ActionOnQueue switch
                {
                    ActionsOnQueue.CopyToRandom => "I messaggi di questo turno vengono copiati ad altri giocatori scelti a caso.",
                    ActionsOnQueue.CopyToAll => "I messaggi di questo turno vengono copiati a tutti i giocatori.",
                    ActionsOnQueue.ForwardToRandom => "I messaggi di questo turno vengono inoltrati ad altri giocatori scelti a caso.",
                    ActionsOnQueue.ExchangeOneWithRandom => "Un messaggio di questo turno viene scambiato con un altro giocatore a caso.",
                    _ => string.Empty,
                });

                if (DelayOnQueue > 0)
                {
                    summary.Append(" Viene applicato un ritardo di ").Append(DelayOnQueue).Append(DelayOnQueue > 1 ? " turni." : " turno.");
                }

                // EffectsMultiplier is a double, so values strictly between 0 and 1, such as 0.5,
                // add no sentence.
                if (EffectsMultiplier > 1)
                {
                    summary.Append(" Tutti gli effetti sono moltiplicati per ").Append(EffectsMultiplier).Append('.');
                }

                if (EffectsMultiplier == 0)
                {
                    summary.Append(" Tutti gli effetti sono annullati.");
                }

                if (SuccessChance < 100)
                {
                    summary.Append(" Ha successo circa il ").Append(SuccessChance).Append("% delle volte.");
                }

                // Trim removes the leading space when ActionOnQueue is None. For example,
                // CopyToRandom with DelayOnQueue 2, EffectsMultiplier 3 and SuccessChance 50 gives
                // the copy sentence followed by the two-turn delay, times-3 and about-50%
                // sentences.
                _effectsSummary = summary.ToString().Trim();
            }

            return _effectsSummary;
        }
    }

    [Required]
    public int Cost { get; set; }

    [Required]
    public int Quantity { get; set; }

    [Required]
    public ActionsOnQueue ActionOnQueue { get; set; }

    [Required]
    public int DelayOnQueue { get; set; }

    [Required]
    public double EffectsMultiplier { get; set; } = 1;

    [Required]
    public int SuccessChance { get; set; } = 100;
}
