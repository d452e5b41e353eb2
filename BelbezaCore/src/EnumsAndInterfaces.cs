/*
 * Holds only type declarations for the core: enums, interfaces and one delegate, with no
 * executable code, shared state or required call order. Other code uses them for screen routes,
 * local API request handling, hub firewall states and offline login, row tables, device signing,
 * kitchen print jobs, network printer discovery, printer ports, ticket layout, sales entry states
 * and serial scale links.
 */
namespace Belbeza.Core {
    /// <summary>
    /// Members have no explicit values, so they number from 0 in declared order; inserting or
    /// reordering one shifts the numbers of every later member wherever they are stored as
    /// integers.
    /// </summary>
    public enum Route
    {
        Home,
        Sales,
        Quotes,
        Cash,
        Customers,
        Suppliers,
        Inventory,
        Finance,
        Reports,
        Printers,
        Settings,
        Pdv,
        Promotions,
        Tables,
        Tabs,
        Scales,
        Comandeira,
        Pizzeria,
        Kitchen,
        Acai,
        Sorveteria,
        Hamburgueria,
    }
}
namespace Belbeza.Core.Api {
    public interface IApiLocalRoutes
    {
        /// <summary>
        /// The return type allows null, so callers must check the result before use; body is also
        /// nullable, so implementations must accept requests that have none.
        /// </summary>
        System.Threading.Tasks.Task<LocalApiResponse?> TryHandleAsync(string method, string path, string? body, System.Threading.CancellationToken ct = default);
    }
}
namespace Belbeza.Core.Hub {
    /// <summary>
    /// Unknown is first and so has value 0, which makes it the value of any field of this type that
    /// is never assigned.
    /// </summary>
    public enum HubFirewallState
    {
        Unknown,
        Ok,
        Off,
        Missing,
        Outdated,
        PublicNetwork,
        ProfilesOnly,
        NoNetwork,
    }
    public interface IOfflineAuthenticator
    {
        System.Threading.Tasks.Task<OfflineLoginResult> LoginAsync(string who, string password, System.Threading.CancellationToken ct = default);
        /// <summary>
        /// Takes the same result type that LoginAsync returns, so the value from a login can be
        /// passed back here to end it.
        /// </summary>
        System.Threading.Tasks.Task LogoutAsync(OfflineLoginResult session, System.Threading.CancellationToken ct = default);
    }
    /// <summary>
    /// Internal, so it is visible only inside its own assembly; All yields Id and Json pairs that
    /// match the parameters of Load.
    /// </summary>
    internal interface IRowTable
    {
        string Name { get; }
        void Clear();
        void Load(string id, string json);
        string LoadElement(System.Text.Json.JsonElement row);
        string Json(string id);
        System.Collections.Generic.IEnumerable<(string Id, string Json)> All();
    }
}
namespace Belbeza.Core.Hub.Client {
    public interface IHubDeviceSigner
    {
        string Authorization();
        string Sign(string payload);
        /// <summary>
        /// Has a setter as well as a getter, so code holding the interface can change the offset
        /// after the signer is created.
        /// </summary>
        long ClockOffsetMs { get; set; }
    }
}
namespace Belbeza.Core.Kitchen {
    public interface IKitchenJobSource
    {
        /// <summary>
        /// The caller sets both the most jobs to return and the lease length in seconds; the result
        /// is a read-only list.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<KitchenPrintJob>> ClaimAsync(int max, int leaseSeconds, System.Threading.CancellationToken ct = default);
        System.Threading.Tasks.Task<string> AckAsync(string jobId, System.Threading.CancellationToken ct = default);
        System.Threading.Tasks.Task<string> FailAsync(string jobId, string reason, System.Threading.CancellationToken ct = default);
    }
    public interface IKitchenPrinterSink
    {
        System.Threading.Tasks.Task<string> PrintAsync(KitchenPrintJob job, System.Threading.CancellationToken ct = default);
    }
    public enum KitchenSla
    {
        Ok,
        Warn,
        Late,
    }
}
namespace Belbeza.Core.Kitchen.Network {
    public interface IArpLookup
    {
        /// <summary>
        /// The returned dictionary is read-only through this interface, so callers cannot change
        /// the snapshot through it.
        /// </summary>
        System.Collections.Generic.IReadOnlyDictionary<string, string> Snapshot();
    }
    public interface INetPrinterStore
    {
        string Load();
        void Save(string json);
    }
    public interface INetPrinterTransport
    {
        System.Threading.Tasks.Task<bool> IsOpenAsync(System.Net.IPEndPoint endpoint, System.TimeSpan timeout, System.Threading.CancellationToken ct);
        /// <summary>
        /// The nullable bool gives three outcomes, so callers must treat null separately from
        /// false.
        /// </summary>
        System.Threading.Tasks.Task<bool?> EscPosStatusAsync(System.Net.IPEndPoint endpoint, System.TimeSpan timeout, System.Threading.CancellationToken ct);
        System.Threading.Tasks.Task SendAsync(System.Net.IPEndPoint endpoint, byte[] data, System.Threading.CancellationToken ct);
    }
}
namespace Belbeza.Core.Printing {
    public interface IPrinterPorts
    {
        System.Collections.Generic.IReadOnlyCollection<string> PresentUsbPorts();
        bool SerialPortPresent(string port);
        (string Host, int Port)? TcpPort(string portName);
        System.Threading.Tasks.Task<bool> TcpOpenAsync(string host, int port, System.TimeSpan timeout, System.Threading.CancellationToken ct);
    }
    public enum PrinterDialect
    {
        /// <summary>
        /// With one member valued 0, EscPos is also the default value of this type.
        /// </summary>
        EscPos,
    }
    public enum PrinterPortKind
    {
        Usb,
        Serial,
        Parallel,
        Tcp,
        Wsd,
        Virtual,
        Other,
    }
    /// <summary>
    /// Any method or lambda that takes text, an integer size and a bold flag and returns a double
    /// can be passed wherever this delegate is expected.
    /// </summary>
    public delegate double TextMeasure(string text, int size, bool bold);
    public enum TicketAlign
    {
        Left,
        Center,
        Right,
    }
}
namespace Belbeza.Core.Sales {
    public enum ComandeiraTapAction
    {
        Issue,
        Error,
        Manual,
    }
    public enum PizzaTableTarget
    {
        Existing,
        Locked,
        OpenNew,
    }
    public enum PosEntryKind
    {
        Plain,
        Quantity,
        Value,
        Error,
    }
    public enum SalePeriod
    {
        Today,
        Yesterday,
        Week,
        Month,
        Custom,
    }
    public enum TableKeypadKind
    {
        None,
        Launch,
        Account,
        Open,
        NotOpen,
        OpenNext,
        New,
        Capture,
    }
    public enum TableKeypadStage
    {
        Number,
        Login,
    }
    public enum TableKeypadStep
    {
        None,
        NotOpen,
        AskLogin,
        Run,
    }
    public enum TransferTargetKind
    {
        Invalid,
        Self,
        Locked,
        Existing,
        New,
        TabNotOpen,
    }
    public enum WaiterGateStep
    {
        Launch,
        Ask,
        Missing,
        Invalid,
        Cancel,
        Clear,
    }
}
namespace Belbeza.Core.Scales {
    /// <summary>
    /// Extends IDisposable, so whoever owns a link releases it with Dispose or a using statement;
    /// Write takes a read-only span, so it cannot change the caller's bytes.
    /// </summary>
    public interface IScaleLink : System.IDisposable
    {
        void Discard();
        void Write(System.ReadOnlySpan<byte> data);
        /// <summary>
        /// Returns an int and takes a timeout in milliseconds along with the buffer to fill.
        /// </summary>
        int Read(System.Span<byte> buffer, int timeoutMs);
    }
    public enum ScaleFrame
    {
        StxEtx,
        StxCr,
        P03,
        Label,
        Position,
    }
    public enum ScaleLabelKind
    {
        Total,
        Weight,
    }
    public enum ScaleRequest
    {
        Enq,
        None,
    }
    public enum ScaleStabilitySource
    {
        Flag,
        OnlyStable,
        Software,
    }
    /// <summary>
    /// Weight is first, so an unassigned field of this type reads as Weight, not NoResponse.
    /// </summary>
    public enum ScaleState
    {
        Weight,
        Zero,
        Unstable,
        Negative,
        Overload,
        Invalid,
        NoResponse,
        Tare,
    }
    public enum SerialHandshake
    {
        None,
        RtsCts,
        XonXoff,
    }
    /// <summary>
    /// Members number 0 to 4 in declared order, with None as the default.
    /// </summary>
    public enum SerialParity
    {
        None,
        Even,
        Odd,
        Mark,
        Space,
    }
}
