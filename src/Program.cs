using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Apewer;

/// <summary>
/// Application entry point; the parsed JSON config is held here so other classes can read values
/// such as FTP credentials from it.
/// </summary>
static class Program
{
    static Json _config;
    public static Json Config { get => _config; }

    public static void LoadConfig()
    {
        var __assembly_file = Assembly.GetExecutingAssembly().Location;
        var __assembly_dir = Path.GetDirectoryName(__assembly_file);
        var __config_name = Path.GetFileNameWithoutExtension(__assembly_file) + ".json";
        var __config_file = Path.Combine(__assembly_dir, __config_name);
        // The config file is the executable's own name with a .json extension, in the same folder;
        // for example UploadEL.exe reads UploadEL.json.
        var __bytes = StorageUtility.ReadFile(__config_file, true);
        var __text = __bytes.Text();
        var __json = Json.From(__text);
        // An unreadable or missing config falls back to an empty object, so later lookups run
        // against an empty object instead of a null reference.
        if (!__json) __json = Json.NewObject();
        _config = __json;
    }

    [STAThread]
    static void Main()
    {
        // Config must load before any form is built, because FTP credentials are read from it on
        // demand.
        LoadConfig();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Login.frmLogin login = new Login.frmLogin();
        login.ShowDialog();
        // The main form starts after the login dialog closes, and the result of the dialog is not
        // checked.
        Application.Run(new UploadEL.Upload_Generic());
    }
}
