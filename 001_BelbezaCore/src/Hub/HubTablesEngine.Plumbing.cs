using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>Leitor dum corpo da nuvem: a raiz de onde as listas são lidas.</summary>
internal readonly record struct ReqParser(JsonElement root);

/// <summary>Contagem das linhas já feitas dum fechamento.</summary>
internal readonly record struct Tally(List<JsonObject> done);

/// <summary>A passagem serial das escritas de um lado (a própria central, ou os outros aparelhos)
/// pela fila de impressão da cozinha.</summary>
internal sealed class KsPass
{
    public SemaphoreSlim Gate { get; } = new(1, 1);
}

public sealed partial class HubTablesEngine
{
    private readonly KsPass? _hostPass = new();
    private readonly KsPass? _localPass = new();

    public void Dispose()
    {
        _gate.Dispose();
        _hostPass?.Gate.Dispose();
        _localPass?.Gate.Dispose();
    }
}
