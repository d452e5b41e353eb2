using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    /// <summary>O que o backend diz do token. `Access` indexa o mapa pelo módulo. Policies — catálogo plano {policy: 1} — portão dos comportamentos opcionais do produto (ex.: venda a crédito). AccessVersion — o backend recusa (403 stale_access) o POST drenado com versão de módulos menor que a aqui gravada. Device — o dispositivo do `/login` no header `X-Device-Id`; sem ele → null.</summary>
    public sealed record MeInfo(
        MeUser User, MeCompany Company,
        IReadOnlyDictionary<string, ModuleAccess> Access,
        IReadOnlyDictionary<string, int> Policies,
        IReadOnlyList<string>? Modules = null,
        [property: JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)] long? AccessVersion = null,
        MeDevice? Device = null)
    {
        /// <summary>Os módulos EFETIVOS deste caixa: a empresa (<c>Modules</c>) menos os que o admin excluiu para este aparelho. É o que as telas devem consultar; o aviso do `/me` ("período de teste…") segue a empresa. Null = nada restritivo.</summary>
        [JsonIgnore]
        public IReadOnlyList<string>? EffectiveModules => DeviceModules.Effective(Modules, Device?.Modules);

        /// <summary>O módulo está ativo na empresa E não foi excluído deste caixa.</summary>
        public bool HasModule(string module) =>
            EffectiveModules is { } e && e.Contains(module);

        /// <summary>O módulo está ativo na EMPRESA mas este caixa o excluiu — para o cabo explicar ("este caixa está com a 'Configurações' excluída") em vez de só sumir o botão.</summary>
        public bool ExcludedOnDevice(string module) => DeviceModules.ExcludedHere(Modules, Device?.Modules, module);

        /// <summary>Repassa <see cref="Sales.WaiterField.Required"/> para o papel da empresa — ver lá.</summary>
        [JsonIgnore]
        public bool WaiterLoginRequired => Sales.WaiterField.Required(Company?.Role);

        /// <summary>Tela "Balança" na gaveta: módulo de hardware ativo (<c>POST /api/me/scale-codes</c> é a personalização local — com o módulo desligado o pipeline NÃO lê quantidade) e nível ≥ 1.</summary>
        public bool CanSeeScale => HasModule("scales") && Level("scales") >= 1;
        /// <summary>Pode trocar o prefixo de quantidade da balança (nível ≥ 3).</summary>
        public bool CanConfigureScale => HasModule("scales") && Level("scales") >= 3;

        /// <summary>Nível de acesso no módulo: 0 sem acesso, 1 leitura, 2 operação, 3 gestão. Módulo ausente do mapa = 0.</summary>
        public int Level(string module) =>
            Access is not null && Access.TryGetValue(module, out var a) ? a.Level : 0;

        // --- Portões do caixa ---
        //
        // O caixa esconde tela por tela com base em UM nível de módulo. Todo mundo
        // que opera o caixa PRECISA do catálogo para localizar o que vende (busca, códigos).
        //
        // Hierarquia de cada bloco (um acesso mais restrito vence sempre):
        // **sem o módulo → perde um item da gaveta**.

        /// <summary>Catálogo de produtos aplicado no caixa (busca e códigos do PDV): nível ≥ 1 de qualquer módulo que carregue o catálogo (produtos, venda, PDV, mesas, comandas, comandeira).</summary>
        public bool CanReadCatalog =>
            Level("products") >= 1 || Level("sales") >= 1 || Level("pos") >= 1
                || Level("tables") >= 1 || Level("tabs") >= 1 || Level("comandeira") >= 1;

        /// <summary>Fechar venda / aceitar pagamento / emitir fiscal. Portão PRÓPRIO (`sales`, `pos`); NÃO cai no nível mínimo de `customers` (que antes destravava o caixa inteiro: saldo e fiado viraram leitura dentro do `/sales`, e a nota exige `fiscal` explícito).</summary>
        public bool CanSell => Level("pos") >= 2 || Level("sales") >= 2;

        /// <summary>Buscar/cadastrar cliente no caixa. `customers` concede leitura; `sales`/`pos`>=2 embutem a associação.</summary>
        public bool CanPickCustomer =>
            Level("customers") >= 1 || CanSell || Level("tables") >= 2 || Level("tabs") >= 2;

        /// <summary>Uma política do catálogo plano do backend vale 1. Ausente = 0 = proibido (o cabo nunca calcula traço).</summary>
        public bool Allows(string policy) => Policies is not null && Policies.TryGetValue(policy, out var v) && v == 1;

        /// <summary>Nome para exibir na gaveta.</summary>
        public string CompanyName => Company?.TradeName ?? Company?.Name ?? "";

        /// <summary>owner/admin/manager podem abrir telas de gestão do módulo.</summary>
        public bool IsManager => Company?.Role is "owner" or "admin" or "manager";

        /// <summary>Só owner/admin veem o servidor — a base de conhecimento não é lugar de cozinheiro.</summary>
        public bool IsAdmin => Company?.Role is "owner" or "admin";
    }

    /// <summary>Catálogo sincronizável — espelho de `ProductSyncRow` em src/server/http.ts:1430. Quando `Deleted` é `true`, os demais campos vêm null. `UpdatedAt` é o texto que o `/products/sync` devolve, gravado por inteiro em `suporte_plugin_catalogo.updated_at`.</summary>
    public sealed record ProductSyncRow(
        string Id,
        string? Code,
        string? Gtin,
        string? Description,
        long? PriceCents,
        string? Status,
        bool Deleted,
        string UpdatedAt,
        string? PhotoId = null,
        string? CategoryId = null,
        bool SoldByWeight = false,
        int TareGrams = 0,
        // Aceita agrupamento na venda. false = avulso: nunca funde no recibo, mesmo no PDV de comandeira. O default true cobre linha antiga do caixa.
        bool Groupable = true);

    /// <summary>Como a empresa se comporta na pesagem — `seller_company_settings.scale_mask` (header `X-Company-Id`, só owner/admin, à prova de cérebro dividido). Só a MÁSCARA viaja pro cabo; a empresa decide na própria etiqueta.</summary>
    public sealed record ScaleCompanySettings(string? LabelMask);

    /// <summary>Comportamento da venda no caixa — chave da empresa no genérico `seller_company_settings` com header `X-Company-Id`; salvar exige owner/admin (hierarquia canônica no backend, à prova de cérebro dividido). Só UM campo por enquanto — uma chave nova do caixa é mais um campo aqui.</summary>
    public sealed record SaleSettings(bool AllowZeroTotal);

    /// <summary>Categoria do catálogo — espelho de `ProductCategorySync`. `ParentId` null = raiz.</summary>
    public sealed record ProductCategorySync(string Id, string? ParentId, string Name, int Position, string? Color = null);
}
