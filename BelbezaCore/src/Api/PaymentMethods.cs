/*
 * Defines the string ids a sale payment can carry and maps each one to a Portuguese display label.
 */
namespace Belbeza.Core.Api;

using System.Collections.Generic;

/// <summary>
/// Payment method ids accepted on a sale, with their display labels.
/// </summary>
public static class PaymentMethods
{
    public const string Cash = "cash";
    public const string Pix = "pix";
    public const string Debit = "debit";
    public const string CreditCard = "credit_card";
    public const string Credit = "credit";
    public const string Other = "other";

    /// <summary>
    /// All holds the five methods and excludes Other.
    /// </summary>
    public static readonly IReadOnlyList<string> All = [Cash, Pix, Debit, CreditCard, Credit];

    /// <summary>
    /// Bases is All followed by Other, so it holds six ids with Other last.
    /// </summary>
    public static readonly IReadOnlyList<string> Bases = [.. All, Other];

    /// <summary>
    /// An id not listed here is returned unchanged as its own label.
    /// </summary>
    public static string Label(string id) => id switch
    {
        Cash => "Dinheiro",
        Pix => "PIX",
        Debit => "Débito",
        CreditCard => "Crédito",
        Credit => "Fiado",
        Other => "Outros",
        _ => id,
    };
}
