/*
 * Models a cast takeover vote. The payload stores two player ids, PlayerId and VoterPlayerId, plus
 * a decision value of its own enum-like type. The event record nests that payload under the JSON
 * key "payload", next to the Seq, MatchId and CreatedAt values given to MatchEvent.
 */
#nullable enable
using System.Text.Json.Serialization;
namespace Beldetro.Multiplayer.Generated;
public sealed record MatchTakeoverVoteCastEventPayload
{
    /// <summary>
    /// The ids and decision are stored exactly as given, with no validation. How Decision appears
    /// in JSON is governed by its own type, not by this record.
    /// </summary>
    public MatchTakeoverVoteCastEventPayload(string PlayerId, string VoterPlayerId, MatchTakeoverVoteCastEventPayloadDecision Decision)
    {
        this.PlayerId = PlayerId;
        this.VoterPlayerId = VoterPlayerId;
        this.Decision = Decision;
    }
    [JsonPropertyName("playerId")]
    public string PlayerId { get; init; }
    [JsonPropertyName("voterPlayerId")]
    public string VoterPlayerId { get; init; }
    [JsonPropertyName("decision")]
    public MatchTakeoverVoteCastEventPayloadDecision Decision { get; init; }
    public void Deconstruct(out string PlayerId, out string VoterPlayerId, out MatchTakeoverVoteCastEventPayloadDecision Decision)
    {
        PlayerId = this.PlayerId;
        VoterPlayerId = this.VoterPlayerId;
        Decision = this.Decision;
    }
}
public sealed record MatchTakeoverVoteCastEvent : MatchEvent
{
    /// <summary>
    /// The literal "match.takeoverVoteCast" is passed to the base, so every instance supplies that
    /// same value regardless of caller input.
    /// </summary>
    public MatchTakeoverVoteCastEvent(int Seq, string MatchId, string CreatedAt, MatchTakeoverVoteCastEventPayload Payload) : base(Seq, MatchId, CreatedAt, "match.takeoverVoteCast")
    {
        this.Payload = Payload;
    }
    [JsonPropertyName("payload")]
    public MatchTakeoverVoteCastEventPayload Payload { get; init; }
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out MatchTakeoverVoteCastEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}
