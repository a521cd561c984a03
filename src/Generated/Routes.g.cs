namespace Beldetro.Multiplayer.Generated;

public static class RouteTemplates
{
    public const string Handshake = "POST /handshake";
    public const string ListLobbies = "GET /matches";
    public const string CreateMatch = "POST /matches";
    public const string JoinMatch = "POST /matches/join";
    public const string JoinRunningMatch = "POST /matches/join-running";
    public const string GetMatch = "GET /matches/:matchId";
    public const string UpdateMatchSettings = "PUT /matches/:matchId/settings";
    public const string UpdatePlayerProfile = "PUT /matches/:matchId/profile";
    public const string PostChatMessage = "POST /matches/:matchId/chat";
    public const string StartMatch = "POST /matches/:matchId/start";
    public const string LeaveMatch = "POST /matches/:matchId/leave";
    public const string RejoinMatch = "POST /matches/:matchId/rejoin";
    public const string KickPlayer = "POST /matches/:matchId/players/:playerId/kick";
    public const string TakeoverVote = "POST /matches/:matchId/players/:playerId/takeover-vote";
    public const string SubmitOrders = "PUT /matches/:matchId/turns/:turn/orders";
    public const string OwnSubmission = "GET /matches/:matchId/turns/:turn/orders/mine";
    public const string SealedOrders = "GET /matches/:matchId/turns/:turn/orders";
    public const string ReportTurn = "POST /matches/:matchId/turns/:turn/report";
    public const string UploadSnapshot = "POST /matches/:matchId/snapshots";
    public const string LatestSnapshot = "GET /matches/:matchId/snapshots/latest";
    public const string Snapshot = "GET /matches/:matchId/snapshots/:turn";
    public const string ListEvents = "GET /matches/:matchId/events";
    public const string StreamEvents = "GET /matches/:matchId/stream";
    public const string SubmitBugReport = "POST /bug-reports";

    public static IReadOnlyList<string> All { get; } = new[] {
        Handshake, ListLobbies, CreateMatch, JoinMatch, JoinRunningMatch, GetMatch, UpdateMatchSettings, UpdatePlayerProfile,
        PostChatMessage, StartMatch, LeaveMatch, RejoinMatch, KickPlayer, TakeoverVote, SubmitOrders, OwnSubmission, SealedOrders,
        ReportTurn, UploadSnapshot, LatestSnapshot, Snapshot, ListEvents, StreamEvents, SubmitBugReport
    };
}
