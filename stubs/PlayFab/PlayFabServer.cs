// Stand-in for the PlayFab title backend: accounts, user data, names, statistics kept in a JSON store in Engine.BackendFolder; title data and catalogs from PlayFab/title.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PlayFab
{
    internal class PlayFabException : Exception
    {
        public readonly PlayFabError Error;

        public PlayFabException(string message, string field = null, string detail = null) : base(message)
        {
            Error = new PlayFabError { ErrorMessage = message };
            if (field != null)
            {
                Error.ErrorDetails = new Dictionary<string, List<string>> { { field, new List<string> { detail } } };
            }
        }
    }

    internal class Account
    {
        public string PlayFabId;
        public string CustomId;
        public string AndroidDeviceId;
        public string DisplayName;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    internal class TitleContent
    {
        public Dictionary<string, JToken> TitleData;
        public Dictionary<string, List<ClientModels.CatalogItem>> Catalogs;
    }

    internal static class PlayFabServer
    {
        const string StoreFile = "playfab-store.json";
        static List<Account> accounts;
        static string loadedFolder;
        static TitleContent title;
        /// <summary>
        /// One session serves the whole process and each Login replaces it, while PlayFab keeps a
        /// separate session ticket for each client.
        /// </summary>
        static Account session;

        public static TitleContent Title
        {
            get
            {
                if (title == null)
                {
                    title = JsonConvert.DeserializeObject<TitleContent>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json")));
                }
                return title;
            }
        }

        public static List<Account> Accounts
        {
            get
            {
                string folder = Engine.BackendFolder ?? string.Empty;
                if (accounts == null || folder != loadedFolder)
                {
                    string path = Path.Combine(folder, StoreFile);
                    accounts = folder.Length > 0 && File.Exists(path)
                        ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(path))
                        : new List<Account>();
                    loadedFolder = folder;
                    session = null;
                }
                return accounts;
            }
        }

        public static void Save()
        {
            // With Engine.BackendFolder unset, nothing is written and accounts last only while the
            // process runs, unlike PlayFab, which keeps them on the service.
            if (!string.IsNullOrEmpty(loadedFolder))
            {
                Directory.CreateDirectory(loadedFolder);
                File.WriteAllText(Path.Combine(loadedFolder, StoreFile), JsonConvert.SerializeObject(accounts, Formatting.Indented));
            }
        }

        // The logged-in account of this client (none after Engine.BackendFolder has changed: Accounts then reloads).
        public static Account LoggedIn()
        {
            if (session == null || !Accounts.Contains(session))
            {
                throw new PlayFabException("Must be logged in to call this method");
            }
            return session;
        }

        public static Account Find(string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId))
            {
                return LoggedIn();
            }
            Account found = Accounts.Find(a => a.PlayFabId == playFabId);
            if (found == null)
            {
                throw new PlayFabException("User not found");
            }
            return found;
        }

        public static ClientModels.LoginResult Login(Predicate<Account> match, Action<Account> setId, bool create)
        {
            if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
            {
                throw new PlayFabException("You must set your titleId before making an api call");
            }
            Account account = Accounts.Find(match);
            bool created = false;
            if (account == null)
            {
                if (!create)
                {
                    throw new PlayFabException("User not found");
                }
                account = CreateAccount(setId);
                created = true;
            }
            session = account;
            Debug.Log("[PlayFab] logged in " + account.PlayFabId + (created ? " (new account)" : string.Empty));
            return new ClientModels.LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
        }

        public static Account CreateAccount(Action<Account> setUp)
        {
            Account account = new Account { PlayFabId = NewPlayFabId() };
            setUp(account);
            Accounts.Add(account);
            Save();
            return account;
        }

        // Accounts holding the statistic, best first, as (account, value).
        public static List<KeyValuePair<Account, int>> Ranking(string statisticName, Account alwaysIncluded)
        {
            List<KeyValuePair<Account, int>> ranking = new List<KeyValuePair<Account, int>>();
            foreach (Account account in Accounts)
            {
                int value;
                if (account.Statistics.TryGetValue(statisticName, out value) || account == alwaysIncluded)
                {
                    ranking.Add(new KeyValuePair<Account, int>(account, value));
                }
            }
            ranking.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key.PlayFabId, b.Key.PlayFabId));
            return ranking;
        }

        static string NewPlayFabId()
        {
            string id;
            do
            {
                id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            } while (Accounts.Exists(a => a.PlayFabId == id));
            return id;
        }
    }
}
