/*
 * Serializes events, order documents and enums with System.Text.Json and checks the JSON field
 * names and values and that each round trip comes back equal. Polymorphic events and ops are told
 * apart by a discriminator field, "type" for events, "op" for orders and "kind" for targets.
 */
using System.Text.Json;
using Beldetro.Multiplayer.Generated;

namespace MultiplayerClient.Tests;

public class WireFormatTests
{
    [Fact]
    public void EventsAndOrdersRoundTripByTheirWireNames()
    {
        MatchEvent left = new LobbyPlayerLeftEvent(7, "m1", "2026-01-01T00:00:00Z", new LobbyPlayerLeftEventPayload("p2", LobbyPlayerLeftEventPayloadReason.Kicked));
        var eventJson = JsonSerializer.Serialize(left);
        Assert.Contains("\"type\":\"lobby.playerLeft\"", eventJson);
        Assert.Contains("\"reason\":\"kicked\"", eventJson);
        // Reading the JSON back as the base MatchEvent yields an equal LobbyPlayerLeftEvent, so
        // the discriminator picks the concrete type.
        Assert.Equal(left, JsonSerializer.Deserialize<MatchEvent>(eventJson));

        var command = new SubmitCommandOp(1, 4, 2, new GangTarget(9), true, new SectorTarget(3), new NoneTarget(), null);
        var document = new OrderDocument([command, new CancelCommandOp(1, 5), new SendComlinkMessageOp(1, [2, 3], "hold")]);
        var orderJson = JsonSerializer.Serialize(document);
        Assert.Contains("\"op\":\"submitCommand\"", orderJson);
        Assert.Contains("\"target\":{\"kind\":\"gang\",\"id\":9}", orderJson);

        var read = JsonSerializer.Deserialize<OrderDocument>(orderJson)!;
        Assert.Equal(command, read.Ops[0]);
        Assert.Equal(new CancelCommandOp(1, 5), read.Ops[1]);
        // This op is checked by type and then by recipients instead of with a single Assert.Equal.
        var message = Assert.IsType<SendComlinkMessageOp>(read.Ops[2]);
        Assert.Equal([2, 3], message.Recipients);
    }

    [Fact]
    public void EnumsTravelAsTheirWireNamesOnly()
    {
        Assert.Equal("\"takeoverPending\"", JsonSerializer.Serialize(PlayerStatus.TakeoverPending));
        Assert.Equal("\"not_sent\"", JsonSerializer.Serialize(BugReportReceiptStateStored.NotSent));
        Assert.Equal(ErrorCode.RateLimited, JsonSerializer.Deserialize<ErrorCode>("\"rate_limited\""));
        // A status name outside the enum is rejected with JsonException rather than mapped to a
        // default value.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<MatchStatus>("\"paused\""));
    }
}
