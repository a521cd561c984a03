/*
 * Defines the JSON shape for a cancelled takeover vote. A payload record holds only a player id,
 * and a MatchEvent-derived record nests that payload under "payload", alongside the Seq, MatchId
 * and CreatedAt values it passes to its base.
 */
#nullable enable
using System.Text.Json.Serialization;
namespace Beldetro.Multiplayer.Generated;
public sealed record MatchTakeoverVoteCancelledEventPayload
{
    public MatchTakeoverVoteCancelledEventPayload(string PlayerId)
    {
        this.PlayerId = PlayerId;
    }
    [JsonPropertyName("playerId")]
    public string PlayerId { get; init; }
    public void Deconstruct(out string PlayerId)
    {
        PlayerId = this.PlayerId;
    }
}
public sealed record MatchTakeoverVoteCancelledEvent : MatchEvent
{
    /// <summary>
    /// The base always receives "match.takeoverVoteCancelled" here instead of a caller-supplied
    /// value.
    /// </summary>
    public MatchTakeoverVoteCancelledEvent(int Seq, string MatchId, string CreatedAt, MatchTakeoverVoteCancelledEventPayload Payload) : base(Seq, MatchId, CreatedAt, "match.takeoverVoteCancelled")
    {
        this.Payload = Payload;
    }
    [JsonPropertyName("payload")]
    public MatchTakeoverVoteCancelledEventPayload Payload { get; init; }
    /// <summary>
    /// Deconstruct yields the three base values, then the payload, matching the constructor order
    /// so positional patterns mirror construction.
    /// </summary>
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out MatchTakeoverVoteCancelledEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}
