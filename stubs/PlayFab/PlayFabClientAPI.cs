// Stand-in for the PlayFab client API: each call is answered by the in-process server, its callback run on the next frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// customData and extraHeaders are ignored by every call in this stub, unlike the PlayFab
        /// SDK, which sends the headers and hands customData back on the result.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                Require(request.CustomId, "CustomId");
                return PlayFabServer.Login(a => a.CustomId == request.CustomId, a => a.CustomId = request.CustomId, request.CreateAccount == true);
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// request.TitleId is ignored here, because Login checks only PlayFabSettings.TitleId,
        /// while the PlayFab SDK uses a TitleId given in the request and falls back to the
        /// settings.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                Require(request.AndroidDeviceId, "AndroidDeviceId");
                return PlayFabServer.Login(a => a.AndroidDeviceId == request.AndroidDeviceId, a => a.AndroidDeviceId = request.AndroidDeviceId, request.CreateAccount == true);
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                Account account = PlayFabServer.LoggedIn();
                foreach (StatisticUpdate update in request.Statistics ?? new List<StatisticUpdate>())
                {
                    Require(update.StatisticName, "StatisticName");
                    // Each value simply overwrites the stored one, whereas PlayFab applies the
                    // aggregation method set for the statistic on the title, such as Max or Sum.
                    account.Statistics[update.StatisticName] = update.Value;
                }
                PlayFabServer.Save();
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                Account account = PlayFabServer.LoggedIn();
                string name = request.DisplayName;
                if (name == null || name.Length < 3 || name.Length > 25)
                {
                    throw new PlayFabException("Invalid input parameters", "DisplayName", "The DisplayName must be between 3 and 25 characters long.");
                }
                if (PlayFabServer.Accounts.Exists(a => a != account && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new PlayFabException("Name not available");
                }
                account.DisplayName = name;
                PlayFabServer.Save();
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                PlayFabServer.LoggedIn();
                Dictionary<string, string> data = new Dictionary<string, string>();
                foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> pair in PlayFabServer.Title.TitleData)
                {
                    // A value written as a JSON object or list in title.json is served as its JSON text.
                    data[pair.Key] = pair.Value.Type == Newtonsoft.Json.Linq.JTokenType.String ? (string)pair.Value : pair.Value.ToString(Newtonsoft.Json.Formatting.None);
                }
                return new GetTitleDataResult { Data = data };
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                PlayFabServer.LoggedIn();
                List<CatalogItem> items;
                if (request.CatalogVersion == null || !PlayFabServer.Title.Catalogs.TryGetValue(request.CatalogVersion, out items))
                {
                    throw new PlayFabException("Invalid catalog version", "CatalogVersion", "No catalog named " + request.CatalogVersion);
                }
                return new GetCatalogItemsResult { Catalog = items.ConvertAll(i => new CatalogItem { ItemId = i.ItemId, Description = i.Description, Tags = new List<string>(i.Tags ?? new List<string>()), CustomData = i.CustomData }) };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                Account account = PlayFabServer.LoggedIn();
                foreach (KeyValuePair<string, string> pair in request.Data ?? new Dictionary<string, string>())
                {
                    // As on PlayFab, a null value removes the key.
                    if (pair.Value == null)
                    {
                        account.Data.Remove(pair.Key);
                        continue;
                    }
                    account.Data[pair.Key] = pair.Value;
                }
                PlayFabServer.Save();
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                // With a PlayFabId given, Find never checks for a login, so in this stub this call
                // answers without one, unlike PlayFab, where client calls other than the logins
                // need a session.
                Account account = PlayFabServer.Find(request.PlayFabId);
                Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
                foreach (KeyValuePair<string, string> pair in account.Data)
                {
                    if (request.Keys == null || request.Keys.Contains(pair.Key))
                    {
                        data[pair.Key] = new UserDataRecord { Value = pair.Value };
                    }
                }
                return new GetUserDataResult { Data = data };
            }, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                // As in GetUserData, a given PlayFabId skips the login check here.
                Account account = PlayFabServer.Find(request.PlayFabId);
                return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName } } };
            }, resultCallback, errorCallback);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                PlayFabServer.LoggedIn();
                return new GetTimeResult { Time = DateTime.UtcNow };
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                PlayFabServer.LoggedIn();
                int count = ResultsCount(request.MaxResultsCount);
                if (request.StartPosition < 0)
                {
                    throw new PlayFabException("Invalid input parameters", "StartPosition", "StartPosition must not be negative.");
                }
                return new GetLeaderboardResult { Leaderboard = Entries(request.StatisticName, null, request.StartPosition, count) };
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                // As in GetUserData, a given PlayFabId skips the login check here.
                Account player = PlayFabServer.Find(request.PlayFabId);
                int count = ResultsCount(request.MaxResultsCount);
                Require(request.StatisticName, "StatisticName");
                List<KeyValuePair<Account, int>> ranking = PlayFabServer.Ranking(request.StatisticName, player);
                int position = ranking.FindIndex(e => e.Key == player);
                int start = Math.Max(0, Math.Min(position - count / 2, ranking.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = Entries(request.StatisticName, player, start, count) };
            }, resultCallback, errorCallback);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(() =>
            {
                PlayFabServer.LoggedIn();
                // Only receipts made by Prime31.GoogleIAB in this same process pass, since
                // IsIssuedReceipt looks them up in memory, whereas PlayFab has Google Play verify
                // the receipt. CurrencyCode and PurchasePrice are not read.
                if (!Prime31.GoogleIAB.IsIssuedReceipt(request.ReceiptJson, request.Signature))
                {
                    throw new PlayFabException("Invalid receipt", "ReceiptJson", "The receipt and signature were not issued by Google Play.");
                }
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);
        }

        // Test-only: another player's account (display name, Trophies) added to the store, the login untouched; returns its PlayFabId.
        public static string AddOtherPlayerForTest(string displayName, int trophies)
        {
            return PlayFabServer.CreateAccount(a =>
            {
                a.DisplayName = displayName;
                a.Statistics["Trophies"] = trophies;
            }).PlayFabId;
        }

        static List<PlayerLeaderboardEntry> Entries(string statisticName, Account alwaysIncluded, int start, int count)
        {
            Require(statisticName, "StatisticName");
            List<KeyValuePair<Account, int>> ranking = PlayFabServer.Ranking(statisticName, alwaysIncluded);
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            for (int i = start; i < ranking.Count && i < start + count; i++)
            {
                entries.Add(new PlayerLeaderboardEntry { PlayFabId = ranking[i].Key.PlayFabId, DisplayName = ranking[i].Key.DisplayName, StatValue = ranking[i].Value, Position = i });
            }
            return entries;
        }

        static int ResultsCount(int? maxResultsCount)
        {
            int count = maxResultsCount ?? 10;
            if (count < 1 || count > 100)
            {
                throw new PlayFabException("Invalid input parameters", "MaxResultsCount", "MaxResultsCount must be between 1 and 100.");
            }
            return count;
        }

        static void Require(string value, string field)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new PlayFabException("Invalid input parameters", field, "The " + field + " field is required.");
            }
        }

        // The server answers at once; the client hears back on the next frame, through exactly one of the callbacks.
        static void Answer<TResult>(Func<TResult> serve, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            TResult result = default(TResult);
            PlayFabError error = null;
            try
            {
                result = serve();
            }
            catch (PlayFabException e)
            {
                error = e.Error;
                Debug.Log("[PlayFab] error: " + e.Message);
            }
            Engine.NextFrame(() =>
            {
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                }
                else if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }
    }
}
