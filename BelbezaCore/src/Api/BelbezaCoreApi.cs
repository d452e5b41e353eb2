/*
 * Defines request and settings shapes for the API layer, plus a source-generated System.Text.Json
 * context, BelbezaJson, that serializes them along with the other listed payload types. Each class
 * takes every value through one public constructor and exposes it as an init-only property. The
 * serializer can therefore bind incoming JSON members to constructor parameters by name,
 * case-insensitively, while code can still override single values with an object initializer. The
 * context uses web defaults: property names become camelCase, numbers may arrive as strings, and
 * null values are left out when writing. A type must appear in the context's attribute list before
 * it can be serialized through it.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Features;
using Belbeza.Core.Billing;
using Belbeza.Core.Bridge;
using Belbeza.Core.Data;
using Belbeza.Core.Devices;
using System.Net.Http.Headers;

namespace Belbeza.Core.Api;

/// <summary>
/// Four flags and an optional code carried as one group; when written through BelbezaJson,
/// CfopVendaVarejista is left out entirely while it is null.
/// </summary>
public sealed class ScaleCompanySettings
{
    /// <summary>
    /// Parameter names must match the property names except for case, because the serializer pairs
    /// each parameter with a property by name when deserializing; renaming only one side makes
    /// deserialization through the context fail.
    /// </summary>
    public ScaleCompanySettings(
        bool pesarProdutoPorKg,
        bool escolherEmbalagemParaPesar,
        bool atualizarPrecoPorPesoImportado,
        bool escolherUnidadeSeUsarPeso,
        string? cfopVendaVarejista)
    {
        PesarProdutoPorKg = pesarProdutoPorKg;
        EscolherEmbalagemParaPesar = escolherEmbalagemParaPesar;
        AtualizarPrecoPorPesoImportado = atualizarPrecoPorPesoImportado;
        EscolherUnidadeSeUsarPeso = escolherUnidadeSeUsarPeso;
        CfopVendaVarejista = cfopVendaVarejista;
    }

    /// <summary>
    /// A flag absent from the incoming JSON reaches the constructor as false, the default of bool,
    /// so absent and explicitly false cannot be told apart afterwards.
    /// </summary>
    public bool PesarProdutoPorKg { get; init; }
    public bool EscolherEmbalagemParaPesar { get; init; }
    public bool AtualizarPrecoPorPesoImportado { get; init; }
    public bool EscolherUnidadeSeUsarPeso { get; init; }
    /// <summary>
    /// Nullable, so a missing or null JSON value stays null; the WhenWritingNull option then drops
    /// it from output, and a reader cannot distinguish absent from null.
    /// </summary>
    public string? CfopVendaVarejista { get; init; }
}

/// <summary>
/// Three independent flags bound through the constructor; each becomes false when its member is
/// missing from the JSON.
/// </summary>
public sealed class SaleSettings
{
    public SaleSettings(
        bool chamarOUltimoFinalizadorAutomaticamente,
        bool mostrarNotasEmAberto,
        bool emitirNfceTambemEmTelaNotasEmAberto)
    {
        ChamarOUltimoFinalizadorAutomaticamente = chamarOUltimoFinalizadorAutomaticamente;
        MostrarNotasEmAberto = mostrarNotasEmAberto;
        EmitirNfceTambemEmTelaNotasEmAberto = emitirNfceTambemEmTelaNotasEmAberto;
    }

    public bool ChamarOUltimoFinalizadorAutomaticamente { get; init; }
    public bool MostrarNotasEmAberto { get; init; }
    public bool EmitirNfceTambemEmTelaNotasEmAberto { get; init; }
}

public sealed class PizzaInput
{
    /// <summary>
    /// Descricao is the only parameter with a declared default, so code constructing this type may
    /// omit it; it has to stay last because optional parameters must follow required ones.
    /// </summary>
    public PizzaInput(
        string? nome,
        string? sigla,
        ExchangePrice precoTradicao,
        ExchangePrice precoBorda,
        ExchangePrice precoTotal,
        bool tradicao,
        bool bordaRecheada,
        bool considerarGlobal,
        bool salgada,
        bool active,
        long? category,
        MediaRef? image,
        string? descricao = null)
    {
        Nome = nome;
        Sigla = sigla;
        PrecoTradicao = precoTradicao;
        PrecoBorda = precoBorda;
        PrecoTotal = precoTotal;
        Tradicao = tradicao;
        BordaRecheada = bordaRecheada;
        ConsiderarGlobal = considerarGlobal;
        Salgada = salgada;
        Active = active;
        Category = category;
        Image = image;
        Descricao = descricao;
    }

    public string? Nome { get; init; }
    public string? Sigla { get; init; }
    public string? Descricao { get; init; }
    /// <summary>
    /// When the JSON leaves out one of the three prices, the constructor receives the default value
    /// of ExchangePrice for it.
    /// </summary>
    public ExchangePrice PrecoTradicao { get; init; }
    public ExchangePrice PrecoBorda { get; init; }
    public ExchangePrice PrecoTotal { get; init; }

    public bool Tradicao { get; init; }
    public bool BordaRecheada { get; init; }
    public bool ConsiderarGlobal { get; init; }

    public bool Salgada { get; init; }
    public bool Active { get; init; }
    /// <summary>
    /// Under the web defaults Category accepts a number or a numeric string: "category": 12 and
    /// "category": "12" both yield 12, and null or absence yields null.
    /// </summary>
    public long? Category { get; init; }
    public MediaRef? Image { get; init; }
}

/// <summary>
/// EntregaSlots and EntregaInclusos keep null and empty apart: a missing member gives null, []
/// gives an empty array, and only the null case is omitted when the object is written back.
/// </summary>
public sealed class PizzaComboInput
{
    public PizzaComboInput(string? nome, string? sigla, ExchangePrice preco, bool active, long? category, string[]? entregaSlots, string[]? entregaInclusos, MediaRef? image)
    {
        Nome = nome;
        Sigla = sigla;
        Preco = preco;
        Active = active;
        Category = category;
        EntregaSlots = entregaSlots;
        EntregaInclusos = entregaInclusos;
        Image = image;
    }

    public string? Nome { get; init; }
    public string? Sigla { get; init; }
    public ExchangePrice Preco { get; init; }
    public bool Active { get; init; }
    public long? Category { get; init; }
    public string[]? EntregaSlots { get; init; }
    public string[]? EntregaInclusos { get; init; }
    public MediaRef? Image { get; init; }
}

public sealed class PizzaQuoteRequest
{
    /// <summary>
    /// Flavors are identified by strings but the border by a nullable long, so BorderId may arrive
    /// as 7 or "7", while FlavorIds entries are taken as JSON strings.
    /// </summary>
    public PizzaQuoteRequest(string[]? flavorIds, string? borderTarget, long? borderId)
    {
        FlavorIds = flavorIds;
        BorderTarget = borderTarget;
        BorderId = borderId;
    }

    public string[]? FlavorIds { get; init; }
    public string? BorderTarget { get; init; }
    public long? BorderId { get; init; }
}

/// <summary>
/// Same four nullable string arrays as SorveteQuoteRequest, yet a separate type, so each has its
/// own entry and metadata in BelbezaJson and one cannot stand in for the other.
/// </summary>
public sealed class AcaiQuoteRequest
{
    public AcaiQuoteRequest(string[]? sizeIds, string[]? flavorIds, string[]? cremeIds, string[]? topperIds)
    {
        SizeIds = sizeIds;
        FlavorIds = flavorIds;
        CremeIds = cremeIds;
        TopperIds = topperIds;
    }

    public string[]? SizeIds { get; init; }
    public string[]? FlavorIds { get; init; }
    public string[]? CremeIds { get; init; }
    public string[]? TopperIds { get; init; }
}

public sealed class SorveteQuoteRequest
{
    public SorveteQuoteRequest(string[]? sizeIds, string[]? flavorIds, string[]? cremeIds, string[]? topperIds)
    {
        SizeIds = sizeIds;
        FlavorIds = flavorIds;
        CremeIds = cremeIds;
        TopperIds = topperIds;
    }

    public string[]? SizeIds { get; init; }
    public string[]? FlavorIds { get; init; }
    public string[]? CremeIds { get; init; }
    public string[]? TopperIds { get; init; }
}

public sealed class BurgerQuoteRequest
{
    /// <summary>
    /// The constructor stores whatever the serializer passes without replacing null, so code
    /// reading these lists has to handle null as well as empty arrays.
    /// </summary>
    public BurgerQuoteRequest(string[]? pontoIds, string[]? lanches, string[]? adicionais)
    {
        PontoIds = pontoIds;
        Lanches = lanches;
        Adicionais = adicionais;
    }

    public string[]? PontoIds { get; init; }
    public string[]? Lanches { get; init; }
    public string[]? Adicionais { get; init; }
}

[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(PairRequest))]
[JsonSerializable(typeof(PairResult))]
[JsonSerializable(typeof(OperatorLoginInput))]
[JsonSerializable(typeof(OperatorLoginResult))]
[JsonSerializable(typeof(ApiErrorBody))]
[JsonSerializable(typeof(MeInfo))]
[JsonSerializable(typeof(MeCompany))]
[JsonSerializable(typeof(ProductSyncPage))]
[JsonSerializable(typeof(ScaleCompanySettings))]
[JsonSerializable(typeof(SaleSettings))]
[JsonSerializable(typeof(ThumbsRequest))]
[JsonSerializable(typeof(ThumbsResponse))]
[JsonSerializable(typeof(SaleInput))]
[JsonSerializable(typeof(Sale))]
[JsonSerializable(typeof(SalePage))]
[JsonSerializable(typeof(SaleCancelInput))]
[JsonSerializable(typeof(SaleCancelResult))]
[JsonSerializable(typeof(NfceEmitInput))]
[JsonSerializable(typeof(EmptyInput))]
[JsonSerializable(typeof(NfceSummary))]
[JsonSerializable(typeof(Danfe))]
[JsonSerializable(typeof(CustomerPickerPage))]
[JsonSerializable(typeof(CustomerCredit))]
[JsonSerializable(typeof(CashOverview))]
[JsonSerializable(typeof(CashSession))]
[JsonSerializable(typeof(CashSessionPage))]
[JsonSerializable(typeof(CashOpenInput))]
[JsonSerializable(typeof(CashMovementInput))]
[JsonSerializable(typeof(CashCloseInput))]
[JsonSerializable(typeof(ReleaseInfo))]
[JsonSerializable(typeof(DashboardData))]
[JsonSerializable(typeof(PartyPage))]
[JsonSerializable(typeof(Party))]
[JsonSerializable(typeof(PartyInput))]
[JsonSerializable(typeof(CnpjImportResult))]
[JsonSerializable(typeof(CnpjImportInput))]
[JsonSerializable(typeof(CepInfo))]
[JsonSerializable(typeof(CreditLimitInput))]
[JsonSerializable(typeof(OkResult))]
[JsonSerializable(typeof(TableSettings))]
[JsonSerializable(typeof(StockPage))]
[JsonSerializable(typeof(StockRow))]
[JsonSerializable(typeof(StockMovementPage))]
[JsonSerializable(typeof(StockMovementInput))]
[JsonSerializable(typeof(StockMovementResult))]
[JsonSerializable(typeof(StockMinInput))]
[JsonSerializable(typeof(PurchasePage))]
[JsonSerializable(typeof(Purchase))]
[JsonSerializable(typeof(PurchaseInput))]
[JsonSerializable(typeof(FinanceEntryPage))]
[JsonSerializable(typeof(FinanceEntry))]
[JsonSerializable(typeof(FinanceEntryInput))]
[JsonSerializable(typeof(SettlementInput))]
[JsonSerializable(typeof(EntryCancelInput))]
[JsonSerializable(typeof(SalesReport))]
[JsonSerializable(typeof(List<ProductCategorySync>))]
[JsonSerializable(typeof(List<PaymentMethodConfig>))]
[JsonSerializable(typeof(TableLive))]
[JsonSerializable(typeof(TableAccount))]
[JsonSerializable(typeof(List<TableWaiter>))]
[JsonSerializable(typeof(List<SaleWaiter>))]
[JsonSerializable(typeof(List<TableStation>))]
[JsonSerializable(typeof(List<TableTicket>))]
[JsonSerializable(typeof(TableOpenInput))]
[JsonSerializable(typeof(TableLinkInput))]
[JsonSerializable(typeof(TableLinkNumberInput))]
[JsonSerializable(typeof(TableLaunchInput))]
[JsonSerializable(typeof(TableCancelItemInput))]
[JsonSerializable(typeof(TableMergeInput))]
[JsonSerializable(typeof(TableMoveItemsInput))]
[JsonSerializable(typeof(TableMergeManyInput))]
[JsonSerializable(typeof(TableCancelInput))]
[JsonSerializable(typeof(TablePatchInput))]
[JsonSerializable(typeof(TablePayInput))]
[JsonSerializable(typeof(TablePayResult))]
[JsonSerializable(typeof(TableClaimInput))]
[JsonSerializable(typeof(TableItemsServiceInput))]
[JsonSerializable(typeof(TableItemDiscountInput))]
[JsonSerializable(typeof(TableUnmergeInput))]
[JsonSerializable(typeof(TableWaiterResolved))]
[JsonSerializable(typeof(LivePromotions))]
[JsonSerializable(typeof(PromotionPage))]
[JsonSerializable(typeof(Promotion))]
[JsonSerializable(typeof(PromotionInput))]
[JsonSerializable(typeof(PromotionUpdate))]
[JsonSerializable(typeof(ComandeiraConfig))]
[JsonSerializable(typeof(ComandeiraTicketInput))]
[JsonSerializable(typeof(ComandeiraTicketResult))]
[JsonSerializable(typeof(ComandeiraTicket))]
[JsonSerializable(typeof(PizzaCatalog))]
[JsonSerializable(typeof(ObservationCatalog))]
[JsonSerializable(typeof(ObservationSync))]
[JsonSerializable(typeof(PizzaInput))]
[JsonSerializable(typeof(PizzaComboInput))]
[JsonSerializable(typeof(PizzaQuoteRequest))]
[JsonSerializable(typeof(AcaiQuoteRequest))]
[JsonSerializable(typeof(SorveteQuoteRequest))]
[JsonSerializable(typeof(BurgerQuoteRequest))]
[JsonSerializable(typeof(PizzaQuote))]
[JsonSerializable(typeof(PizzaComboQuote))]
[JsonSerializable(typeof(JsonElement))]
public sealed partial class BelbezaJson : JsonSerializerContext { }
