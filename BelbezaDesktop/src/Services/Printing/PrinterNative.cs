/*
 * Wraps the Windows calls behind local printers and serial ports: SetupAPI enumeration, the USB
 * printer class driver, winspool queues and the registry map of TCP/IP ports. Interfaces and
 * UsbDevices build Device records from SetupAPI sets that are always destroyed before returning.
 * The interface path from Interfaces(UsbPrintInterface) then feeds Read1284, AskUsb, WriteUsb and
 * UsbStatus, each of which opens its own handle through Open and closes it on return. ExchangeUsb
 * is the shared timed request-and-reply step. Spooler calls allocate unmanaged buffers or handles
 * and release them in finally blocks.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// As chamadas do Windows por trás das impressoras e das portas seriais: os aparelhos pela SetupAPI
/// (interfaces de dispositivo, ids de hardware, nome da porta), a classe de impressora USB (id IEEE
/// 1284, estado da porta, bytes crus), as filas do spooler (winspool) e o mapa das portas TCP/IP.
/// </summary>
internal static partial class PrinterNative
{
    /// <summary>GUID_DEVINTERFACE_COMPORT: toda porta COM, USB-serial incluída.</summary>
    public static readonly Guid ComPortInterface = new("86E0D1E0-8089-11D0-9CE4-08003E301F73");

    /// <summary>GUID_DEVINTERFACE_USBPRINT: a impressora na classe de impressora USB.</summary>
    public static readonly Guid UsbPrintInterface = new("28D78FAD-5A12-11D1-AE5B-0000F803A8C2");

    /// <summary>Um aparelho como o Windows o lista.</summary>
    /// <param name="InterfacePath">O caminho da interface (<c>\\?\usb#vid_…#{guid}</c>), que se abre com CreateFile.</param>
    /// <param name="PortName">O nome da porta (<c>COM3</c>) das portas seriais.</param>
    public sealed record Device(string InstanceId, string? InterfacePath, string? PortName, string? FriendlyName,
        IReadOnlyList<string> HardwareIds);

    /// <summary>Os aparelhos com essa interface; só os ligados agora quando <paramref name="present"/>.</summary>
    public static List<Device> Interfaces(Guid iface, bool present = true)
    {
        // The list is filled from the callback because EachInterface destroys the set afterwards,
        // so every SetupAPI read must run inside it.
        var list = new List<Device>();
        // PortName reads the device key's "PortName" value, which gives e.g. COM3 for serial
        // ports; for other devices it may be absent and stay null.
        EachInterface(iface, present, (set, data, info, path) =>
            list.Add(new Device(InstanceId(set, ref info), path, PortName(set, ref info),
                Property(set, ref info, SpdrpFriendlyName).FirstOrDefault(), Property(set, ref info, SpdrpHardwareId))));
        return list;
    }

    /// <summary>Todo aparelho USB ligado, com ou sem driver.</summary>
    public static List<Device> UsbDevices()
    {
        // A null class GUID with the "USB" enumerator and DigcfAllClasses lists every present
        // device under that enumerator, driver or not; these are devices, not interfaces, so no
        // path or port name is read.
        var set = SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, DigcfPresent | DigcfAllClasses);
        if (set == InvalidHandle) throw new Win32Exception();
        try
        {
            var list = new List<Device>();
            var info = new SpDevinfoData { cbSize = Marshal.SizeOf<SpDevinfoData>() };
            // The loop stops when SetupDiEnumDeviceInfo returns false past the last index; info is
            // reused, and its cbSize is set once beforehand.
            for (uint i = 0; SetupDiEnumDeviceInfo(set, i, ref info); i++)
                list.Add(new Device(InstanceId(set, ref info), null, null,
                    Property(set, ref info, SpdrpFriendlyName).FirstOrDefault(), Property(set, ref info, SpdrpHardwareId)));
            return list;
        }
        finally { SetupDiDestroyDeviceInfoList(set); }
    }

    /// <summary>O VID e o PID escritos num id do Windows (<c>USB\VID_04B8&amp;PID_0202\…</c>); null onde faltam.</summary>
    public static (ushort? Vendor, ushort? Product) VidPid(string? id)
    {
        // A null or empty id yields both parts null without running the regexes.
        if (string.IsNullOrEmpty(id)) return (null, null);
        // Only the first match counts; for "USB\VID_04B8&PID_0202\…" Vendor is 0x04B8 (1208) and
        // Product 0x0202 (514).
        static ushort? Hex(Match m) => m.Success ? Convert.ToUInt16(m.Groups[1].Value, 16) : null;
        return (Hex(Vid().Match(id)), Hex(Pid().Match(id)));
    }

    /// <summary>O id IEEE 1284 que a impressora USB dá de si (<c>MFG:…;MDL:…;</c>), null se vazio.</summary>
    public static string? Read1284(string path)
    {
        // Opened without overlapped I/O because DeviceIoControl below is called synchronously with
        // no OVERLAPPED structure.
        using var h = Open(path, overlapped: false);
        var buffer = new byte[1024];
        if (!DeviceIoControl(h, IoctlUsbprintGet1284Id, IntPtr.Zero, 0, buffer, buffer.Length, out var got, IntPtr.Zero))
            throw new Win32Exception();
        // Fewer than two bytes cannot hold the length prefix, so the answer is treated as empty.
        if (got < 2) return null;
        // Os dois primeiros bytes são o tamanho (big-endian), eles incluídos.
        var length = Math.Min(got, (buffer[0] << 8) | buffer[1]);
        // With got = 20 and a header of 0x00 0x10 (16), length is 16 and bytes 2..15 become text;
        // Min caps a header larger than got, and Max(0, …) keeps a header below 2 from giving a
        // negative count.
        var text = Encoding.Latin1.GetString(buffer, 2, Math.Max(0, length - 2)).Trim('\0', ' ');
        return text.Length > 0 ? text : null;
    }

    /// <summary>
    /// Pergunta à impressora USB pelo <c>GS I n</c> (0x42 fabricante, 0x43 modelo) e devolve o texto da
    /// resposta (<c>_texto\0</c>), ou null se ela não responde em um segundo.
    /// </summary>
    public static string? AskUsb(string path, int n)
    {
        // Up to 80 bytes are read and reading stops at the NUL terminator, which ExchangeUsb
        // removes; a timeout returns whatever arrived, possibly nothing.
        var reply = ExchangeUsb(path, [0x1D, 0x49, (byte)n], 80, TimeSpan.FromSeconds(1), end: 0x00);
        // Only a single leading underscore (0x5F) is skipped.
        var start = reply.Length > 0 && reply[0] == 0x5F ? 1 : 0;
        var text = Encoding.Latin1.GetString(reply, start, reply.Length - start).Trim('\0', ' ');
        return text.Length > 0 ? text : null;
    }

    /// <summary>Manda os bytes para a impressora USB; uma impressora que não recebe em 10 s é erro.</summary>
    public static void WriteUsb(string path, byte[] data)
    {
        // The handle is opened overlapped and wrapped with isAsync true so the write can be
        // cancelled; buffer size 0 sends the bytes straight to the device.
        using var stream = new FileStream(Open(path, overlapped: true), FileAccess.ReadWrite, 0, true);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // The async write is waited on synchronously; hitting the 10 s limit turns into
        // IOException, while other I/O errors propagate as they are.
        try { stream.WriteAsync(data, cts.Token).AsTask().GetAwaiter().GetResult(); }
        catch (OperationCanceledException) { throw new IOException("A impressora não recebeu os dados a tempo."); }
    }

    /// <summary>
    /// O estado da impressora USB: os quatro bytes de <c>DLE EOT 1..4</c>; sem resposta, o byte de estado
    /// da porta que o driver USB guarda.
    /// </summary>
    public static PrinterStatus? UsbStatus(string path)
    {
        // Nullable slots: a status byte that never arrives stays null when passed to
        // PrinterStatus.Parse.
        var bytes = new byte?[4];
        // Sends DLE EOT n for n = 1..4, each waiting 500 ms for one byte over its own handle.
        for (var n = 1; n <= 4; n++)
        {
            var reply = ExchangeUsb(path, [0x10, 0x04, (byte)n], 1, TimeSpan.FromMilliseconds(500));
            // The first silent query ends the loop, so a printer that never answers costs one 500
            // ms wait instead of four.
            if (reply.Length == 0) break;
            bytes[n - 1] = reply[0];
        }
        // When Parse gives no status, the driver's stored LPT status byte is used instead.
        if (PrinterStatus.Parse(bytes[0], bytes[1], bytes[2], bytes[3]) is { } status) return status;
        using var h = Open(path, overlapped: false);
        var port = new byte[1];
        // The fallback gives null if the IOCTL fails or returns anything other than exactly one
        // byte.
        return DeviceIoControl(h, IoctlUsbprintGetLptStatus, IntPtr.Zero, 0, port, 1, out var got, IntPtr.Zero) && got == 1
            ? PrinterStatus.FromPort(port[0])
            : null;
    }

    /// <summary>As filas de impressão instaladas (locais e conexões).</summary>
    public static List<SpoolerPrinter> SpoolerPrinters()
    {
        // Local queues plus connections to shared printers.
        const uint flags = PrinterEnumLocal | PrinterEnumConnections;
        // The first call, with no buffer, only learns the needed size; its failure return is
        // expected and ignored.
        EnumPrinters(flags, null, 2, IntPtr.Zero, 0, out var needed, out _);
        var list = new List<SpoolerPrinter>();
        // needed 0 means nothing to enumerate, so an empty list is returned without allocating.
        if (needed == 0) return list;
        var buffer = Marshal.AllocHGlobal((int)needed);
        try
        {
            if (!EnumPrinters(flags, null, 2, buffer, needed, out _, out var count)) throw new Win32Exception();
            var size = Marshal.SizeOf<PrinterInfo2>();
            for (var i = 0; i < count; i++)
            {
                // The PRINTER_INFO_2 entries lie back to back at the start of the buffer and their
                // strings point into the same block, so each string is copied before FreeHGlobal
                // runs.
                var p = Marshal.PtrToStructure<PrinterInfo2>(buffer + i * size);
                // Null name, driver or port pointers become empty strings.
                list.Add(new SpoolerPrinter(Marshal.PtrToStringUni(p.pPrinterName) ?? "", Marshal.PtrToStringUni(p.pDriverName) ?? "",
                    Marshal.PtrToStringUni(p.pPortName) ?? "", p.Status, p.Attributes));
            }
            return list;
        }
        finally { Marshal.FreeHGlobal(buffer); }
    }

    /// <summary>Manda os bytes crus (tipo RAW) para a fila do spooler, num documento só.</summary>
    public static void WriteSpooler(string queue, byte[] data, string document)
    {
        // A queue that cannot be opened raises Win32Exception with the last error.
        if (!OpenPrinter(queue, out var printer, IntPtr.Zero)) throw new Win32Exception();
        try
        {
            // The RAW datatype hands the bytes to the port without driver rendering; pOutputFile
            // stays null.
            var doc = new DocInfo1 { pDocName = document, pDatatype = "RAW" };
            // StartDocPrinter returns the job id, 0 on failure.
            if (StartDocPrinter(printer, 1, ref doc) == 0) throw new Win32Exception();
            try
            {
                if (!StartPagePrinter(printer)) throw new Win32Exception();
                var ok = WritePrinter(printer, data, data.Length, out var written);
                // O erro do WritePrinter é lido antes que o EndPagePrinter o troque pelo dele.
                var error = Marshal.GetLastPInvokeError();
                // The page is always closed before a possible throw; EndDocPrinter and
                // ClosePrinter then run in the finally blocks in the reverse order of opening.
                EndPagePrinter(printer);
                // A short write counts as failure just like a false return.
                if (!ok || written != data.Length) throw new Win32Exception(error);
            }
            finally { EndDocPrinter(printer); }
        }
        finally { ClosePrinter(printer); }
    }

    /// <summary>As portas de impressão USB (<c>USB001</c>…) dos aparelhos ligados agora.</summary>
    public static List<string> UsbPrintPorts()
    {
        var ports = new List<string>();
        EachInterface(UsbPrintInterface, true, (set, data, _, _) =>
        {
            // This is the interface's own registry key, not the device key; when it cannot be
            // opened, that interface is skipped.
            var key = SetupDiOpenDeviceInterfaceRegKey(set, ref data, 0, KeyRead);
            if (key == InvalidHandle) return;
            // The SafeRegistryHandle owns the key, so disposing reg closes it.
            using var reg = RegistryKey.FromHandle(new SafeRegistryHandle(key, true));
            // "Port Number" must be stored as a DWORD (boxed int) or the interface is skipped; a
            // missing "Base Name" falls back to "USB".
            if (reg.GetValue("Port Number") is int number)
                ports.Add(PrinterPresence.UsbPortName(reg.GetValue("Base Name") as string ?? "USB", number));
        });
        return ports;
    }

    /// <summary>Se a porta serial com esse nome (<c>COM3</c> ou <c>COM3:</c>) existe agora.</summary>
    public static bool SerialPortPresent(string port)
    {
        // " COM3: " becomes "COM3", compared case-insensitively; the present COM interfaces are
        // enumerated again on every call.
        var name = port.Trim().TrimEnd(':');
        return Interfaces(ComPortInterface, present: true).Any(d => string.Equals(d.PortName, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>O endereço de uma porta "Standard TCP/IP" do Windows, null se a porta não for dessas.</summary>
    public static (string Host, int Port)? TcpPort(string portName)
    {
        // portName is appended to the monitor's Ports subkey; a missing key means the port is not
        // a Standard TCP/IP one.
        using var key = Registry.LocalMachine.OpenSubKey(
            @"SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports\" + portName);
        if (key is null) return null;
        // A non-empty HostName wins; otherwise the IPAddress value is used.
        var host = key.GetValue("HostName") as string is { Length: > 0 } name ? name : key.GetValue("IPAddress") as string;
        if (string.IsNullOrWhiteSpace(host)) return null;
        // PortNumber counts only as a positive DWORD; anything else gives 9100.
        return (host.Trim(), key.GetValue("PortNumber") is int p and > 0 ? p : 9100);
    }

    // ── SetupAPI ─────────────────────────────────────────────────────────

    private static void EachInterface(Guid iface, bool present, Action<IntPtr, SpDeviceInterfaceData, SpDevinfoData, string?> each)
    {
        // DigcfDeviceInterface makes iface an interface class GUID; DigcfPresent is added only
        // when present is true.
        var set = SetupDiGetClassDevs(ref iface, null, IntPtr.Zero, DigcfDeviceInterface | (present ? DigcfPresent : 0));
        if (set == InvalidHandle) throw new Win32Exception();
        try
        {
            var data = new SpDeviceInterfaceData { cbSize = Marshal.SizeOf<SpDeviceInterfaceData>() };
            // The loop ends when SetupDiEnumDeviceInterfaces returns false after the last
            // interface; data is reused across iterations.
            for (uint i = 0; SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref iface, i, ref data); i++)
            {
                // A fresh SpDevinfoData per interface is filled by the detail call, so the
                // callback sees the device behind this interface.
                var info = new SpDevinfoData { cbSize = Marshal.SizeOf<SpDevinfoData>() };
                var path = InterfacePath(set, ref data, ref info);
                // The callback runs while set is alive; anything it keeps must be copied, since
                // set is destroyed right after the loop.
                each(set, data, info, path);
            }
        }
        finally { SetupDiDestroyDeviceInfoList(set); }
    }

    private static string? InterfacePath(IntPtr set, ref SpDeviceInterfaceData data, ref SpDevinfoData info)
    {
        // The first call, with no buffer, only reports the size and fails by design; needed 0
        // means the size could not be learned.
        SetupDiGetDeviceInterfaceDetail(set, ref data, IntPtr.Zero, 0, out var needed, ref info);
        if (needed == 0) return null;
        var buffer = Marshal.AllocHGlobal((int)needed);
        try
        {
            // SP_DEVICE_INTERFACE_DETAIL_DATA_W: cbSize é o da estrutura fixa (8 em 64 bits, 6 em 32), o texto vem depois do DWORD.
            Marshal.WriteInt32(buffer, IntPtr.Size == 8 ? 8 : 6);
            // The DevicePath text begins at offset 4, right after the DWORD cbSize.
            return SetupDiGetDeviceInterfaceDetail(set, ref data, buffer, needed, out _, ref info)
                ? Marshal.PtrToStringUni(buffer + 4)
                : null;
        }
        finally { Marshal.FreeHGlobal(buffer); }
    }

    /// <summary>
    /// On failure the instance id is "", not null.
    /// </summary>
    private static string InstanceId(IntPtr set, ref SpDevinfoData info)
    {
        var buffer = new char[1024];
        // needed counts the terminating NUL, hence the minus one; it is capped at the 1024-char
        // buffer.
        return SetupDiGetDeviceInstanceId(set, ref info, buffer, buffer.Length, out var needed)
            ? new string(buffer, 0, Math.Max(0, Math.Min(buffer.Length, needed) - 1)).TrimEnd('\0')
            : "";
    }

    /// <summary>Uma propriedade de texto (REG_SZ ou REG_MULTI_SZ) do aparelho, em partes.</summary>
    private static IReadOnlyList<string> Property(IntPtr set, ref SpDevinfoData info, uint property)
    {
        // A missing property or one larger than 4096 bytes makes the call fail and gives an empty
        // list.
        var buffer = new byte[4096];
        if (!SetupDiGetDeviceRegistryProperty(set, ref info, property, out _, buffer, buffer.Length, out var needed))
            return [];
        // REG_MULTI_SZ parts are NUL-separated and empty entries are dropped, so a REG_SZ yields
        // one element and a hardware id list yields one element per id.
        return Encoding.Unicode.GetString(buffer, 0, Math.Min(buffer.Length, needed))
            .Split('\0', StringSplitOptions.RemoveEmptyEntries);
    }

    private static string? PortName(IntPtr set, ref SpDevinfoData info)
    {
        // Opens the device's hardware key (DIREG_DEV) in global scope, read-only.
        var key = SetupDiOpenDevRegKey(set, ref info, DicsFlagGlobal, 0, DiregDev, KeyRead);
        if (key == InvalidHandle) return null;
        using var reg = RegistryKey.FromHandle(new SafeRegistryHandle(key, true));
        return reg.GetValue("PortName") as string;
    }

    // ── A classe de impressora USB ───────────────────────────────────────

    private static SafeFileHandle Open(string path, bool overlapped)
    {
        // Read and write access with read and write sharing; the caller picks overlapped or
        // synchronous mode, and failure raises Win32Exception.
        var h = CreateFile(path, GenericRead | GenericWrite, FileShareRead | FileShareWrite, IntPtr.Zero, OpenExisting,
            overlapped ? FileFlagOverlapped : 0, IntPtr.Zero);
        if (h.IsInvalid) throw new Win32Exception();
        return h;
    }

    /// <summary>Manda o pedido e lê a resposta até <paramref name="max"/> bytes, o byte final ou o tempo acabar.</summary>
    private static byte[] ExchangeUsb(string path, byte[] request, int max, TimeSpan wait, byte? end = null)
    {
        // The FileStream takes ownership of the handle, so disposing it closes the device.
        using var stream = new FileStream(Open(path, overlapped: true), FileAccess.ReadWrite, 0, true);
        // One deadline covers the write and every read together.
        using var cts = new CancellationTokenSource(wait);
        var reply = new List<byte>();
        try
        {
            stream.WriteAsync(request, cts.Token).AsTask().GetAwaiter().GetResult();
            var chunk = new byte[max];
            while (reply.Count < max)
            {
                // Each read asks only for the room left, so reply never exceeds max.
                var n = stream.ReadAsync(chunk.AsMemory(0, max - reply.Count), cts.Token).AsTask().GetAwaiter().GetResult();
                // A zero-byte read ends the exchange early.
                if (n <= 0) break;
                reply.AddRange(chunk.AsSpan(0, n).ToArray());
                // Stops as soon as the end byte appears anywhere in what has arrived.
                if (end is { } e && reply.Contains(e)) break;
            }
        }
        catch (OperationCanceledException) { }
        // Cuts at the first end byte and drops it with everything after; five bytes whose fourth
        // is the end byte leave three.
        if (end is { } last && reply.IndexOf(last) is var at and >= 0) reply.RemoveRange(at, reply.Count - at);
        return [.. reply];
    }

    /// <summary>
    /// Captures four hex digits after VID_, in any case.
    /// </summary>
    [GeneratedRegex(@"VID_([0-9A-F]{4})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex Vid();

    [GeneratedRegex(@"PID_([0-9A-F]{4})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex Pid();

    /// <summary>
    /// INVALID_HANDLE_VALUE, returned on failure by SetupDiGetClassDevs and by the registry key
    /// openers.
    /// </summary>
    private static readonly IntPtr InvalidHandle = new(-1);
    private const uint DigcfPresent = 0x02, DigcfAllClasses = 0x04, DigcfDeviceInterface = 0x10;
    private const uint SpdrpHardwareId = 0x01, SpdrpFriendlyName = 0x0C;
    private const uint DicsFlagGlobal = 1, DiregDev = 1, KeyRead = 0x20019;
    private const uint GenericRead = 0x80000000, GenericWrite = 0x40000000, FileShareRead = 1, FileShareWrite = 2;
    private const uint OpenExisting = 3, FileFlagOverlapped = 0x40000000;
    /// <summary>
    /// IOCTLs of the USB printer class driver: the LPT status byte and the IEEE 1284 id.
    /// </summary>
    private const uint IoctlUsbprintGetLptStatus = 0x220030, IoctlUsbprintGet1284Id = 0x220034;
    private const uint PrinterEnumLocal = 0x02, PrinterEnumConnections = 0x04;

    /// <summary>
    /// Mirrors SP_DEVINFO_DATA; cbSize must be set to Marshal.SizeOf before each use, as the
    /// callers do.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct SpDevinfoData
    {
        public int cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    /// <summary>
    /// Mirrors SP_DEVICE_INTERFACE_DATA; it likewise needs cbSize set before enumeration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct SpDeviceInterfaceData
    {
        public int cbSize;
        public Guid InterfaceClassGuid;
        public uint Flags;
        public IntPtr Reserved;
    }

    /// <summary>
    /// Mirrors PRINTER_INFO_2 field by field; only name, driver, port, status and attributes are
    /// read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct PrinterInfo2
    {
        public IntPtr pServerName, pPrinterName, pShareName, pPortName, pDriverName, pComment, pLocation, pDevMode,
            pSepFile, pPrintProcessor, pDatatype, pParameters, pSecurityDescriptor;
        public uint Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
    }

    /// <summary>
    /// Unicode CharSet makes the strings marshal as wide strings for StartDocPrinterW.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DocInfo1
    {
        public string pDocName;
        public string? pOutputFile;
        public string pDatatype;
    }

    /// <summary>
    /// ref Guid form used for interface enumeration.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetupDiGetClassDevsW")]
    private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string? enumerator, IntPtr parent, uint flags);

    /// <summary>
    /// IntPtr form used to pass no class GUID when listing all USB devices.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetupDiGetClassDevsW")]
    private static extern IntPtr SetupDiGetClassDevs(IntPtr classGuid, string? enumerator, IntPtr parent, uint flags);

    [DllImport("setupapi.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr info, ref Guid iface, uint index, ref SpDeviceInterfaceData data);

    [DllImport("setupapi.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiEnumDeviceInfo(IntPtr set, uint index, ref SpDevinfoData info);

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetailW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SpDeviceInterfaceData data, IntPtr detail, uint size,
        out uint needed, ref SpDevinfoData info);

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetupDiGetDeviceInstanceIdW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiGetDeviceInstanceId(IntPtr set, ref SpDevinfoData info, [Out] char[] id, int size, out int needed);

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetupDiGetDeviceRegistryPropertyW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr set, ref SpDevinfoData info, uint property, out uint type,
        [Out] byte[] buffer, int size, out int needed);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern IntPtr SetupDiOpenDevRegKey(IntPtr set, ref SpDevinfoData info, uint scope, uint profile, uint keyType, uint access);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern IntPtr SetupDiOpenDeviceInterfaceRegKey(IntPtr set, ref SpDeviceInterfaceData data, uint reserved, uint access);

    [DllImport("setupapi.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);

    /// <summary>
    /// Returns a SafeFileHandle so the device is closed when the handle is disposed.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateFileW")]
    private static extern SafeFileHandle CreateFile(string path, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

    /// <summary>
    /// The overlapped argument is always IntPtr.Zero, so callers pass a handle opened without
    /// overlapped I/O.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeviceIoControl(SafeFileHandle device, uint code, IntPtr input, int inputSize, [Out] byte[] output,
        int outputSize, out int returned, IntPtr overlapped);

    /// <summary>
    /// Level 2 selects PRINTER_INFO_2 entries.
    /// </summary>
    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "EnumPrintersW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool EnumPrinters(uint flags, string? name, uint level, IntPtr buffer, uint size, out uint needed, out uint returned);

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "OpenPrinterW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool OpenPrinter(string name, out IntPtr printer, IntPtr defaults);

    [DllImport("winspool.drv", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool ClosePrinter(IntPtr printer);

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "StartDocPrinterW")]
    private static extern int StartDocPrinter(IntPtr printer, int level, ref DocInfo1 doc);

    [DllImport("winspool.drv", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool EndDocPrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool StartPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool EndPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool WritePrinter(IntPtr printer, byte[] data, int count, out int written);
}
