/*
 * Turn-readiness event record with an explicit constructor, an init property and a Deconstruct
 * method. Together these give it the same construction and deconstruction shape as the positional
 * match event records.
 */
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>A player participant has declared whether current-turn commands remain pending.</summary>
public sealed record TurnReadinessEvent : MatchEvent
{
    /// <summary>
    /// The base call fixes the event type to turn.readiness.
    /// </summary>
    public TurnReadinessEvent(int Seq, string MatchId, string CreatedAt, TurnReadinessEventPayload Payload)
        : base(Seq, MatchId, CreatedAt, "turn.readiness") { this.Payload = Payload; }

    [JsonPropertyName("payload")]
    public TurnReadinessEventPayload Payload { get; init; }

    /// <summary>
    /// Outputs values in constructor order, so positional patterns work.
    /// </summary>
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out TurnReadinessEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}
