using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Beldetro.Multiplayer.Generated;

namespace Beldetro.Multiplayer.Http;

/// <summary>
/// The service's error answer: the HTTP status, the error envelope's code, message and details,
/// and the <c>Retry-After</c> the answer carried.
/// </summary>
public sealed class MultiplayerApiException : Exception
{
    public MultiplayerApiException(HttpStatusCode statusCode, ErrorCode? code, string message, ErrorEnvelopeErrorDetails? details, TimeSpan? retryAfter)
        : base(message)
    {
        StatusCode = statusCode;
        Code = code;
        Details = details;
        RetryAfter = retryAfter;
    }

    public HttpStatusCode StatusCode { get; }

    /// <summary>Null when the body was no error envelope, as from a proxy in front of the service.</summary>
    public ErrorCode? Code { get; }

    public ErrorEnvelopeErrorDetails? Details { get; }

    public TimeSpan? RetryAfter { get; }

    /// <summary>True for an answer no retry changes: a 4xx other than 408 and 429. A 404 ends the
    /// stream; a 429, a 408 or a 503 is worth another try.</summary>
    public bool EndsTheStream => (int)StatusCode is >= 400 and < 500 and not 408 and not 429;

    /// <summary>The answer in a failure: the failure itself, or what it wraps, so a
    /// RetryExhaustedException whose last error was a 429 gives that 429.</summary>
    public static MultiplayerApiException? AnswerIn(Exception? failure) => failure switch
    {
        null => null,
        MultiplayerApiException answer => answer,
        _ => AnswerIn(failure.InnerException),
    };

    /// <summary>Reads a non-success response. A <c>Retry-After</c> given as a date counts from
    /// now: a date 30s ahead reads as 30s.</summary>
    internal static async Task<MultiplayerApiException> ReadAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(response);
        var retryAfter = response.Headers.RetryAfter switch
        {
            { Delta: { } delta } => delta,
            { Date: { } date } => date - DateTimeOffset.UtcNow,
            _ => (TimeSpan?)null,
        };
        ErrorEnvelope? envelope = null;
        try
        {
            envelope = await response.Content.ReadFromJsonAsync<ErrorEnvelope>(cancellationToken).ConfigureAwait(false);
        }
        catch (JsonException)
        {
            // Not an envelope: the status alone tells what happened.
        }

        return envelope?.Error is { } error
            ? new MultiplayerApiException(response.StatusCode, error.Code, error.Message, error.Details, retryAfter)
            : new MultiplayerApiException(response.StatusCode, null, $"{(int)response.StatusCode} {response.ReasonPhrase}", null, retryAfter);
    }
}
