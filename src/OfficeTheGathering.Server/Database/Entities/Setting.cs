/*
 * Keyed setting rows with an optional expiration. Setting<T> reads and writes StoredValue as the
 * JSON form of a typed value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("Settings")]
public class Setting : BaseEntity
{
    [Required]
    [MaxLength(200)]
    public string Key { get; set; }

    public string StoredValue { get; set; }

    public DateTimeOffset? Expiration { get; set; }
}

public class Setting<T> : Setting
{
    public T Value
    {
        get => string.IsNullOrEmpty(StoredValue) ? default : JsonSerializer.Deserialize<T>(StoredValue);
        // A null or default value sets StoredValue to null. So Setting<int> given 0 stores null,
        // and the getter's default branch reads it back as 0.
        set => StoredValue = value?.Equals(default(T)) ?? true ? null : JsonSerializer.Serialize(value);
    }
}
