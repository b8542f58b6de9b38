/*
 * Contract that COM clients reach through late-bound IDispatch calls, covering process lookup,
 * registry setup, host-name lookup, opening, printing and selecting files, reminders, logging and
 * environment setup. Each method carries a fixed dispatch ID that late-bound callers use to find
 * it.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Renbevia.Office.Base.FileManagement;

[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFileManager
{
    /// <summary>
    /// Unlike the methods below, neither property has an explicit DispId.
    /// </summary>
    public Window FormOwner { get; set; }

    public long Formhwnd { get; set; }

    [DispId(1)] public bool FindProcessWithName(string name);

    [DispId(2)]
    public void SetRegistryKeysForOffice();

    [DispId(3)] public string ConvertIPAddressToHostname(string ipAddress);

    [DispId(4)] public bool OpenFile(string path, string fileName);

    [DispId(5)] public bool PrintFile(string path, string fileName);

    /// <summary>
    /// The numbering skips 6, and renumbering a member would break callers that resolved it by its
    /// DispId.
    /// </summary>
    [DispId(7)] public string ShowReminder(long formhwnd, string date, string name);

    [DispId(8)] public bool StartBanking(long mandatorNumber);

    [DispId(9)] public bool Belegverknuepfung(string[] files, string port);

    /// <summary>
    /// Callers that omit programType get "CO".
    /// </summary>
    [DispId(10)]
    public void PrepareEnvironment(string host, string port, string mandator, string programType = "CO");

    [DispId(11)] public void StartGetGlobalMandator();

    [DispId(12)] public string GetGlobalMandator();

    /// <summary>
    /// selectedTabIndex defaults to 1 when omitted.
    /// </summary>
    [DispId(13)]
    public void ShowProperties(string mandator, string[] files, long selectedIndex, bool isDms, bool isPreviewActive,
        int selectedTabIndex = 1);

    [DispId(14)]
    public string SelectFile(string mandator, string type, string preSelectedFolder, string preSelectedFile,
        bool isDms = true);

    [DispId(15)] public void Open(string path, string fileId, bool isDms);

    [DispId(16)] public string GetTempPath();

    [DispId(17)] public void WriteToLog(string message, string callerMemberName);

    [DispId(18)] public string EscapeUrl(string filename);

    [DispId(19)] public void OpenFilename(string fileName);
}
