// A plain stand-in for the game's multiplayer server, which is not rebuilt here. It keeps every
// match in memory, answers each route in RouteTemplates from what it was sent, and keeps the log
// of events for what its routes did. It has no rules beyond what an answer needs.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Protocol;

namespace StandInServer;

/// <summary>Builds the stand-in; tests start it on http://127.0.0.1:0.</summary>
public static class StandIn
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var state = new State();
        app.Use(async (context, next) =>
        {
            try
            {
                await next(context);
            }
            catch (Refusal refusal)
            {
                context.Response.StatusCode = refusal.Status;
                var details = refusal.Reason is null ? null : new ErrorEnvelopeErrorDetails(refusal.Reason);
                await context.Response.WriteAsJsonAsync(new ErrorEnvelope(new ErrorEnvelopeError(refusal.Code, refusal.Message, details)));
            }
        });

        Map(app, RouteTemplates.Handshake, (HandshakeRequest hello) =>
        {
            if (hello.ProtocolVersion != MultiplayerProtocolVersion.Current)
            {
                throw new Refusal(400, ErrorCode.BadRequest, $"This server speaks protocol {MultiplayerProtocolVersion.Current}", "protocol_version");
            }
        });
        Map(app, RouteTemplates.ListLobbies, () => state.Locked(() => new LobbyList(
            state.Matches.Values.Where(m => m.Settings.Visibility == MatchVisibility.Public && m.Status is MatchStatus.Lobby or MatchStatus.Running)
                .Select(m => m.Listing()).ToList())));
        Map(app, RouteTemplates.CreateMatch, (CreateMatchRequest request) => state.Locked(() =>
        {
            var match = new Match(request.Settings, request.Password);
            state.Matches[match.Id] = match;
            return match.Membership(match.Seat(request.DisplayName, 0));
        }));
        Map(app, RouteTemplates.JoinMatch, (JoinMatchRequest request) => state.Locked(() =>
        {
            var match = state.ByCode(request.JoinCode, request.Password);
            var free = match.FreeSlots;
            if (match.Status != MatchStatus.Lobby || free.Count == 0)
            {
                throw new Refusal(409, ErrorCode.Conflict, "The lobby is closed or full");
            }

            return match.Membership(match.Seat(request.DisplayName, free[0]));
        }));
        Map(app, RouteTemplates.JoinRunningMatch, (JoinRunningMatchRequest request) => state.Locked(() =>
        {
            var match = state.ByCode(request.JoinCode, request.Password);
            var held = match.Seated.FirstOrDefault(s => s.Slot == request.Slot && s.Status == PlayerStatus.Computer);
            if (match.Status != MatchStatus.Running || held is null)
            {
                throw new Refusal(409, ErrorCode.Conflict, $"Slot {request.Slot} is not held by the computer in a running match");
            }

            match.Seats.Remove(held);
            var seat = match.Seat(request.DisplayName, request.Slot, quiet: true);
            match.Record((seq, id, at) => new MatchLatePlayerJoinedEvent(seq, id, at, new MatchLatePlayerJoinedEventPayload(seat.Id, seat.Slot)));
            return match.Membership(seat);
        }));
        Map(app, RouteTemplates.GetMatch, (string matchId, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
            new MatchDetail(match.View(), match.JoinCode, caller.Id)));
        Map(app, RouteTemplates.UpdateMatchSettings, (string matchId, MatchSettings settings, HttpContext context) => state.AsHost(matchId, context, (match, _) =>
        {
            match.Settings = settings;
            return match.View();
        }));
        Map(app, RouteTemplates.UpdatePlayerProfile, (string matchId, UpdatePlayerProfileRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            caller.DisplayName = request.DisplayName;
            caller.PortraitId = request.PortraitId;
            var player = match.Player(caller);
            match.Record((seq, id, at) => new LobbyPlayerUpdatedEvent(seq, id, at, new LobbyPlayerUpdatedEventPayload(player)));
            return player;
        }));
        Map(app, RouteTemplates.PostChatMessage, (string matchId, PostChatMessageRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
            match.Record((seq, id, at) => new LobbyChatMessageEvent(seq, id, at, new LobbyChatMessageEventPayload(caller.Id, request.Text)))));
        Map(app, RouteTemplates.StartMatch, (string matchId, HttpContext context) => state.AsHost(matchId, context, (match, _) =>
        {
            if (match.Status != MatchStatus.Lobby)
            {
                throw new Refusal(409, ErrorCode.Conflict, "The match has started already");
            }

            match.Status = MatchStatus.Running;
            match.Seed = Random.Shared.Next();
            var players = match.Seated.Select(match.Player).ToList();
            match.Record((seq, id, at) => new MatchStartedEvent(seq, id, at, new MatchStartedEventPayload(match.Seed.Value, players)));
            match.OpenTurn(1);
            return match.View();
        }));
        Map(app, RouteTemplates.LeaveMatch, (string matchId, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            // A running match keeps the seat: the computer plays it until someone takes it.
            caller.Status = match.Status == MatchStatus.Lobby ? PlayerStatus.Left : PlayerStatus.Computer;
            match.Record((seq, id, at) => new LobbyPlayerLeftEvent(seq, id, at, new LobbyPlayerLeftEventPayload(caller.Id, LobbyPlayerLeftEventPayloadReason.Left)));
        }));
        Map(app, RouteTemplates.RejoinMatch, (string matchId, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            if (caller.Status == PlayerStatus.Left && match.Seated.Any(s => s.Slot == caller.Slot && s != caller))
            {
                throw new Refusal(409, ErrorCode.Conflict, "The seat was taken");
            }

            var replacedComputer = caller.Status == PlayerStatus.Computer;
            caller.Status = PlayerStatus.Active;
            match.Record((seq, id, at) => new MatchPlayerReturnedEvent(seq, id, at, new MatchPlayerReturnedEventPayload(caller.Id, replacedComputer)));
            return match.Membership(caller);
        }));
        Map(app, RouteTemplates.KickPlayer, (string matchId, string playerId, HttpContext context) => state.AsHost(matchId, context, (match, _) =>
        {
            var target = match.Find(playerId);
            target.Status = PlayerStatus.Kicked;
            match.Record((seq, id, at) => new LobbyPlayerLeftEvent(seq, id, at, new LobbyPlayerLeftEventPayload(target.Id, LobbyPlayerLeftEventPayloadReason.Kicked)));
        }));
        Map(app, RouteTemplates.TakeoverVote, (string matchId, string playerId, TakeoverVoteRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            var target = match.Find(playerId);
            var decision = request.Decision == TakeoverVoteRequestDecision.Computer ? MatchTakeoverVoteCastEventPayloadDecision.Computer : MatchTakeoverVoteCastEventPayloadDecision.Wait;
            match.Record((seq, id, at) => new MatchTakeoverVoteCastEvent(seq, id, at, new MatchTakeoverVoteCastEventPayload(target.Id, caller.Id, decision)));
        }));
        Map(app, RouteTemplates.SubmitOrders, (string matchId, int turn, SubmitOrdersRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            var open = match.Turn(turn);
            if (open.Status != TurnStatus.Open)
            {
                throw new Refusal(409, ErrorCode.Conflict, $"Turn {turn} is {open.Status}");
            }

            var submission = new OwnSubmissionView(turn, request.Orders, request.Ready, Hash(JsonSerializer.SerializeToUtf8Bytes(request.Orders, JsonSerializerOptions.Web)));
            open.Orders[caller.Id] = submission;
            match.Record((seq, id, at) => new TurnReadinessEvent(seq, id, at, new TurnReadinessEventPayload(turn, caller.Id, request.Ready)));
            var seated = match.Seated.Where(s => s.Status == PlayerStatus.Active).ToList();
            if (seated.All(s => open.Orders.TryGetValue(s.Id, out var own) && own.Ready))
            {
                open.Status = TurnStatus.Sealed;
                open.SealedAt = Now();
                open.Sealed = seated.OrderBy(s => s.Slot).Select(s => new SealedPlayerOrders(s.Id, s.Slot, open.Orders[s.Id].Orders, open.Orders[s.Id].OrdersHash)).ToList();
                open.OrderSetHash = Hash(System.Text.Encoding.UTF8.GetBytes(string.Join('\n', open.Sealed.Select(p => p.OrdersHash))));
                match.Record((seq, id, at) => new TurnSealedEvent(seq, id, at, new TurnSealedEventPayload(turn, open.OrderSetHash)));
            }

            return submission;
        }));
        Map(app, RouteTemplates.OwnSubmission, (string matchId, int turn, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
            match.Turn(turn).Orders.TryGetValue(caller.Id, out var own) ? own : throw new Refusal(404, ErrorCode.NotFound, $"No orders for turn {turn}")));
        Map(app, RouteTemplates.SealedOrders, (string matchId, int turn, HttpContext context) => state.AsPlayer(matchId, context, (match, _) =>
        {
            var sealedTurn = match.Turn(turn);
            return sealedTurn.Sealed is { } players
                ? new SealedOrdersView(turn, sealedTurn.OrderSetHash!, players)
                : throw new Refusal(409, ErrorCode.Conflict, $"Turn {turn} is not sealed yet");
        }));
        Map(app, RouteTemplates.ReportTurn, (string matchId, int turn, ReportTurnRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            var played = match.Turn(turn);
            if (played.Status != TurnStatus.Sealed)
            {
                throw new Refusal(409, ErrorCode.Conflict, $"Turn {turn} is {played.Status}");
            }

            played.Reports[caller.Id] = request.StateHash;
            if (played.Sealed!.Any(p => !played.Reports.ContainsKey(p.PlayerId)))
            {
                return;
            }

            var hashes = played.Reports.Values.Distinct().ToList();
            if (hashes.Count == 1)
            {
                played.Status = TurnStatus.Confirmed;
                match.Record((seq, id, at) => new TurnConfirmedEvent(seq, id, at, new TurnConfirmedEventPayload(turn, hashes[0])));
                match.OpenTurn(turn + 1);
                return;
            }

            played.Status = TurnStatus.Desynced;
            match.Status = MatchStatus.Desynced;
            var reports = played.Reports.Select(r => new TurnDesyncedEventPayloadReports(r.Key, r.Value)).ToList();
            match.Record((seq, id, at) => new TurnDesyncedEvent(seq, id, at, new TurnDesyncedEventPayload(turn, reports, hashes, match.HostPlayerId)));
        }));
        Map(app, RouteTemplates.UploadSnapshot, (string matchId, UploadSnapshotRequest request, HttpContext context) => state.AsPlayer(matchId, context, (match, caller) =>
        {
            var snapshot = new SnapshotView(request.Turn, request.FormatVersion, request.ProtocolVersion ?? MultiplayerProtocolVersion.Current,
                request.SessionVersion ?? 1, request.StateHash, caller.Id, Now(), request.Body);
            match.Snapshots[request.Turn] = snapshot;
            match.Record((seq, id, at) => new SnapshotAvailableEvent(seq, id, at, new SnapshotAvailableEventPayload(snapshot.Turn, snapshot.FormatVersion, snapshot.StateHash, caller.Id)));
            return snapshot;
        }));
        Map(app, RouteTemplates.LatestSnapshot, (string matchId, HttpContext context) => state.AsPlayer(matchId, context, (match, _) =>
            match.Snapshots.Count > 0 ? match.Snapshots[match.Snapshots.Keys.Max()] : throw new Refusal(404, ErrorCode.NotFound, "No snapshot yet")));
        Map(app, RouteTemplates.Snapshot, (string matchId, int turn, HttpContext context) => state.AsPlayer(matchId, context, (match, _) =>
            match.Snapshots.TryGetValue(turn, out var snapshot) ? snapshot : throw new Refusal(404, ErrorCode.NotFound, $"No snapshot of turn {turn}")));
        Map(app, RouteTemplates.ListEvents, (string matchId, int? after, HttpContext context) => state.AsPlayer(matchId, context, (match, _) =>
            new ListEventsResponse(match.Events.Skip(after ?? 0).Take(WireLimits.EventsPageSize).ToList())));
        Map(app, RouteTemplates.StreamEvents, async (string matchId, int? after, HttpContext context) =>
        {
            var seen = after ?? 0;
            var match = state.AsPlayer(matchId, context, (match, _) => match);
            context.Response.ContentType = "text/event-stream";
            while (!context.RequestAborted.IsCancellationRequested)
            {
                var (fresh, changed) = state.Locked(() => (match.Events.Skip(seen).ToList(), match.Changed.Task));
                foreach (var item in fresh)
                {
                    await context.Response.WriteAsync($"id: {item.Seq}\ndata: {JsonSerializer.Serialize(item, JsonSerializerOptions.Web)}\n\n");
                    seen = item.Seq;
                }

                await context.Response.Body.FlushAsync();
                await changed.WaitAsync(context.RequestAborted).ContinueWith(_ => { }, TaskScheduler.Default);
            }
        });
        Map(app, RouteTemplates.SubmitBugReport, (SubmitBugReportRequest report) => state.Locked(() =>
        {
            var receipt = new BugReportReceipt($"br-{state.BugReports.Count + 1}", Now(), report.State is null ? BugReportReceiptStateStored.NotSent : BugReportReceiptStateStored.Stored);
            state.BugReports.Add((receipt, report));
            return receipt;
        }));
        return app;
    }

    /// <summary>Maps a RouteTemplates constant: "GET /matches/:matchId" serves GET /matches/{matchId}.</summary>
    private static void Map(WebApplication app, string route, Delegate handler)
    {
        var space = route.IndexOf(' ');
        app.MapMethods(Regex.Replace(route[(space + 1)..], ":(\\w+)", "{$1}"), [route[..space]], handler);
    }

    internal static string Now() => DateTimeOffset.UtcNow.ToString("O");

    private static string Hash(byte[] bytes) => Convert.ToHexStringLower(SHA256.HashData(bytes));
}

/// <summary>An answer in the error envelope, thrown by a route and written by the middleware.</summary>
internal sealed class Refusal(int status, ErrorCode code, string message, string? reason = null) : Exception(message)
{
    public int Status => status;
    public ErrorCode Code => code;
    public string? Reason => reason;
}

/// <summary>Everything the stand-in holds, behind one lock.</summary>
internal sealed class State
{
    private readonly Lock _gate = new();
    public Dictionary<string, Match> Matches { get; } = [];
    public List<(BugReportReceipt Receipt, SubmitBugReportRequest Report)> BugReports { get; } = [];

    public T Locked<T>(Func<T> answer)
    {
        lock (_gate)
        {
            return answer();
        }
    }

    public Match ByCode(string joinCode, string? password)
    {
        var match = Matches.Values.FirstOrDefault(m => m.JoinCode == joinCode) ?? throw new Refusal(404, ErrorCode.NotFound, "No match has that join code");
        return match.Password is null || match.Password == password ? match : throw new Refusal(403, ErrorCode.Forbidden, "Wrong password");
    }

    /// <summary>Runs a route as the player whose bearer token the request carries.</summary>
    public T AsPlayer<T>(string matchId, HttpContext context, Func<Match, Seat, T> answer) => Locked(() =>
    {
        var match = Matches.GetValueOrDefault(matchId) ?? throw new Refusal(404, ErrorCode.NotFound, $"No match {matchId}");
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.Ordinal))
        {
            throw new Refusal(401, ErrorCode.Unauthorized, "A player token is needed");
        }

        var caller = match.Seats.FirstOrDefault(s => s.Token == header["Bearer ".Length..]);
        return caller is null || caller.Status == PlayerStatus.Kicked
            ? throw new Refusal(403, ErrorCode.Forbidden, "Not a player of this match")
            : answer(match, caller);
    });

    public void AsPlayer(string matchId, HttpContext context, Action<Match, Seat> answer) =>
        AsPlayer(matchId, context, (match, caller) => { answer(match, caller); return 0; });

    public T AsHost<T>(string matchId, HttpContext context, Func<Match, Seat, T> answer) =>
        AsPlayer(matchId, context, (match, caller) => caller.Id == match.HostPlayerId ? answer(match, caller) : throw new Refusal(403, ErrorCode.Forbidden, "Only the host may do that"));

    public void AsHost(string matchId, HttpContext context, Action<Match, Seat> answer) =>
        AsHost(matchId, context, (match, caller) => { answer(match, caller); return 0; });
}

internal sealed class Seat
{
    public required string Id { get; init; }
    public required string Token { get; init; }
    public required int Slot { get; init; }
    public required string DisplayName { get; set; }
    public int PortraitId { get; set; }
    public PlayerStatus Status { get; set; } = PlayerStatus.Active;
}

internal sealed class TurnState(int number, string openedAt, string deadlineAt)
{
    public TurnStatus Status { get; set; } = TurnStatus.Open;
    public string? SealedAt { get; set; }
    public string? OrderSetHash { get; set; }
    public Dictionary<string, OwnSubmissionView> Orders { get; } = [];
    public List<SealedPlayerOrders>? Sealed { get; set; }
    public Dictionary<string, string> Reports { get; } = [];

    public TurnView View() => new(number, Status, openedAt, deadlineAt, SealedAt, OrderSetHash,
        Orders.Where(o => o.Value.Ready).Select(o => o.Key).ToList(), Reports.Keys.ToList());
}

internal sealed class Match(MatchSettings settings, string? password)
{
    private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string JoinCode { get; } = new(Random.Shared.GetItems<char>(CodeLetters, WireLimits.JoinCodeLength));
    public string? Password => password;
    public MatchSettings Settings { get; set; } = settings;
    public MatchStatus Status { get; set; } = MatchStatus.Lobby;
    public string HostPlayerId { get; set; } = "";
    public int? Seed { get; set; }
    public int CurrentTurn { get; private set; }
    public string CreatedAt { get; } = StandIn.Now();
    public List<Seat> Seats { get; } = [];
    public List<MatchEvent> Events { get; } = [];
    public Dictionary<int, TurnState> Turns { get; } = [];
    public Dictionary<int, SnapshotView> Snapshots { get; } = [];

    /// <summary>Completed and replaced on every event, so a stream waits for the next one.</summary>
    public TaskCompletionSource Changed { get; private set; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>Players who hold a seat: not those who left the lobby or were kicked.</summary>
    public IEnumerable<Seat> Seated => Seats.Where(s => s.Status is not (PlayerStatus.Left or PlayerStatus.Kicked));

    /// <summary>Slots no seated player holds: of four, with Ann in 0, [1, 2, 3].</summary>
    public List<int> FreeSlots => Enumerable.Range(0, Settings.MaxPlayers).Except(Seated.Select(s => s.Slot)).ToList();

    public Seat Seat(string displayName, int slot, bool quiet = false)
    {
        var seat = new Seat { Id = "p-" + Guid.NewGuid().ToString("N")[..10], Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)), Slot = slot, DisplayName = displayName };
        Seats.Add(seat);
        // The first seat, taken when the match is made, is the host's.
        if (HostPlayerId == "")
        {
            HostPlayerId = seat.Id;
        }

        if (!quiet)
        {
            Record((seq, id, at) => new LobbyPlayerJoinedEvent(seq, id, at, new LobbyPlayerJoinedEventPayload(Player(seat))));
        }

        return seat;
    }

    public Seat Find(string playerId) =>
        Seats.FirstOrDefault(s => s.Id == playerId) ?? throw new Refusal(404, ErrorCode.NotFound, $"No player {playerId} in this match");

    public TurnState Turn(int number) =>
        Turns.GetValueOrDefault(number) ?? throw new Refusal(404, ErrorCode.NotFound, $"No turn {number}");

    public void OpenTurn(int number)
    {
        var opened = DateTimeOffset.UtcNow;
        var deadline = opened.AddSeconds(Settings.TurnTimerSeconds).ToString("O");
        Turns[number] = new TurnState(number, opened.ToString("O"), deadline);
        CurrentTurn = number;
        Record((seq, id, at) => new TurnOpenedEvent(seq, id, at, new TurnOpenedEventPayload(number, deadline)));
    }

    public void Record(Func<int, string, string, MatchEvent> make)
    {
        Events.Add(make(Events.Count + 1, Id, StandIn.Now()));
        var changed = Changed;
        Changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        changed.SetResult();
    }

    public PlayerView Player(Seat seat) => new(seat.Id, seat.Slot, seat.DisplayName, seat.PortraitId, seat.Status, seat.Id == HostPlayerId);

    public MatchView View() => new(Id, MultiplayerProtocolVersion.Current, 1, Status, Settings, HostPlayerId, Seed, CurrentTurn,
        Seats.Select(Player).ToList(), Turns.GetValueOrDefault(CurrentTurn)?.View(), Turns.GetValueOrDefault(CurrentTurn - 1)?.View(), Events.Count, CreatedAt);

    public MembershipView Membership(Seat seat) => new(View(), Player(seat), seat.Token, JoinCode);

    public LobbyListing Listing()
    {
        var computer = Seated.Where(s => s.Status == PlayerStatus.Computer).OrderBy(s => s.Slot).ToList();
        var slots = Status == MatchStatus.Lobby
            ? FreeSlots
            : computer.Select(s => s.Slot).ToList();
        var host = Seats.FirstOrDefault(s => s.Id == HostPlayerId);
        return new LobbyListing(Id, JoinCode, Settings.Name, host?.DisplayName ?? "", Seated.Count(), Settings.MaxPlayers, Password is not null, Status, 1, Settings,
            slots, computer.Select(s => new AiSeatSummary(s.Slot, s.Id, s.DisplayName)).ToList(), CreatedAt);
    }
}
