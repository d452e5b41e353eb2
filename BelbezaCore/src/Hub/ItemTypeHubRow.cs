/*
 * Item kinds for hub rows; an unset value defaults to Simple.
 */
namespace Belbeza.Core.Hub;

public enum ItemTypeHubRow
{
    Simple = 0,
    Kit,
    Variant,
}
