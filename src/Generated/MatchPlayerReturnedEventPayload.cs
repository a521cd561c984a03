/*
 * An immutable JSON payload for a returning player. It holds a player id under "playerId" and a
 * "replacedComputer" flag, both set by the constructor or an init accessor, and Deconstruct hands
 * them back in constructor order.
 */
#nullable enable
using System.Text.Json.Serialization;
namespace Beldetro.Multiplayer.Generated;
public sealed record MatchPlayerReturnedEventPayload
{
    public MatchPlayerReturnedEventPayload(string PlayerId, bool ReplacedComputer)
    {
        this.PlayerId = PlayerId;
        this.ReplacedComputer = ReplacedComputer;
    }
    [JsonPropertyName("playerId")]
    public string PlayerId { get; init; }
    [JsonPropertyName("replacedComputer")]
    public bool ReplacedComputer { get; init; }
    public void Deconstruct(out string PlayerId, out bool ReplacedComputer)
    {
        PlayerId = this.PlayerId;
        ReplacedComputer = this.ReplacedComputer;
    }
}
