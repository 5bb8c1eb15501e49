/*
 * Holds user preferences and persists them as user_settings.json under V.UserDataDir. Get reads
 * and deserializes the file, falling back to a default instance when the file is missing, blank,
 * deserializes to null or cannot be read. Save writes the current values over the file, creating
 * the directory first. Both methods log failures through Serilog instead of throwing, so Get
 * returns an instance on every path and Save never throws.
 */
using System;
using System.IO;

namespace ZalveLix.Foundation
{
    internal class VUserSettings
    {
        public int PhoneListOrder { get; set; }
        public bool IsRealTimeRefresh { get; set; }
        public bool MultiWinSelectModeNoTips { get; set; }
        public bool NotMainGuide { get; set; }
        /// <summary>
        /// These initializers are the values a fresh instance starts with, as returned by Get when
        /// no file exists.
        /// </summary>
        public string ItemViewSizeMode { get; set; } = "60%";
        public bool IsNativeInputMethod { get; set; } = true;
        public bool IsShortcutKey { get; set; }
        public string ShortcutKey { get; set; } = "A";
        public bool Is480Window { get; set; }
        public bool Is320Window { get; set; } = true;
        public bool IsCustomWindow { get; set; } = false;
        public string WindowSize { get; set; }
        public bool IsCenterWindow { get; set; } = true;
        public bool IsOverlayWindow { get; set; }
        public bool IsPosWindow { get; set; }
        public bool IsVirtualKeyMapping { get; set; }
        public bool WhetherToExitDirectly { get; set; } = true;
        public bool IsListMoreAll { get; set; } = true;
        public bool IsListMoreGroup { get; set; }
        public bool ClipboardSendAllTextNoTips { get; set; }
        public bool ClipboardSendOrderTextNoTips { get; set; }
        public bool IsGlobalMute { get; set; }
        public string ActiveionCodeDate { get; set; } = string.Empty;
        public int ActiveionCode { get; set; }
        public int MultiWinScreenDirection { get; set; }
        public bool HasShownWindowOverloadWarning { get; set; }

        private static string FilePath => Path.Combine(V.UserDataDir, "user_settings.json");

        public VUserSettings()
        {
        }
         public static  VUserSettings Get()
         {
            try
            {
                var path = FilePath;
                if (File.Exists(path))
                {
                    // NUL characters are stripped before parsing, so a file made only of NULs
                    // becomes blank and yields defaults.
                    var json = File.ReadAllText(path).Replace("\0", "");
                    if (string.IsNullOrWhiteSpace(json))
                    {
                        return new VUserSettings();
                    }
                    // A null result from deserialization also falls back to defaults.
                    return json.Json<VUserSettings>() ?? new VUserSettings();
                }
            }
            catch (Exception e)
            {
                // Read and parse errors are logged, and the fallback instance below is returned.
                Serilog.Log.Error(e, nameof(VUserSettings) + " " + nameof(Get));
            }
            return new VUserSettings();
        }

        public void Save()
        {
            try
            {
                var path = FilePath;
                var dir = Path.GetDirectoryName(path);
                // GetDirectoryName can return an empty string for a bare file name, in which case
                // no directory is created.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // The whole file is overwritten with the serialized current state.
                File.WriteAllText(path, this.ToJson());
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, nameof(VUserSettings) + " " + nameof(Save));
            }
        }
    }
}
