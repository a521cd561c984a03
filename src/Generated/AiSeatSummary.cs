using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// One seat the computer holds, as offered to a player choosing a seat to take over: its slot, the
/// player who held it and the name it was shown under.
/// </summary>
public sealed record AiSeatSummary(
    [property: JsonPropertyName("slot")] int Slot,
    [property: JsonPropertyName("playerId")] string PlayerId,
    [property: JsonPropertyName("displayName")] string DisplayName);
