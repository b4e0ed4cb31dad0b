/*
 * Base for persisted rows: a 20-character Nanoid key, nullable creation and update stamps, and an
 * IsDeleted soft-delete flag, each of these columns except Id indexed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using NanoidDotNet;
namespace OfficeTheGathering.Server.Database
{
    [Index(nameof(IsDeleted))]
    [Index(nameof(CreatedAt))]
    [Index(nameof(CreatedById))]
    [Index(nameof(UpdatedAt))]
    [Index(nameof(UpdatedById))]
    public abstract class BaseEntity
    {
        [Key]
        [MaxLength(20)]
        public string Id { get; set; }
        [MaxLength(100)]
        public string? CreatedById { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        [MaxLength(100)]
        public string? UpdatedById { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }

        public bool IsDeleted { get; set; }

        public BaseEntity()
        {
            // Id is still null here, so this always generates one; object initializers, such as
            // the seed rows, then overwrite it.
            Id ??= Nanoid.Generate(size: 20);
        }
    }
}
