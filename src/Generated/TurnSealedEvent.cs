/*
 * Defines the match event for a sealed turn, pairing the turn number with the shared order-set
 * hash in its payload. The record fixes its event kind and maps every property to a JSON name.
 */
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>A turn has been sealed; payload carries the shared order-set hash.</summary>
public sealed record TurnSealedEvent : MatchEvent
{
    public TurnSealedEvent(int Seq, string MatchId, string CreatedAt, TurnSealedEventPayload Payload)
        : base(Seq, MatchId, CreatedAt, "turn.sealed") { this.Payload = Payload; }

    [JsonPropertyName("payload")]
    public TurnSealedEventPayload Payload { get; init; }

    /// <summary>
    /// Exposes the sequence, match id, timestamp and payload in constructor order; the fixed
    /// "turn.sealed" kind is not returned.
    /// </summary>
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out TurnSealedEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}

/// <summary>Payload for <c>turn.sealed</c>.</summary>
public sealed record TurnSealedEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("orderSetHash")] string OrderSetHash);
