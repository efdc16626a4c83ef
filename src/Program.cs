/*
 * Loads the JSON settings that sit beside the executable, shows the login dialog, then runs the
 * main upload form, which starts once the dialog closes whatever its result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Apewer;

static class Program
{
    static Json _config;
    public static Json Config { get => _config; }

    public static void LoadConfig()
    {
        var assemblyFile = Assembly.GetExecutingAssembly().Location;
        var assemblyDir = Path.GetDirectoryName(assemblyFile);
        // The file takes the assembly's name, so Upload.exe reads Upload.json. When no usable JSON
        // comes back, an empty object is used instead, so Config is never null.
        var configName = Path.GetFileNameWithoutExtension(assemblyFile) + ".json";
        var configFile = Path.Combine(assemblyDir, configName);
        var json = Json.From(StorageUtility.ReadFile(configFile, true).Text());
        if (!json) json = Json.NewObject();
        _config = json;
    }

    [STAThread]
    static void Main()
    {
        LoadConfig();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Login.frmLogin login = new Login.frmLogin();
        login.ShowDialog();
        Application.Run(new UploadEL.Upload_Generic());
    }
}
