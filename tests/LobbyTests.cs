/*
 * Drives a lobby through one shared server session and checks each change both in the direct
 * response and again through GetMatch, ListEvents or ListLobbies. Every test starts from
 * Server.Lobby, which yields a host client, a guest client and the guest's join result, whose
 * Match.Id and Player.Id are reused in later calls. Rejections surface as MultiplayerApiException,
 * and the tests pin the ErrorCode each one carries.
 */
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;
using Beldetro.Multiplayer.Session;

namespace MultiplayerClient.Tests;

public class LobbyTests
{
    [Fact]
    public async Task TheHostRunsTheLobbyAndEachChangeIsSeenBack()
    {
        // Without start: true the match is still a lobby here, so settings, profile and chat can
        // change before StartMatch.
        var (host, guest, guesting) = await Server.Lobby("Dockside");
        var id = guesting.Match!.Id;
        var renamed = await host.UpdateMatchSettings(id, Server.Settings("Dockside at night", 3));
        Assert.Equal(3, renamed.Settings.MaxPlayers);
        var profile = await guest.UpdatePlayerProfile(id, new UpdatePlayerProfileRequest("Bo the Bold", 7));
        Assert.Equal(7, profile.PortraitId);
        await guest.PostChatMessage(id, new PostChatMessageRequest("ready when you are"));

        // Starting moves the match to Running and opens its first turn in one step, as the Turn
        // checks below show.
        var started = await host.StartMatch(id);
        Assert.Equal(MatchStatus.Running, started.Status);
        Assert.Equal(TurnStatus.Open, started.Turn!.Status);
        await host.KickPlayer(id, guesting.Player!.Id);

        var detail = await host.GetMatch(id);
        Assert.Equal("Dockside at night", detail.Match.Settings.Name);
        // Index 1 is the guest; a kick leaves the player in the list with status Kicked rather
        // than removing them.
        Assert.Equal(PlayerStatus.Kicked, detail.Match.Players[1].Status);
        // Each lobby action must have produced exactly one event of its type, which is why
        // Single() is used on every filter.
        var events = await host.ListEvents(id);
        Assert.Equal("Bo the Bold", events.OfType<LobbyPlayerUpdatedEvent>().Single().Payload.Player.DisplayName);
        Assert.Equal("ready when you are", events.OfType<LobbyChatMessageEvent>().Single().Payload.Text);
        Assert.Equal(started.Seed, events.OfType<MatchStartedEvent>().Single().Payload.Seed);
        // Turn numbering starts at 1, matching the turn that StartMatch opened.
        Assert.Equal(1, events.OfType<TurnOpenedEvent>().Single().Payload.Turn);
        Assert.Equal(LobbyPlayerLeftEventPayloadReason.Kicked, events.OfType<LobbyPlayerLeftEvent>().Single().Payload.Reason);

        // Once kicked, the guest is refused as Forbidden even on a read of the match.
        var kicked = await Assert.ThrowsAsync<MultiplayerApiException>(() => guest.GetMatch(id));
        Assert.Equal(ErrorCode.Forbidden, kicked.Code);
    }

    [Fact]
    public async Task APlayerTakesAnOfferedComputerSeatOfARunningMatch()
    {
        var (host, guest, guesting) = await Server.Lobby("Late shift", start: true);
        var id = guesting.Match!.Id;
        // In a running match the departing guest's seat stays on offer instead of being removed.
        await guest.LeaveMatch(id);

        var listing = (await host.ListLobbies()).Matches.Single(m => m.Id == id);
        Assert.Equal([1], listing.AvailableSlots);
        // The offered seat keeps slot 1 and the departed guest's player id, so a newcomer inherits
        // that seat.
        Assert.Equal(new AiSeatSummary(1, guesting.Player!.Id, "Guest"), Assert.Single(listing.AvailableSeatSummaries));

        var late = await Server.Client();
        var seated = await late.JoinRunningMatch(new JoinRunningMatchRequest(listing.JoinCode, listing.AvailableSlots[0], "Cy"));
        // The token in the join response equals the token the new client already holds.
        Assert.Equal(late.Token, seated.Token);
        Assert.Equal((1, PlayerStatus.Active), (seated.Player!.Slot, seated.Player.Status));
        var joinedEvent = (await late.ListEvents(id)).OfType<MatchLatePlayerJoinedEvent>().Single();
        Assert.Equal(seated.Player.Id, joinedEvent.Payload.PlayerId);

        // The same join code and slot a second time is a Conflict, because slot 1 is now Active.
        var taken = await Assert.ThrowsAsync<MultiplayerApiException>(() => late.JoinRunningMatch(new JoinRunningMatchRequest(listing.JoinCode, 1, "Di")));
        Assert.Equal(ErrorCode.Conflict, taken.Code);
    }

    [Fact]
    public async Task TakeoverVotesTravelAsTheCallersChoice()
    {
        var (host, guest, guesting) = await Server.Lobby("Vote", start: true);
        var id = guesting.Match!.Id;
        // The first argument is the player being voted on; the voter is never passed.
        await host.TakeoverVote(id, guesting.Player!.Id, TakeoverChoice.Computer);
        await guest.TakeoverVote(id, guesting.Match.HostPlayerId, TakeoverChoice.Wait);

        // The event records VoterPlayerId as whoever made the call, so the two votes come back
        // with subject and voter swapped.
        var votes = (await host.ListEvents(id)).OfType<MatchTakeoverVoteCastEvent>().Select(e => (e.Payload.PlayerId, e.Payload.VoterPlayerId, e.Payload.Decision));
        Assert.Equal([
            (guesting.Player.Id, guesting.Match.HostPlayerId, MatchTakeoverVoteCastEventPayloadDecision.Computer),
            (guesting.Match.HostPlayerId, guesting.Player.Id, MatchTakeoverVoteCastEventPayloadDecision.Wait)], votes);

        // Voting on an id that is not in the match is refused as NotFound.
        var unknown = await Assert.ThrowsAsync<MultiplayerApiException>(() => host.TakeoverVote(id, "p-nobody", TakeoverChoice.Wait));
        Assert.Equal(ErrorCode.NotFound, unknown.Code);
    }
}
