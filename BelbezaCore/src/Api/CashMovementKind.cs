/*
 * Cash movement direction, which the attached converter writes to JSON as the strings "in" and
 * "out". NfceStatus carries no converter attribute of its own.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

[System.Text.Json.Serialization.JsonConverter(
    typeof(System.Text.Json.Serialization.JsonStringEnumConverter<CashMovementKind>))]
public enum CashMovementKind
{
    [System.Text.Json.Serialization.JsonStringEnumMemberName("in")] In,
    [System.Text.Json.Serialization.JsonStringEnumMemberName("out")] Out,
}

public enum NfceStatus { Authorized, Contingent, Rejected, Denied }
