using System.Net.Http;

namespace Beldetro.Multiplayer.Http;

public sealed record MultiplayerClientOptions(
    Uri BaseAddress,
    TimeSpan? RequestTimeout = null)
{
    public const long MaximumResponseBytes = 8 * 1024 * 1024;
    public static readonly TimeSpan DefaultRequestTimeout = TimeSpan.FromSeconds(15);
    public static readonly TimeSpan PooledConnectionLifetime = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Pooled connections are renewed every five minutes so DNS changes are picked up.
    /// </summary>
    public static HttpClient CreateHttpClient() =>
        CreateHttpClient(new SocketsHttpHandler
        {
            PooledConnectionLifetime = PooledConnectionLifetime
        });

    public static HttpClient CreateHttpClient(HttpMessageHandler handler) =>
        new(handler)
        {
            MaxResponseContentBufferSize = MaximumResponseBytes
        };

    internal TimeSpan EffectiveTimeout => RequestTimeout ?? DefaultRequestTimeout;

    /// <summary>
    /// BaseAddress with its path ending in a slash, worked out when read, so a with-expression that
    /// changes BaseAddress moves every route: http://host/api gives http://host/api/.
    /// </summary>
    internal Uri RootAddress => WithTrailingSlash(BaseAddress);

    internal static Uri WithTrailingSlash(Uri address) =>
        address.AbsolutePath.EndsWith('/')
            ? address
            : new Uri(address, address.AbsolutePath + "/");
}
