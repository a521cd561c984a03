using System.Text.Json.Serialization;

#nullable enable

namespace Beldetro.Multiplayer.Generated;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "type")]
[JsonDerivedType(typeof(LobbyPlayerJoinedEvent), "lobby.playerJoined")]
[JsonDerivedType(typeof(LobbyPlayerLeftEvent), "lobby.playerLeft")]
[JsonDerivedType(typeof(LobbyPlayerUpdatedEvent), "lobby.playerUpdated")]
[JsonDerivedType(typeof(LobbyChatMessageEvent), "lobby.chatMessage")]
[JsonDerivedType(typeof(LobbyHostChangedEvent), "lobby.hostChanged")]
[JsonDerivedType(typeof(MatchStartedEvent), "match.started")]
[JsonDerivedType(typeof(MatchStatusChangedEvent), "match.statusChanged")]
[JsonDerivedType(typeof(MatchTakeoverVoteRequestedEvent), "match.takeoverVoteRequested")]
[JsonDerivedType(typeof(MatchTakeoverVoteCastEvent), "match.takeoverVoteCast")]
[JsonDerivedType(typeof(MatchTakeoverVoteCancelledEvent), "match.takeoverVoteCancelled")]
[JsonDerivedType(typeof(MatchPlayerTakenOverEvent), "match.playerTakenOver")]
[JsonDerivedType(typeof(MatchPlayerReturnedEvent), "match.playerReturned")]
[JsonDerivedType(typeof(MatchLatePlayerJoinedEvent), "match.latePlayerJoined")]
[JsonDerivedType(typeof(TurnOpenedEvent), "turn.opened")]
[JsonDerivedType(typeof(TurnDeadlineExtendedEvent), "turn.deadlineExtended")]
[JsonDerivedType(typeof(TurnReadinessEvent), "turn.readiness")]
[JsonDerivedType(typeof(TurnSealedEvent), "turn.sealed")]
[JsonDerivedType(typeof(TurnConfirmedEvent), "turn.confirmed")]
[JsonDerivedType(typeof(TurnDesyncedEvent), "turn.desynced")]
[JsonDerivedType(typeof(SnapshotAvailableEvent), "snapshot.available")]
public abstract record MatchEvent([property: JsonPropertyName("seq")] int Seq, [property: JsonPropertyName("matchId")] string MatchId, [property: JsonPropertyName("createdAt")] string CreatedAt, [property: JsonIgnore] string Type);

public sealed record LobbyPlayerJoinedEventPayload([property: JsonPropertyName("player")] PlayerView Player);

public sealed record LobbyPlayerJoinedEvent(int Seq, string MatchId, string CreatedAt, [property: JsonPropertyName("payload")] LobbyPlayerJoinedEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "lobby.playerJoined");

public sealed record LobbyPlayerLeftEventPayload([property: JsonPropertyName("playerId")] string PlayerId, [property: JsonPropertyName("reason")] LobbyPlayerLeftEventPayloadReason Reason);

public sealed record LobbyPlayerLeftEvent(int Seq, string MatchId, string CreatedAt, [property: JsonPropertyName("payload")] LobbyPlayerLeftEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "lobby.playerLeft");

public sealed record LobbyPlayerUpdatedEventPayload([property: JsonPropertyName("player")] PlayerView Player);

public sealed record LobbyPlayerUpdatedEvent(int Seq, string MatchId, string CreatedAt, [property: JsonPropertyName("payload")] LobbyPlayerUpdatedEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "lobby.playerUpdated");
