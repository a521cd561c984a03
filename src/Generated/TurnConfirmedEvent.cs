/*
 * Defines the match event for a confirmed turn. The record fixes its event kind when it is built
 * and carries a payload of the turn number and the agreed state hash, with each property mapped to
 * a JSON name.
 */
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>A turn has been confirmed; carries the agreed state hash.</summary>
public sealed record TurnConfirmedEvent : MatchEvent
{
    /// <summary>
    /// Passes the literal "turn.confirmed" to the base, so callers supply only the sequence, match
    /// id, timestamp and payload.
    /// </summary>
    public TurnConfirmedEvent(int Seq, string MatchId, string CreatedAt, TurnConfirmedEventPayload Payload)
        : base(Seq, MatchId, CreatedAt, "turn.confirmed") { this.Payload = Payload; }

    [JsonPropertyName("payload")]
    public TurnConfirmedEventPayload Payload { get; init; }

    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out TurnConfirmedEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}

/// <summary>Payload for <c>turn.confirmed</c>.</summary>
public sealed record TurnConfirmedEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("stateHash")] string StateHash);
