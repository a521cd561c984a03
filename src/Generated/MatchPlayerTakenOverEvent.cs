/*
 * A one-field payload naming a player is paired with a MatchEvent record. The record carries that
 * payload under the JSON key "payload", beside the Seq, MatchId and CreatedAt values it forwards
 * to the base constructor. Deconstruct returns all four in constructor order.
 */
#nullable enable
using System.Text.Json.Serialization;
namespace Beldetro.Multiplayer.Generated;
public sealed record MatchPlayerTakenOverEventPayload
{
    public MatchPlayerTakenOverEventPayload(string PlayerId)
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
public sealed record MatchPlayerTakenOverEvent : MatchEvent
{
    /// <summary>
    /// The fourth base argument is the fixed literal "match.playerTakenOver", so every instance
    /// supplies the same value and callers cannot choose it.
    /// </summary>
    public MatchPlayerTakenOverEvent(int Seq, string MatchId, string CreatedAt, MatchPlayerTakenOverEventPayload Payload) : base(Seq, MatchId, CreatedAt, "match.playerTakenOver")
    {
        this.Payload = Payload;
    }
    [JsonPropertyName("payload")]
    public MatchPlayerTakenOverEventPayload Payload { get; init; }
    public void Deconstruct(out int Seq, out string MatchId, out string CreatedAt, out MatchPlayerTakenOverEventPayload Payload)
    {
        Seq = this.Seq;
        MatchId = this.MatchId;
        CreatedAt = this.CreatedAt;
        Payload = this.Payload;
    }
}
