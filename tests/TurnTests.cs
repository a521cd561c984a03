/*
 * Walks a running two-player match through one turn: submitting orders, sealing them once both
 * players are ready, and confirming or desyncing from the state hashes each reports. Snapshots
 * uploaded by the host are read back by the guest, newest or by turn number. The order of calls
 * matters, since sealing and confirmation depend on what both players have sent.
 */
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace MultiplayerClient.Tests;

public class TurnTests
{
    [Fact]
    public async Task BothPlayersOrdersAreSealedTogetherThenAgreeingReportsOpenTheNextTurn()
    {
        var (host, guest, guesting) = await Server.Lobby("Orders", start: true);
        var id = guesting.Match!.Id;
        var hostOrders = new OrderDocument([new SubmitCommandOp(0, 1, 3, new SectorTarget(12), false, new ItemTarget(4), null, null), new QueueHireOp(0, 8, 12)]);
        var guestOrders = new OrderDocument([new SnubHireOfferOp(1, 5), new MarkComlinkReadOp(1, 2), new DismissNotificationOp(1)]);

        // Ready false stores a draft; a later submit with Ready true replaces it.
        var draft = await host.SubmitOrders(id, 1, new SubmitOrdersRequest(hostOrders, Ready: false));
        Assert.False(draft.Ready);
        await host.SubmitOrders(id, 1, new SubmitOrdersRequest(hostOrders, Ready: true));
        // Sealed orders stay hidden while any player is not ready, so reading them is a Conflict.
        var notYet = await Assert.ThrowsAsync<MultiplayerApiException>(() => host.SealedOrders(id, 1));
        Assert.Equal(ErrorCode.Conflict, notYet.Code);
        var guestOwn = await guest.SubmitOrders(id, 1, new SubmitOrdersRequest(guestOrders, Ready: true));
        var readBack = await guest.OwnSubmission(id, 1);
        Assert.Equal(guestOrders.Ops, readBack.Orders.Ops);
        // The read-back reports the same ready flag and orders hash that the guest's own submit
        // returned.
        Assert.Equal((true, guestOwn.OrdersHash), (readBack.Ready, readBack.OrdersHash));

        var sealedSet = await guest.SealedOrders(id, 1);
        // Sealed orders list the host first and the guest second, each with its full op list.
        Assert.Equal([hostOrders.Ops, guestOrders.Ops], sealedSet.Players.Select(p => p.Orders.Ops));
        Assert.Equal(guestOwn.OrdersHash, sealedSet.Players[1].OrdersHash);
        // The hash over the whole order set matches the one carried by the TurnSealedEvent.
        Assert.Equal(sealedSet.OrderSetHash, (await host.ListEvents(id)).OfType<TurnSealedEvent>().Single().Payload.OrderSetHash);

        await host.ReportTurn(id, 1, new ReportTurnRequest("state-a"));
        await guest.ReportTurn(id, 1, new ReportTurnRequest("state-a"));
        var next = (await host.GetMatch(id)).Match;
        // Matching reports from both players confirm turn 1 and advance CurrentTurn to 2.
        Assert.Equal((2, TurnStatus.Confirmed), (next.CurrentTurn, next.PreviousTurn!.Status));
        Assert.Equal("state-a", (await host.ListEvents(id)).OfType<TurnConfirmedEvent>().Single().Payload.StateHash);
    }

    [Fact]
    public async Task DisagreeingReportsDesyncTheTurn()
    {
        var (host, guest, guesting) = await Server.Lobby("Desync", start: true);
        var id = guesting.Match!.Id;
        // An empty order document is enough to reach sealing; only the differing reports matter
        // here.
        var none = new OrderDocument([]);
        await host.SubmitOrders(id, 1, new SubmitOrdersRequest(none, true));
        await guest.SubmitOrders(id, 1, new SubmitOrdersRequest(none, true));
        await host.ReportTurn(id, 1, new ReportTurnRequest("state-a"));
        await guest.ReportTurn(id, 1, new ReportTurnRequest("state-b"));

        var desynced = (await guest.ListEvents(id)).OfType<TurnDesyncedEvent>().Single().Payload;
        // Both candidate hashes are kept, in the order the players reported them.
        Assert.Equal(["state-a", "state-b"], desynced.CandidateStateHashes);
        Assert.Equal(MatchStatus.Desynced, (await host.GetMatch(id)).Match.Status);
    }

    [Fact]
    public async Task SnapshotsAreReadBackNewestOrByTurn()
    {
        var (host, guest, guesting) = await Server.Lobby("Snapshots", start: true);
        var id = guesting.Match!.Id;
        var seats = new List<AiSeatSummary>();
        await host.UploadSnapshot(id, new UploadSnapshotRequest(1, 3, null, null, "h1", Convert.ToBase64String([1, 2, 3]), seats));
        var second = await host.UploadSnapshot(id, new UploadSnapshotRequest(2, 3, null, null, "h2", Convert.ToBase64String([4, 5]), seats));

        // Clearing Body on both sides compares every other snapshot field, so the latest snapshot
        // is the one for turn 2.
        Assert.Equal(second with { Body = "" }, await guest.LatestSnapshot(id) with { Body = "" });
        Assert.Equal([1, 2, 3], Convert.FromBase64String((await guest.Snapshot(id, 1)).Body));
        // Each upload raises one SnapshotAvailableEvent, in upload order.
        Assert.Equal([1, 2], (await guest.ListEvents(id)).OfType<SnapshotAvailableEvent>().Select(e => e.Payload.Turn));
        // Turn 9 was never uploaded, so it is NotFound.
        var never = await Assert.ThrowsAsync<MultiplayerApiException>(() => guest.Snapshot(id, 9));
        Assert.Equal(ErrorCode.NotFound, never.Code);
    }
}
