/*
 * Keeps the locally saved accounts and the last logged-in phone number in users.json under
 * V.AppDataDir. The file is read lazily on first access through Data, or again through Load. Add,
 * SetUser and the other calls change only the in-memory store, and nothing reaches disk until Save
 * writes the whole store back. Read and write errors are logged, never thrown: a bad or missing
 * file yields an empty store.
 */
using System.IO;
using ZalveLix.Models;

namespace ZalveLix
{
    /// <summary>本机保存的账号（AppDataDir/users.json）和最后登录的账号</summary>
    public static class NativeConfig
    {
        /// <summary>
        /// User holds the phone number of the last login; Users is ordered newest first.
        /// </summary>
        class Store
        {
            public string User { get; set; }
            public List<UserModel> Users { get; set; } = new();
        }

        static Store store;

        static string FilePath => Path.Combine(V.AppDataDir, "users.json");

        /// <summary>
        /// Reads the file on first use. Later calls reuse the cached store until Load replaces it.
        /// </summary>
        static Store Data => store ??= Read();

        static Store Read()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    // NUL characters are removed before deserializing.
                    var data = File.ReadAllText(FilePath).Replace("\0", "").Json<Store>();
                    if (data != null)
                    {
                        data.Users ??= new();
                        // Guarantees a non-null list with no null entries, so the lookups below
                        // can dereference each item.
                        data.Users.RemoveAll(x => x == null);
                        return data;
                    }
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "NativeConfig Load");
            }
            return new Store();
        }

        public static void Load()
        {
            // Rereads from disk and drops any unsaved in-memory changes.
            store = Read();
        }

        public static IEnumerable<UserModel> Enumerables()
        {
            // Returns a copy of the list, so callers cannot reorder the store; the UserModel
            // objects inside are still shared.
            return Data.Users.ToList();
        }

        public static UserModel Get(string phoneNumber)
        {
            return Data.Users.FirstOrDefault(x => x.phoneNumber == phoneNumber);
        }

        /// <summary>最后登录的账号</summary>
        public static UserModel GetUser()
        {
            // Null when no last login was set or that number is no longer stored.
            return Data.User == null ? null : Get(Data.User);
        }

        /// <summary>添加账号，或替换同手机号的已存账号；最新的排在最前</summary>
        public static void Add(UserModel user)
        {
            if (user == null) return;
            // Removing by phoneNumber keeps at most one entry per number. A null number matches
            // and replaces stored entries that also have a null number.
            Data.Users.RemoveAll(x => x.phoneNumber == user.phoneNumber);
            Data.Users.Insert(0, user);
        }

        public static void SetUser(string phoneNumber)
        {
            // In memory only; call Save to persist it.
            Data.User = phoneNumber;
        }

        public static void Save()
        {
            try
            {
                // Overwrites the file with the full store: the last user plus all accounts.
                File.WriteAllText(FilePath, Data.ToJson());
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "NativeConfig Save");
            }
        }
    }
}
