using System.Collections.Generic;

namespace Belbeza.Core.Printing;

/// <summary>
/// Modelo único do ticket de fracionados da cozinha. O cliente (cada front) monta e o núcleo formata
/// <para>
/// Expressa SÓ o conteúdo do fracionado: quantidade, título, linhas, observação e, quando houver, o combo
/// a que pertence
/// </para>
/// </summary>
public sealed record KitchenPizza(
    int Quantity,
    string? Title,
    IReadOnlyList<string> Lines,
    string? Note,
    string? Combo = null);
