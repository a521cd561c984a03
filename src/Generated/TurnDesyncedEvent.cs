/*
 * Defines the match event raised when participants diverge on the post-turn state hash. Its
 * payload holds each player's reported hash, the candidate hashes and a tie-breaker player id, all
 * mapped to JSON property names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>Participants diverged on the post-turn state hash.</summary>
public sealed record TurnDesyncedEvent : MatchEvent
{
    public TurnDesyncedEvent(int Seq, string MatchId, string CreatedAt, TurnDesyncedEventPayload Payload)
        : base(Seq, MatchId, CreatedAt, "turn.desynced") { this.Payload = Payload; }

    [JsonPropertyName("payload")]
    public TurnDesyncedEventPayload Payload { get; init; }

    /// <summary>
    /// Returns the four constructor values in constructor order and leaves out the fixed
    /// "turn.desynced" kind, so an instance can be taken apart positionally.
    /// </summary>
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out TurnDesyncedEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}

/// <summary>Payload for <c>turn.desynced</c>.</summary>
public sealed record TurnDesyncedEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("reports")] IReadOnlyList<TurnDesyncedEventPayloadReports> Reports,
    [property: JsonPropertyName("candidateStateHashes")] IReadOnlyList<string> CandidateStateHashes,
    [property: JsonPropertyName("tieBreakerPlayerId")] string TieBreakerPlayerId);

/// <summary>One participant's reported state hash.</summary>
public sealed record TurnDesyncedEventPayloadReports(
    [property: JsonPropertyName("playerId")] string PlayerId,
    [property: JsonPropertyName("stateHash")] string StateHash);
