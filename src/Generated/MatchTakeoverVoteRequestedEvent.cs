/*
 * Wraps a MatchTakeoverVoteRequestedEventPayload in a MatchEvent record that serialises it under
 * "payload". The fixed string "match.takeoverVoteRequested" is passed to the base.
 */
#nullable enable
using System.Text.Json.Serialization;
namespace Beldetro.Multiplayer.Generated;
public sealed record MatchTakeoverVoteRequestedEvent : MatchEvent
{
    public MatchTakeoverVoteRequestedEvent(int Seq, string MatchId, string CreatedAt, MatchTakeoverVoteRequestedEventPayload Payload) : base(Seq, MatchId, CreatedAt, "match.takeoverVoteRequested")
    {
        this.Payload = Payload;
    }
    [JsonPropertyName("payload")]
    public MatchTakeoverVoteRequestedEventPayload Payload { get; init; }
    /// <summary>
    /// Deconstruct returns Seq, MatchId, CreatedAt and then Payload, mirroring the constructor so a
    /// positional pattern unpacks the event.
    /// </summary>
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out MatchTakeoverVoteRequestedEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}
