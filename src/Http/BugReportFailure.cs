/*
 * A plain enum of bug report failure kinds, with no JSON mapping attributes.
 */
namespace Beldetro.Multiplayer.Http;

public enum BugReportFailure
{
    Unreachable,

    NotAccepted,

    TooMany,

    Refused,

    ServerError,
}
