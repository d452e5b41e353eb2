using System.Collections.Concurrent;
using System.Windows.Media;
using Belbeza.Core.Api;
using Belbeza.Core.Services;

namespace Belbeza.Desktop.Services;

/// <summary>
/// The product photos the lists show: the cloud gives each photo's address
/// (<c>POST /sync/product-thumbs</c>), and the picture is downloaded and kept once
/// (<see cref="PizzaArt.PhotoAsync"/>). The last one created is the one the
/// <see cref="Controls.ProductImage"/> controls use.
/// </summary>
public sealed class ProductThumbs
{
    private readonly ProductService _products;

    /// <summary>One address lookup per photo, shared by every image asking for it.</summary>
    private readonly ConcurrentDictionary<string, Task<string?>> _urls = new(StringComparer.Ordinal);

    public ProductThumbs(ProductService products)
    {
        _products = products;
        Current = this;
    }

    public static ProductThumbs? Current { get; private set; }

    /// <summary>The photo when it is already here, without waiting; null otherwise.</summary>
    public ImageSource? Cached(string? photoId) =>
        photoId is not null && _urls.TryGetValue(photoId, out var url)
            && url.IsCompletedSuccessfully && url.Result is { } u
            ? PizzaArt.CachedPhoto(u)
            : null;

    /// <summary>The product's photo; null when it has none or it could not be fetched.</summary>
    public async Task<ImageSource?> GetAsync(string productId, string photoId)
    {
        var lookup = _urls.GetOrAdd(photoId, _ => UrlAsync(productId));
        try
        {
            var url = await lookup.ConfigureAwait(true);
            return url is null ? null : await PizzaArt.PhotoAsync(url).ConfigureAwait(true);
        }
        catch (ApiException)
        {
            // Offline or refused: the lookup is dropped, so a later showing asks again.
            _urls.TryRemove(new KeyValuePair<string, Task<string?>>(photoId, lookup));
            return null;
        }
    }

    private async Task<string?> UrlAsync(string productId) =>
        (await _products.ThumbsAsync([productId]).ConfigureAwait(false))
            .FirstOrDefault(t => t.Id == productId)?.Url;
}
