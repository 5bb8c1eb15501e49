/*
 * Stores three boolean preferences as JSON in the app data folder. Get loads them and falls back
 * to defaults, Save writes them back, and failures are logged rather than thrown.
 */
using System.IO;
using System.Text.Json.Serialization;

namespace ZalveLix.Foundation;

class VSettings
{
    static readonly string VsettingsPath = Path.Combine(V.AppDataDir, "vsettings.json");

    public bool RememberPassword { get; set; }
    public bool IHaveReadTheAgreementByDefault { get; set; }
    public bool NoticePopupNotTips { get; set; }

    public static VSettings Get()
    {
        try
        {
            if (File.Exists(VsettingsPath))
            {
                // Strips NUL characters, so a file holding only NULs gives defaults instead of a
                // parse error.
                var text = File.ReadAllText(VsettingsPath).Replace("\0", "");
                if (string.IsNullOrWhiteSpace(text)) return new();
                return text.Json<VSettings>() ?? new();
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "VSettings Get");
        }
        return new();
    }

    public void Save()
    {
        try
        {
            // Overwrites the whole file; a failure is only logged, so callers cannot detect it.
            File.WriteAllText(VsettingsPath, this.ToJson());
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "ZalveLix");
        }
    }
}
