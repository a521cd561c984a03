/*
 * Walks a guest through the lobby against a running server. The host creates a match and finds it
 * listed, a second client joins by the listed join code and reads the match, then leaves. A fresh
 * client that carries only the old token rejoins the same slot.
 */
using Beldetro.Multiplayer.Generated;

namespace MultiplayerClient.Tests;

public class BrowseAndJoinTests
{
    [Fact]
    public async Task CreateListJoinByCodeGetLeaveAndRejoin()
    {
        var host = await Server.Client();
        var created = await host.CreateMatch(new CreateMatchRequest(Server.Settings("Harbour run"), "Ann"));
        Assert.True(created.Player!.IsHost);
        var listed = Assert.Single((await host.ListLobbies()).Matches, m => m.Id == created.Match!.Id);
        // Ann took slot 0 as the creator, so only the other slots are offered. This expects a
        // four-player limit from Server.Settings.
        Assert.Equal([1, 2, 3], listed.AvailableSlots);

        var guest = await Server.Client();
        var joined = await guest.JoinMatch(new JoinMatchRequest(listed.JoinCode, "Bo"));
        // The client keeps the token it was issued, so the following GetMatch goes out as Bo.
        Assert.Equal(guest.Token, joined.Token);
        var seen = await guest.GetMatch(listed.Id);
        Assert.Equal(joined.Player!.Id, seen.You);
        Assert.Equal(["Ann", "Bo"], seen.Match.Players.Select(p => p.DisplayName));

        await guest.LeaveMatch(listed.Id);
        // Players[1] is Bo. Leaving the lobby marks the seat Left rather than removing it from the
        // list.
        Assert.Equal(PlayerStatus.Left, (await host.GetMatch(listed.Id)).Match.Players[1].Status);

        // A restarted game keeps only the token.
        var restarted = await Server.Client();
        restarted.Token = joined.Token;
        var back = await restarted.RejoinMatch(listed.Id);
        Assert.Equal(PlayerStatus.Active, back.Player!.Status);
        Assert.Equal(joined.Player.Slot, back.Player.Slot);
    }
}
