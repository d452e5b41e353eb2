/*
 * Mutable dashboard snapshot classes for the host system, each company, the Postgres database and
 * the installed plugins.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class DashboardSystem
{
    public long UptimeSeconds { get; set; }
    public long MemoryTotalBytes { get; set; }
    /// <summary>
    /// Memory figures are raw byte counts. CpuLoadPercent is a percentage held as a double.
    /// </summary>
    public long MemoryUsedBytes { get; set; }
    public double CpuLoadPercent { get; set; }
    public string? OsName { get; set; }
    public int ProcessorCount { get; set; }
}

public sealed class DashboardCompany
{
    public int CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public string? ClockUtcOffset { get; set; }
    public long? AppliedVersion { get; set; }
    public long? ExpectedVersion { get; set; }
    /// <summary>
    /// SchemaLagVersions is its own nullable field and is not computed here from ExpectedVersion
    /// and AppliedVersion. Any of the three may be null.
    /// </summary>
    public long? SchemaLagVersions { get; set; }
    public double NfceToday { get; set; }
    public double NfceThisMonth { get; set; }
}

public sealed class DashboardPostgres
{
    public long SessionsTotal { get; set; }
    public long SessionsActive { get; set; }
    public double DbSizeMb { get; set; }
    public long? ClockSkewSeconds { get; set; }
}

public sealed class DashboardPlugin
{
    public string? Name { get; set; }
    public string? Version { get; set; }
}
