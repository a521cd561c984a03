/*
 * Checks how the client reads a match's event log and how it reports bugs. Paging and the
 * server-sent event stream are tested on the lobby from Server.Lobby. A handler cuts the first
 * stream after one read, to show that the client reopens the stream after the last sequence number
 * it yielded. Bug reports are checked three ways: for a receipt from the live server, for a port
 * that nothing listens on, and, through Answering, for the failure kind read from each HTTP
 * status.
 */
using System.Net;
using System.Net.Sockets;
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace MultiplayerClient.Tests;

public class EventsAndBugReportTests
{
    /// <summary>
    /// One report shared by every test. Its State is null here, which the receipt test relies on
    /// for a NotSent receipt before it adds a state with a with-expression.
    /// </summary>
    private static readonly SubmitBugReportRequest Report = new("The harbour froze", new BugReportBuild("1.4.2", "linux-x64"), null, null);

    [Fact]
    public async Task APageFollowsASeqAndTheStreamYieldsEventsPostedWhileOpen()
    {
        var (host, _, guesting) = await Server.Lobby("Events");
        var id = guesting.Match!.Id;
        // afterSeq leaves out the given seq, so the page starts at 2. That the page holds only seq
        // 2 shows that the lobby had logged two events at this point.
        var page = await host.ListEvents(id, afterSeq: 1);
        Assert.Equal([2], page.Select(e => e.Seq));
        Assert.IsType<LobbyPlayerJoinedEvent>(page[0]);

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        await using var stream = host.StreamEvents(id, afterSeq: 2, timeout.Token).GetAsyncEnumerator(timeout.Token);
        // The first read is started before the chats are posted. Because the stream begins after
        // seq 2, the first item it yields must be the first chat, seq 3, whether it arrives live
        // or on reopening.
        var next = stream.MoveNextAsync();
        await host.PostChatMessage(id, new PostChatMessageRequest("one"));
        await host.PostChatMessage(id, new PostChatMessageRequest("two"));
        Assert.True(await next);
        Assert.Equal((3, "one"), (stream.Current.Seq, ((LobbyChatMessageEvent)stream.Current).Payload.Text));
        // The second chat follows from the same enumerator as seq 4.
        Assert.True(await stream.MoveNextAsync());
        Assert.Equal(4, stream.Current.Seq);
    }

    [Fact]
    public async Task ADroppedStreamResumesAfterTheLastSeqItYielded()
    {
        var dropper = new DropFirstStream();
        var (host, _, guesting) = await Server.Lobby("Drop");
        var id = guesting.Match!.Id;
        // Only the watcher's client goes through the dropper, and it borrows the host's token so
        // the server lets it read the stream. The host posts through its own untouched client, so
        // the post is never cut.
        var watcher = await Server.Client(dropper);
        watcher.Token = host.Token;

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        var seqs = new List<int>();
        await foreach (var item in watcher.StreamEvents(id, 0, timeout.Token))
        {
            seqs.Add(item.Seq);
            // A chat is posted once two events are yielded, so that a third event exists to be
            // read after the reconnect.
            if (seqs.Count == 2)
            {
                await host.PostChatMessage(id, new PostChatMessageRequest("after the drop"));
            }

            if (seqs.Count == 3)
            {
                break;
            }
        }

        // Reopened after whatever the first read held, with nothing yielded twice or skipped.
        Assert.Equal([1, 2, 3], seqs);
        // Two stream requests were made: the cut one and the reopened one. The reopened query is
        // not the starting one, so the client asked from a later seq.
        Assert.Equal(2, dropper.Queries.Count);
        Assert.NotEqual("?after=0", dropper.Queries[1]);
    }

    [Fact]
    public async Task ABugReportGetsAReceipt()
    {
        var client = await Server.Client();
        var plain = await client.SubmitBugReport(Report);
        // No state went with this report, so the receipt says that nothing was stored.
        Assert.Equal(BugReportReceiptStateStored.NotSent, plain.Receipt!.StateStored);
        var withState = await client.SubmitBugReport(Report with { State = new BugReportState(BugReportCodec.None, 2, 3, "abc", true, "AAAA") });
        Assert.Equal(BugReportReceiptStateStored.Stored, withState.Receipt!.StateStored);
        Assert.NotEqual(plain.Receipt.Id, withState.Receipt.Id);
    }

    [Fact]
    public async Task ABugReportNobodyAnswersIsUnreachable()
    {
        // Binding port 0 lets the system pick a free port. Stopping the listener at once leaves a
        // port with nothing listening, so the connection is refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var client = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(), new MultiplayerClientOptions(new Uri($"http://127.0.0.1:{port}")));
        // A refused connection is expected back as a result carrying Unreachable, not as a thrown
        // exception.
        Assert.Equal(new BugReportResult(null, BugReportFailure.Unreachable), await client.SubmitBugReport(Report));
    }

    [Theory]
    [InlineData(HttpStatusCode.TooManyRequests, BugReportFailure.TooMany)]
    [InlineData(HttpStatusCode.Forbidden, BugReportFailure.Refused)]
    [InlineData(HttpStatusCode.RequestEntityTooLarge, BugReportFailure.NotAccepted)]
    [InlineData(HttpStatusCode.BadGateway, BugReportFailure.ServerError)]
    public async Task AnAnsweredBugReportFailureIsReadFromItsStatus(HttpStatusCode status, BugReportFailure expected)
    {
        // The body is HTML, not the error envelope, so the failure kind has to be read from the
        // status code alone.
        var answering = new Answering(status, "<html>busy</html>");
        var client = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(answering), new MultiplayerClientOptions(new Uri("http://127.0.0.1:9/")));
        Assert.Equal(new BugReportResult(null, expected), await client.SubmitBugReport(Report));
        // Exactly one request is expected for each of these statuses, so none of them is retried.
        Assert.Single(answering.Uris);
    }

    /// <summary>Cuts the first event stream after its first read, as a dropped connection does.</summary>
    private sealed class DropFirstStream() : DelegatingHandler(new SocketsHttpHandler())
    {
        public List<string> Queries { get; } = [];

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            // Only requests to the stream path are recorded, and only the first one's body is
            // wrapped, so the reconnect is served normally.
            if (request.RequestUri!.AbsolutePath.EndsWith("/stream", StringComparison.Ordinal))
            {
                Queries.Add(request.RequestUri.Query);
                if (Queries.Count == 1)
                {
                    // The content is swapped for a OneRead stream, which passes one read through
                    // and then fails as a cut connection would.
                    response.Content = new StreamContent(new OneRead(await response.Content.ReadAsStreamAsync(cancellationToken)));
                }
            }

            return response;
        }
    }

    /// <summary>
    /// Lets exactly one ReadAsync through to the inner stream. Every later read throws IOException,
    /// however much data the first read returned.
    /// </summary>
    private sealed class OneRead(Stream inner) : Stream
    {
        private bool _read;

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            if (_read)
            {
                throw new IOException("The connection dropped.");
            }

            _read = true;
            return await inner.ReadAsync(buffer, cancellationToken);
        }

        /// <summary>
        /// The blocking Read goes through ReadAsync, so both read paths share the one-read flag.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
