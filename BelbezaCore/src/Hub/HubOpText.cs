/*
 * Builds the Portuguese history text for each queued hub operation, and the messages for cloud
 * refusal codes and for a stuck hub. Describe removes the query string, requires the app prefix
 * and splits the rest of the path into segments. It handles kitchen, Comandeira and cash routes
 * directly. Tables and tabs routes are matched by the local Is against the segments after the
 * module, and the JSON body is parsed once and read through Int and Str. Account numbers come only
 * from the caller's numberOf callback via NumberOf, and tabs text goes through Word so "mesa"
 * reads "comanda".
 */
using System.Globalization;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Descrição legível da operação de uma linha da fila da central no histórico.
/// Função pura e sem estado: o texto é montado a partir do método, do caminho e do corpo da operação;
/// nas contas de comandas, "mesa" vira "comanda".
/// </summary>
public static class HubOpText
{
    /// <summary>
    /// Every recognised route starts with this prefix; any other path goes straight to Fallback
    /// with the raw method and path.
    /// </summary>
    private const string Prefix = "/api/app/";

    /// <summary>
    /// Texto para o garçom. <paramref name="numberOf"/> devolve o número da mesa a partir do módulo
    /// (tables ou tabs) e do id da conta; sem ele (ou sem o número) o texto sai sem o número.
    /// </summary>
    public static string Describe(string method, string path, string body,
        Func<string, string, int?>? numberOf = null)
    {
        // Only method and path are checked; a null body is tolerated because every reader of it
        // (Contains with ?., BodyInt, Parse) handles null.
        ArgumentNullException.ThrowIfNull(method);
        ArgumentNullException.ThrowIfNull(path);

        // The query is cut first, so "/api/app/cash/sessions?x=1" still matches the cash-session
        // route, and the fallback text shows the path without it.
        int q = path.IndexOf('?');
        if (q >= 0)
        {
            path = path[..q];
        }

        if (!path.StartsWith(Prefix, StringComparison.Ordinal))
        {
            return Fallback(method, path);
        }

        // RemoveEmptyEntries makes doubled or trailing slashes harmless: "tables//accounts/"
        // splits into ["tables", "accounts"].
        string[] parts = path[Prefix.Length..].Split('/', StringSplitOptions.RemoveEmptyEntries);
        // Needs at least one segment after "orders"; everything from the order id on goes to
        // Kitchen, e.g. "kitchen/orders/42/done" passes ["42", "done"].
        if (parts.Length >= 3 && parts[0] == "kitchen" && parts[1] == "orders")
        {
            return Kitchen(parts[2..]);
        }
        // The list pattern matches exactly these two segments; the ticket number is read through
        // BodyInt, which parses the body on its own.
        if (parts is ["comandeira", "tickets"])
        {
            int? number = BodyInt(body, "number");
            return number is { } n
                ? "Abrir a comanda " + n.ToString(CultureInfo.InvariantCulture) + " pela Comandeira"
                : "Abrir uma comanda pela Comandeira";
        }
        if (parts is ["cash", "sessions"])
        {
            return "Abrir o caixa";
        }
        // The third segment is a wildcard for the session id. The body is searched as plain text:
        // any body containing "withdrawal" reads as a withdrawal, and anything else, including
        // null, reads as a supply.
        if (parts is ["cash", "sessions", _, "movements"])
        {
            return (body?.Contains("withdrawal", StringComparison.Ordinal) == true)
                ? "Sangria no caixa"
                : "Suprimento no caixa";
        }
        // Past this point the first segment is "tables" or "tabs" and at least one segment follows
        // it.
        if (parts.Length < 2 || parts[0] is not ("tables" or "tabs"))
        {
            return Fallback(method, path);
        }

        string module = parts[0];
        bool tabs = module == "tabs";
        string[] rest = parts[1..];

        using JsonDocument? doc = Parse(body);
        JsonElement? b = doc?.RootElement;
        // accountId is set only when the path continues as "accounts/{id}"; for a bare "accounts"
        // it stays null and NumberOf adds nothing.
        string? accountId = rest.Length >= 2 && rest[0] == "accounts" ? rest[1] : null;
        // Text is applied to whole sentences, so in the tabs module every "mesa" in the finished
        // sentence becomes "comanda".
        string Text(string pt) => tabs ? Word(pt) : pt;

        // The body's tableNumber wins. Without it, the body's own id is looked up through
        // numberOf, and if that also fails the text has no number.
        if (Is("POST", "accounts"))
        {
            int? number = Int(b, "tableNumber")
                ?? (Str(b, "id") is { } ownId ? numberOf?.Invoke(module, ownId) : null);
            return Text(number is { } n
                ? "Abrir a mesa " + n.ToString(CultureInfo.InvariantCulture)
                : "Abrir uma mesa");
        }
        // The count is the length of the "items" array; a missing or non-array value counts as 0.
        // Example: three items on table 12 give "Lançar 3 itens na mesa 12".
        if (Is("POST", "accounts", "*", "items"))
        {
            int count = b is { ValueKind: JsonValueKind.Object } ob
                        && ob.TryGetProperty("items", out JsonElement items) && items.ValueKind == JsonValueKind.Array
                ? items.GetArrayLength()
                : 0;
            string lead = count switch
            {
                1 => "Lançar 1 item",
                > 1 => "Lançar " + count.ToString(CultureInfo.InvariantCulture) + " itens",
                _ => "Lançar itens",
            };
            return Text(lead + " na mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "items", "*", "cancel"))
        {
            return Text("Excluir item da mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "items", "service"))
        {
            int count = b is { ValueKind: JsonValueKind.Object } os
                        && os.TryGetProperty("itemIds", out JsonElement ids) && ids.ValueKind == JsonValueKind.Array
                ? ids.GetArrayLength()
                : 0;
            // Only a JSON true counts as turning the fee back on; false, a missing property or the
            // string "true" all describe removing it.
            bool enabled = b is { ValueKind: JsonValueKind.Object } oe
                           && oe.TryGetProperty("serviceEnabled", out JsonElement se) && se.ValueKind == JsonValueKind.True;
            string which = count switch
            {
                1 => "de 1 item",
                > 1 => "de " + count.ToString(CultureInfo.InvariantCulture) + " itens",
                _ => "de itens",
            };
            string verb = enabled ? "Voltar a cobrar a taxa " + which : "Retirar a taxa " + which;
            return Text(verb + " da mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "items", "discount"))
        {
            // The item count uses the same "items" array length rule as the launch route; a
            // missing or non-numeric value reads as giving a discount.
            int count = b is { ValueKind: JsonValueKind.Object } op
                        && op.TryGetProperty("items", out JsonElement items) && items.ValueKind == JsonValueKind.Array
                ? items.GetArrayLength()
                : 0;
            // value 0 é a retirada do desconto.
            bool remove = b is { ValueKind: JsonValueKind.Object } ov
                          && ov.TryGetProperty("value", out JsonElement v) && v.ValueKind == JsonValueKind.Number
                          && v.TryGetInt64(out long raw) && raw == 0;
            string which = count switch
            {
                1 => "de 1 item",
                > 1 => "de " + count.ToString(CultureInfo.InvariantCulture) + " itens",
                _ => "de itens",
            };
            string lead = remove ? "Tirar o desconto " + which : "Dar desconto " + which;
            return Text(lead + " da mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "unmerge"))
        {
            // The merged account comes from the body's fromAccountId; when it can't be resolved,
            // the text says "uma mesa" instead of a number.
            string from = NumberOf(module, Str(b, "fromAccountId"), numberOf);
            string frase = from.Length > 0 ? "Desagrupar a mesa" + from : "Desagrupar uma mesa";
            return Text(frase + " da mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "prebill"))
        {
            return Text("Pedir a pré-conta da mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "close"))
        {
            return Text("Fechar a mesa" + NumberOf(module, accountId, numberOf) + " para pagamento");
        }
        if (Is("POST", "accounts", "*", "unlock"))
        {
            return Text("Desbloquear a mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "move"))
        {
            // The new number comes from the body, while the current table's number comes from the
            // path id through numberOf.
            int? n = Int(b, "tableNumber");
            string key = n is { } m
                ? "Trocar a mesa" + NumberOf(module, accountId, numberOf) + " para a mesa " + m.ToString(CultureInfo.InvariantCulture)
                : "Trocar o número da mesa" + NumberOf(module, accountId, numberOf);
            return Text(key);
        }
        if (Is("POST", "accounts", "*", "transfer"))
        {
            return Text("Passar a mesa" + NumberOf(module, accountId, numberOf) + " para outro garçom");
        }
        if (Is("POST", "accounts", "*", "move-items"))
        {
            // A newAccount object in the body takes precedence over toAccountId; the two cases
            // produce differently worded targets.
            if (b is { ValueKind: JsonValueKind.Object } mob
                && mob.TryGetProperty("newAccount", out JsonElement na) && na.ValueKind == JsonValueKind.Object)
            {
                int? n = Int(na, "tableNumber");
                // Tries newAccount.tableNumber first, then newAccount.id through numberOf, and
                // otherwise falls back to the generic "uma mesa nova".
                string nome = n is { } num
                    ? "a mesa nova " + num.ToString(CultureInfo.InvariantCulture)
                    : Str(na, "id") is { } novo && numberOf?.Invoke(module, novo) is { } nomeado
                    ? "a mesa nova " + nomeado.ToString(CultureInfo.InvariantCulture)
                    : "uma mesa nova";
                return Text("Transferir itens da mesa" + NumberOf(module, accountId, numberOf) + " para " + nome);
            }
            string? toId = Str(b, "toAccountId");
            string to = NumberOf(module, toId, numberOf);
            return Text(
                "Transferir itens da mesa" + NumberOf(module, accountId, numberOf)
                + " para " + (to.Length > 0 ? "a mesa" + to : "outra mesa"));
        }
        if (Is("POST", "accounts", "*", "merge"))
        {
            string? from = Str(b, "fromAccountId");
            string nome = NumberOf(module, from, numberOf);
            string frase = nome.Length > 0 ? "Juntar a mesa" + nome : "Juntar outra mesa";
            return Text(frase + " na mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "merge-many"))
        {
            // Entries that aren't strings become null, and NumberOf turns them into "", so they
            // count as unresolved.
            var ids = b is { ValueKind: JsonValueKind.Object } ob
                      && ob.TryGetProperty("fromAccountIds", out JsonElement ni) && ni.ValueKind == JsonValueKind.Array
                ? ni.EnumerateArray().Select(e => e.ValueKind == JsonValueKind.String ? e.GetString() : null).ToList()
                : new List<string?>();
            // Trim drops the leading space NumberOf adds, so the joined list reads "3, 7".
            var nomes = ids.Select(n => NumberOf(module, n, numberOf).Trim()).ToList();
            // Example: ids resolving to 3 and 7 give "as mesas 3, 7". If any id is unresolved, two
            // ids give "2 mesas" and one gives "outra mesa". An empty or missing array gives
            // "outras mesas".
            string lista = ids.Count == 0
                ? "outras mesas"
                : nomes.All(n => n.Length > 0)
                  ? (ids.Count == 1 ? "a mesa " : "as mesas ") + string.Join(", ", nomes)
                  : ids.Count == 1 ? "outra mesa" : ids.Count.ToString(CultureInfo.InvariantCulture) + " mesas";
            return Text("Juntar " + lista + " na mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "finish"))
        {
            return Text("Encerrar a mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "cancel"))
        {
            return Text("Cancelar a mesa" + NumberOf(module, accountId, numberOf));
        }
        if (Is("POST", "accounts", "*", "pay"))
        {
            return Text("Receber pagamento da mesa" + NumberOf(module, accountId, numberOf));
        }
        // The name text applies only when customerName is the body's sole property. An empty
        // object passes the All check but fails TryGetProperty, so it falls to the people/fee
        // text.
        if (Is("PATCH", "accounts", "*"))
        {
            return Text(b is { ValueKind: JsonValueKind.Object } op
                        && op.EnumerateObject().All(p => p.Name == "customerName")
                        && op.TryGetProperty("customerName", out _)
                ? "Mudar o nome do cliente da mesa" + NumberOf(module, accountId, numberOf)
                : "Alterar pessoas ou taxa da mesa" + NumberOf(module, accountId, numberOf));
        }
        // Tabs-only route; under tables it falls through to the generic text. It is not wrapped in
        // Text, because "mesa" here names the table being linked and must not become "comanda". A
        // string tableId means linking; null or missing means unlinking.
        if (tabs && Is("POST", "accounts", "*", "link"))
        {
            bool linking = b is { ValueKind: JsonValueKind.Object } ol
                           && ol.TryGetProperty("tableId", out JsonElement tid) && tid.ValueKind == JsonValueKind.String;
            return linking
                ? "Vincular a comanda" + NumberOf(module, accountId, numberOf) + " a uma mesa"
                : "Desvincular a comanda" + NumberOf(module, accountId, numberOf) + " da mesa";
        }
        if (tabs && Is("POST", "numbering", "reset"))
        {
            return "Zerar a numeração das comandas";
        }
        // Production ticket routes use fixed text with no account number in either module.
        if (Is("POST", "tickets", "*", "done"))
        {
            return "Marcar pedido da produção como pronto";
        }
        if (Is("POST", "tickets", "claim"))
        {
            return "Pegar pedidos da produção para imprimir";
        }
        // Segments that look like GUIDs are left out, so "accounts/{guid}/foo" shows as
        // "accounts/foo". Under tabs, Text turns "nas mesas" into "nas comandas".
        return Text("Outra operação nas mesas ("
                   + method.ToUpperInvariant() + " "
                   + string.Join('/', rest.Where(p => !LooksLikeId(p))) + ")");

        // The method is compared case-insensitively and segments ordinally. The segment count must
        // equal the pattern length, and "*" accepts any single segment.
        bool Is(string m, params string[] pattern)
        {
            if (!string.Equals(method, m, StringComparison.OrdinalIgnoreCase) || rest.Length != pattern.Length)
            {
                return false;
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] != "*" && pattern[i] != rest[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Texto de "Por quê?" da linha recusada da fila da central. Os códigos de motivo saem da nuvem;
    /// ausente ou vazio vira "recusou sem dizer o motivo" e um código desconhecido volta como está,
    /// entre parênteses.
    /// </summary>
    public static string Reason(string? code, string module = "tables")
    {
        // The module only affects the second table of messages; the direct messages are returned
        // untouched because some of them name both mesa and comanda.
        bool tabs = module == "tabs";

        string Text(string pt) => tabs ? Word(pt) : pt;

        // A code starting with "http_" shows what follows the prefix, e.g. "http_503" gives "A
        // nuvem recusou (erro 503)."; null was already matched, so code is non-null in that arm.
        string? direct = code switch
        {
            null or "" => "A nuvem recusou sem dizer o motivo.",
            "table_has_tabs" => "A mesa tinha comandas vinculadas em aberto.",
            "tab_link_invalid" => "Não deu para vincular: a mesa precisava estar aberta e a loja precisa ter Mesas e Comandas.",
            "tab_number_fixed" => "O número da comanda não muda: ele vem da sequência.",
            "store_cash_closed" => "Nenhum caixa estava aberto na loja na hora.",
            _ when code.StartsWith("http_", StringComparison.Ordinal)
                => "A nuvem recusou (erro " + code[5..] + ").",
            _ => null,
        };
        if (direct is not null)
        {
            return direct;
        }

        // Unknown codes fall to the last arm and are shown between parentheses inside the same
        // Text call.
        return Text(code switch
        {
            "table_busy" => "A mesa já estava aberta na nuvem com outra conta.",
            "table_locked" => "A mesa estava bloqueada (pré-conta ou fechada).",
            "target_locked" => "A mesa de destino estava em pré-conta ou fechada.",
            "nothing_to_unmerge" => "Não havia mais itens da mesa juntada para desagrupar.",
            "table_finished" => "A mesa já tinha sido encerrada.",
            "invalid_status" => "A situação da mesa mudou antes desta operação chegar.",
            "not_found" => "A mesa não existe mais na nuvem (encerrada, juntada ou passada a outro garçom).",
            "forbidden" => "O operador não tinha permissão para isso na nuvem.",
            "unlock_not_allowed" => "O operador não podia desbloquear mesas.",
            "cancel_not_allowed" => "O operador não podia excluir itens.",
            "transfer_not_allowed" => "O operador não podia passar a mesa aberta.",
            "feature_removed" => "Trocar e passar a mesa saíram do BELBEZA: a operação não foi aplicada na nuvem.",
            "tab_not_open" => "A comanda de destino não estava aberta.",
            "service_not_allowed" => "O operador não podia retirar a taxa de serviço.",
            "item_paid" => "O item já tinha sido pago: a taxa e o desconto dele não mudavam mais.",
            "discount_too_high" => "O desconto era maior que o valor dos itens.",
            "cover_already_charged" => "Os couverts já tinham sido cobrados: a mesa não podia ficar com menos.",
            "deposit_exceeds_due" => "O adiantamento já recebido ficaria maior que o total da mesa.",
            "waiter_not_found" => "O garçom escolhido não foi encontrado.",
            "waiter_not_allowed" => "O operador não podia lançar no nome de outro garçom.",
            "quantity_unavailable" => "A quantidade não estava mais disponível (já paga ou excluída).",
            "table_not_empty" => "A mesa tinha itens ou pagamentos e não podia ser cancelada.",
            "table_not_paid" => "A mesa ainda tinha valor a pagar.",
            "table_has_payments" => "A mesa já tinha pagamentos.",
            "table_limit" => "O limite de mesas abertas foi atingido.",
            "table_items_limit" => "O limite de lançamentos da mesa foi atingido.",
            "product_not_found" => "O produto não existe mais no cadastro.",
            "product_inactive" => "O produto estava inativo no cadastro.",
            "price_required" => "O produto estava sem preço de venda no cadastro.",
            "combo_price_invalid" => "O preço do combo passa da soma dos produtos dele.",
            "combo_empty" => "O combo estava sem produtos no cadastro.",
            "reason_required" => "Faltou o motivo.",
            "duplicate_request" => "A nuvem já tinha recebido esta mesma operação.",
            "id_conflict" => "A nuvem já tinha um registro com o mesmo identificador.",
            "user_not_member" => "O operador não faz mais parte da loja.",
            "not_supported_offline" => "Esta ação não vale pela central (só com internet, pelo painel ou pelo caixa).",
            "invalid_op" or "invalid_body" or "invalid_query"
                => "A nuvem não aceitou os dados enviados (versões diferentes do app e da nuvem). Avise o suporte.",
            "module_inactive" => "O módulo não estava ativo na conta da loja.",
            "cash_closed" => "O caixa do operador estava fechado.",
            "cash_already_open" => "O operador já tinha outro caixa aberto na nuvem.",
            "payment_mismatch" => "O valor do pagamento não batia com o que a nuvem calculou para a mesa (preço ou promoção mudou).",
            "insufficient_payment" => "O dinheiro recebido era menor que o valor.",
            "amount_above_due" => "O adiantamento passava do que faltava pagar.",
            "payment_method_invalid" => "A forma de pagamento não existe mais ou foi desativada.",
            "discount_not_allowed" => "O desconto passava do limite do perfil do operador.",
            "receive_not_allowed" => "O operador não podia receber pagamentos.",
            "number_unavailable" => "O número da comanda já estava em uso na nuvem.",
            "nothing_to_pay" => "Não havia nada a pagar na mesa.",
            _ => "A nuvem recusou (" + code + ").",
        });
    }

    /// <summary>
    /// Texto do estado global da central parada por não conseguir mais enviar à nuvem; um código desconhecido
    /// volta como está, entre parênteses.
    /// </summary>
    public static string StuckText(string? code) => code switch
    {
        "epoch_mismatch" => "A central foi trocada no painel (outro computador foi escolhido e depois este voltou, "
                            + "ou a escolha foi refeita). As operações feitas antes da troca não serão enviadas sozinhas. "
                            + "Avise o suporte antes de mexer em qualquer coisa.",
        "op_mismatch" => "A nuvem tem um registro diferente para as mesmas operações deste computador. O envio parou "
                         + "para não duplicar nada. Avise o suporte.",
        "not_hub" => "A nuvem diz que este computador não é mais a central da loja. Confira no painel, em PDVs, "
                     + "qual computador é a central.",
        _ => "O envio da central à nuvem parou (" + code + "). Avise o suporte.",
    };

    /// <summary>
    /// Replacement is ordinal and case-sensitive, so only "mesa" and "Mesa" forms change. Both
    /// nouns are feminine, so articles like "a" and "da" still agree after the swap.
    /// </summary>
    private static string Word(string text) => text
        .Replace("mesas", "comandas", StringComparison.Ordinal)
        .Replace("Mesas", "Comandas", StringComparison.Ordinal)
        .Replace("mesa", "comanda", StringComparison.Ordinal)
        .Replace("Mesa", "Comanda", StringComparison.Ordinal);

    /// <summary>
    /// Used both for paths outside the prefix and for unknown app modules; the method is
    /// upper-cased, so "post" shows as "POST".
    /// </summary>
    private static string Fallback(string method, string path) => $"Outra operação ({method.ToUpperInvariant()} {path})";

    /// <summary>
    /// The length check keeps only the 36-character hyphenated form, so a 32-digit GUID without
    /// hyphens stays visible in the generic text.
    /// </summary>
    private static bool LooksLikeId(string part) => part.Length == 36 && Guid.TryParse(part, out _);

    /// <summary>
    /// The first segment, the order id, is ignored; only the action segments choose the text.
    /// </summary>
    private static string Kitchen(string[] rest) => rest switch
    {
        [_, "done"] => "Concluir pedido da Cozinha",
        [_, "reopen"] => "Reabrir pedido da Cozinha",
        [_, "reprint"] => "Reimprimir pedido da Cozinha",
        [_, "items", _, "ready"] => "Marcar item pronto na Cozinha",
        [_, "items", _, "undo"] => "Desfazer item pronto na Cozinha",
        _ => "Outra operação na Cozinha",
    };

    /// <summary>
    /// Returns " 12" with a leading space, so callers can append it directly after "mesa". It
    /// returns "" when the id is null, the callback is absent or the callback returns null.
    /// </summary>
    private static string NumberOf(string module, string? accountId, Func<string, string, int?>? numberOf)
        => accountId is not null && numberOf?.Invoke(module, accountId) is { } n
            ? " " + n.ToString(CultureInfo.InvariantCulture)
            : "";

    /// <summary>
    /// Used before Describe creates its own document, so it parses and disposes a separate one.
    /// </summary>
    private static int? BodyInt(string? body, string name)
    {
        using JsonDocument? doc = Parse(body);
        return Int(doc?.RootElement, name);
    }

    // Corpo vazio ou malformado não derruba a tela: a linha mostra o texto neutro.
    private static JsonDocument? Parse(string? body)
    {
        // A blank body gives null, so Int and Str return null and every description uses its
        // numberless form.
        if (string.IsNullOrWhiteSpace(body))
        {
            return null;
        }
        try
        {
            // Only JsonException is caught; a malformed body produces null instead of an error in
            // the history line.
            return JsonDocument.Parse(body);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    // Número que não cabe em int NÃO conta como o número da mesa.
    private static int? Int(JsonElement? e, string name)
    {
        // TryGetInt32 rejects fractions and values outside int range, e.g. 3000000000 gives null;
        // a numeric string like "12" is also not accepted.
        return e is { ValueKind: JsonValueKind.Object } o
               && o.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number
               && v.TryGetInt32(out int n)
            ? n
            : null;
    }

    private static string? Str(JsonElement? e, string name)
    {
        // Only JSON strings are returned; a numeric id gives null and is treated as unresolved.
        return e is { ValueKind: JsonValueKind.Object } o
               && o.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String
            ? v.GetString()
            : null;
    }
}
