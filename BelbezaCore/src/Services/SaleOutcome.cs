using Belbeza.Core.Api;

namespace Belbeza.Core.Services;

/// <summary>Resultado de fechar uma venda para o app: registrada no backend ou
/// ainda na outbox (manual em falha de rede, ou em deferimento da IA). Modelado
/// aqui para o mesmo caminho valer nos apps de caixa, vendas e produtos.</summary>
public abstract record SaleOutcome
{
    /// <summary>Venda confirmada pelo backend (recibo real).</summary>
    public sealed record Done(Sale Sale) : SaleOutcome;

    /// <summary>Gravada na outbox. AtHub sinaliza que a IA deferiu no hub.</summary>
    public sealed record Queued(SaleInput Input, bool AtHub = false) : SaleOutcome;
}
