// Stand-in for the Windows Firewall type library (NetFwTypeLib, hnetcfg.dll): the interfaces the program
// calls, declared late-bound (IDispatch) with Windows' interface IDs and dispatch IDs, so only the called
// members are listed. The objects themselves come from Windows through their ProgIDs (HNetCfg.*).
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// Only UPnP is declared here; the Windows enum also has file and printer sharing (0), remote
    /// desktop (2) and none (3).
    /// </summary>
    public enum NET_FW_SERVICE_TYPE_
    {
        NET_FW_SERVICE_UPNP = 1
    }

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwMgr
    {
        [DispId(1)]
        INetFwPolicy LocalPolicy { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy
    {
        [DispId(1)]
        INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwProfile
    {
        /// <summary>
        /// FirewallEnabled is read-only in this stub, while Windows' INetFwProfile also lets it be
        /// set.
        /// </summary>
        [DispId(2)]
        bool FirewallEnabled { get; }

        [DispId(3)]
        bool ExceptionsNotAllowed { get; set; }

        [DispId(9)]
        INetFwServices Services { get; }

        [DispId(10)]
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplication
    {
        [DispId(1)]
        string Name { get; set; }

        [DispId(2)]
        string ProcessImageFileName { get; set; }

        [DispId(5)]
        string RemoteAddresses { get; set; }

        [DispId(6)]
        bool Enabled { get; set; }
    }

    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        [DispId(2)]
        void Add(INetFwAuthorizedApplication app);

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("79FD57C8-908E-4A36-9888-D5B3F0A444CF"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwService
    {
        [DispId(2)]
        NET_FW_SERVICE_TYPE_ Type { get; }

        [DispId(7)]
        bool Enabled { get; set; }
    }

    [ComImport, Guid("79649BB4-903E-421B-94C9-79848E79F6EE"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwServices : IEnumerable
    {
        [DispId(2)]
        INetFwService Item(NET_FW_SERVICE_TYPE_ svcType);

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(7)]
        INetFwRules Rules { get; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules
    {
        [DispId(4)]
        INetFwRule Item(string name);
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        /// <summary>
        /// Enabled is read-only in this stub, while Windows' INetFwRule also has a setter for it.
        /// </summary>
        [DispId(14)]
        bool Enabled { get; }
    }
}
