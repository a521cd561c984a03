using System.Net;
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace MultiplayerClient.Tests;

public class ConnectTests
{
    [Fact]
    public async Task OneHandshakeServesCallsMadeAtOnceAndEachDateMovesTheOffset()
    {
        var recorder = new Recorder();
        var client = await Server.Client(recorder);
        await Task.WhenAll(client.ListLobbies(), client.ListLobbies(), client.ListLobbies());
        Assert.Equal(["/handshake", "/matches", "/matches", "/matches"], recorder.Paths);
        Assert.InRange(client.ServerOffset, TimeSpan.FromSeconds(-2.5), TimeSpan.FromSeconds(0.5));

        // The handshake's Date reads 4s ahead and is taken wholesale; the next reads 20s and moves it a
        // quarter of the way, to 8s. A Date is whole seconds, and the server may stamp it up to a
        // second late, so each reading lands up to 2s short.
        var skewed = await Server.Client(new Recorder(TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(20)));
        await skewed.ListLobbies();
        Assert.InRange(skewed.ServerOffset, TimeSpan.FromSeconds(5.9), TimeSpan.FromSeconds(8.1));
    }

    [Fact]
    public async Task RoutesKeepTheBasePathAndEscapeWhatFillsThem()
    {
        var answering = new Answering(HttpStatusCode.OK, "{}");
        var moved = new MultiplayerClientOptions(new Uri("http://127.0.0.1:9/old")) with { BaseAddress = new Uri("http://127.0.0.1:9/api") };
        var client = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(answering), moved);
        await client.Snapshot("a b/c", 3);
        Assert.Equal(["/api/handshake", "/api/matches/a%20b%2Fc/snapshots/3"], answering.Uris.Select(u => u.AbsolutePath));
    }

    [Fact]
    public async Task AnswersBecomeApiExceptionsAndAVerdictIsNotRetried()
    {
        var recorder = new Recorder();
        var client = await Server.Client(recorder);
        var wrongCode = await Assert.ThrowsAsync<MultiplayerApiException>(() => client.JoinMatch(new JoinMatchRequest("NOSUCH00", "Zed")));
        Assert.Equal(HttpStatusCode.NotFound, wrongCode.StatusCode);
        Assert.Equal(ErrorCode.NotFound, wrongCode.Code);
        Assert.Single(recorder.Paths, "/matches/join");

        var created = await client.CreateMatch(new CreateMatchRequest(Server.Settings("Locked") with { Visibility = MatchVisibility.Private }, "Ann", "secret-word"));
        var stranger = await Server.Client();
        var wrongPassword = await Assert.ThrowsAsync<MultiplayerApiException>(() => stranger.JoinMatch(new JoinMatchRequest(created.JoinCode!, "Zed", "guess")));
        Assert.Equal(ErrorCode.Forbidden, wrongPassword.Code);
        var noToken = await Assert.ThrowsAsync<MultiplayerApiException>(() => stranger.GetMatch(created.Match!.Id));
        Assert.Equal(ErrorCode.Unauthorized, noToken.Code);
    }

    [Fact]
    public async Task AnAttemptPastTheTimeoutIsRetriedWhileTheCallersCancellationStaysACancellation()
    {
        var silent = new Silent();
        var client = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(silent), new MultiplayerClientOptions(new Uri("http://127.0.0.1:9/"), TimeSpan.FromMilliseconds(100)));

        // The first attempt times out at 0.1s and the next follows within a second; the caller gives up at 3s.
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(3));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.ListLobbies(cancel.Token));
        Assert.True(silent.Sent >= 2, $"{silent.Sent} attempts");
    }

    /// <summary>Holds every request until it is cancelled, counting each one.</summary>
    private sealed class Silent : HttpMessageHandler
    {
        private int _sent;

        public int Sent => _sent;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref _sent);
            await Task.Delay(Timeout.Infinite, cancellationToken);
            throw new InvalidOperationException("Never answered.");
        }
    }
}
