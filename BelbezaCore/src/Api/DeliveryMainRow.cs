using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    // Entrega do combo de pizza (combo_delivery_main + combo_delivery): avisos LIVRES, com categorias livres
    // (nomes operacionais arbitrários — inclusive emojis) e itens de categoria livre sortidos a cada pedido.
    public record DeliveryCategoryRow(int ComboDelivery, int IdPromotion, string Catg, string? Type, string? Message, int Qty);
    /// <summary>
    /// Expires is null for a row with no end and is then omitted. The flag-like members are ints,
    /// not bools.
    /// </summary>
    public record DeliveryMainRow(int IdPromotion, string? Message, DateTime Starts, DateTime? Expires,
        int Smart, int Once, int OnCheckout, int Client, int Sale, int Kind, int Freequency,
        int Highest, decimal FixedPrice, string? Reference, int Number, string? Title,
        string? Url, string? Customer);
    /// <summary>
    /// All flags are always written.
    /// </summary>
    public record DeliveryCheckoutConfig(bool Enable, bool PrintAll, bool PrintPrice, bool PrintImage, bool MergeTotal);
    // Bridge consultar/confirmar (assets 3.2): o motor novo (Tablet/motor) calcula a promoção do combo
    // de pizza de parts vs. a expected do app — mesmo algoritmo do orçamento comum (HostBelbeza set).
    public record DeliveryComboConsultarSql(string? MsgErro, int PartsInLibrary, int Promotion, string? Title, string? Sorteio);
    /// <summary>
    /// ObservationEntrega is a nested ObservationRef; its optional Description and Price are
    /// omitted when null.
    /// </summary>
    public record DeliveryComboConfirmarSql(string? MsgErro, int PartsInLibrary, int Promotion, string? Title,
        string? Sorteio, ObservationRef ObservationEntrega);
}
