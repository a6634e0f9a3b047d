/*
 * Connects the game to PlayFab, loads or creates the player's key-value save data, and fetches
 * title balancing data and item catalogs into a shared BackendBalancing object. Start calls
 * Connect, and the login success callback either creates defaults for a new account or downloads
 * an existing account's data, then requests title data and all four item catalogs. Update polls
 * the flags that these asynchronous callbacks set. It enables the waiting scene objects once login
 * and balancing have both finished, retries login after a failure countdown, and re-requests any
 * catalog whose download failed. Other code reads values through GetDataFor and writes them
 * through SetDataFor.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using FenleLio.Audio;
using FenleLio.Loading;

public class PlayFabHandler : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; the static properties below dereference it, so they must not be read before
    /// this object has awakened.
    /// </summary>
    public static PlayFabHandler instance = null;
    /// <summary>
    /// Becomes true when a new account's defaults are written locally or when an existing account's
    /// GetUserData call succeeds; together with balancing.hasBeenLoaded it gates EnableInitObjects.
    /// </summary>
    private bool hasConnected=false;

    /// <summary>
    /// Player save values keyed by the ToString of each UserDataEnum member, holding the raw
    /// strings stored on the server.
    /// </summary>
    public Dictionary<string, string> UserData = new Dictionary<string, string>();
    /// <summary>
    /// Scene objects switched on once, after login and balancing loading have both finished.
    /// </summary>
    public List<GameObject> enableWhenInited = new List<GameObject>();

    /// <summary>
    /// Excluded from Unity serialization; filled only at runtime by ExtractInventory.
    /// </summary>
    [System.NonSerialized]
    public List<ItemBaseInfo> itemIds = new List<ItemBaseInfo>();

    private string PlayFabID=string.Empty;

    /// <summary>
    /// When true, UpdateUserData skips the server write and Update stops cycling the waiting timer;
    /// nothing in this class sets it.
    /// </summary>
    public bool isFakeConnected;
    private bool failedToConnect = false;
    /// <summary>
    /// Dual-use countdown in seconds: after a login failure it holds the wait before the next
    /// Connect (3 seconds), otherwise it cycles every 0.5 seconds while the first connection is
    /// pending.
    /// </summary>
    private float updateTextIn = 0.5f;
    private int updateTextId;
    public BackendBalancing balancing = new BackendBalancing();

    /// <summary>
    /// Per-catalog download requests: OnLoginSuccess sets all four, DownloadItemData clears them
    /// after sending, and a failed request sets its own flag again so the next Update retries only
    /// that catalog.
    /// </summary>
    private bool reloadWeapons;
    private bool reloadHelmets;
    private bool reloadCharms;
    private bool reloadSets;

    /// <summary>
    /// True while a login retry is pending.
    /// </summary>
    public static bool didFailToConnect {
        get { return PlayFabHandler.instance.failedToConnect; }
    }

    /// <summary>
    /// Seconds left before the next login attempt, or 0 when no retry is pending.
    /// </summary>
    public static float reconnectTime {
        get { return PlayFabHandler.instance.failedToConnect ? PlayFabHandler.instance.updateTextIn : 0f; }
    }

    /// <summary>
    /// Member names double as the server's user data keys via ToString, so renaming a member
    /// changes which key is read and written. COUNT must stay last because LoadUserData loops from
    /// 0 to COUNT over every key.
    /// </summary>
    public enum UserDataEnum
    {
        XP,
        GEMS,
        GOLD,
        THROPIES,
        INVENTORY,
        CHESTS,
        FREE_CHEST,
        SELECTED_HERO,
        OWNED_HEROES,
        EQUIPMENT,
        AD_BOOST,
        LAST_TUTORIAL,
        HAS_LIKED_FACEBOOK,
        HERO_PROGRESSION,
        DAILY_FIGHTS,
        CHEST_REWARD_ORDER,
        IS_INGAME,
        PACKAGES_BOUGHT,
        DAILY_CHALLENGE,

        COUNT
    }

    /// <summary>
    /// One inventory entry, matching an id,level,stackCount triple in the INVENTORY string.
    /// </summary>
    public class ItemBaseInfo
    {
        public string id;
        public int level;
        public int stackCount;
    }

    /// <summary>
    /// Runs before Start, so instance and the sound and loading singletons are ready before Connect
    /// fires; the GameObject is kept across scene loads so the handler and its data persist.
    /// </summary>
    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        PlayFabHandler.instance = this;

        SoundManager.Instance.Initialize();
        LoadingController.Instance.Initialize();
    }

    public void Start()
    {
        Connect();
    }

    /// <summary>
    /// Ensures EnableInitObjects runs only once.
    /// </summary>
    bool hasStarted = false;

    private void Update()
    {
        // The two conditions are set by separate asynchronous callbacks (user data and title
        // data), so activation happens on the first frame after both have completed, in either
        // order.
        if (hasConnected &&
            !hasStarted &&
            balancing.hasBeenLoaded)
        {
            hasStarted = true;
            EnableInitObjects();
        }

        // After a failure, wait out updateTextIn before calling Connect again; OnLoginFailure sets
        // 3.0, so at 60 frames per second about 180 frames pass before the retry, and the timer is
        // then reset to 0.5.
        if (failedToConnect)
        {
            updateTextIn -= Time.deltaTime;
            if (updateTextIn > 0)
            {
                return;
            }

            failedToConnect = false;
            updateTextIn = 0.5f;
            Connect();
        }
        else if(!hasConnected && !isFakeConnected)
        {
            // Keeps the 0.5-second timer cycling while the first login is still pending.
            updateTextIn -= Time.deltaTime;
            if (updateTextIn < 0.0f)
            {
                updateTextIn = 0.5f;
            }
        }

        // Any catalog whose request failed since the last call is requested again on this frame.
        if (reloadCharms ||
            reloadHelmets ||
            reloadWeapons ||
            reloadSets)
        {
            DownloadItemData();
        }
    }

#region GUI
    void OnGUI()
    {
    }
#endregion //GUI

    /// <summary>
    /// Logs in with an identity that depends on the runtime: a fixed custom ID in the editor, or
    /// the Android secure device ID on mobile. Both requests set CreateAccount, so a first login
    /// creates the account and LoginResult.NewlyCreated reports it. On any other platform no
    /// request is sent and hasConnected stays false.
    /// </summary>
    void Connect()
    {
        PlayFab.PlayFabSettings.TitleId = "YOUR_TITLE_ID";

        if (Application.isEditor)
        {
            var request = new LoginWithCustomIDRequest { CustomId = "Computer", CreateAccount = true };
            PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
        }
        else if (Application.isMobilePlatform)
        {
            // Reads Settings.Secure ANDROID_ID through JNI; the current activity's content
            // resolver is required as the first argument of getString.
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
            string deviceId= secureClass.CallStatic<string>("getString", contentResolver, "android_id");

            LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
            {
                TitleId = PlayFabSettings.TitleId,
                AndroidDeviceId = deviceId,
                CreateAccount = true
            };

            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFailure);
        }
    }
    
    /// <summary>
    /// Pushes the stored trophy count to the Trophies statistic. THROPIES must hold an integer
    /// string, since Int32.Parse throws on an empty or non-numeric value and GetDataFor returns
    /// empty for a missing key.
    /// </summary>
    public void UpdateLeaderboardPosition()
    {
        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
        StatisticUpdate trophyStat = new StatisticUpdate();
        trophyStat.StatisticName = "Trophies";
        trophyStat.Value = Int32.Parse(GetDataFor(UserDataEnum.THROPIES));
        List<StatisticUpdate> stats = new List<StatisticUpdate>();
        stats.Add(trophyStat);
        request.Statistics = stats;
        PlayFabClientAPI.UpdatePlayerStatistics(request, UpdateUserStatsCallback, SharedErrorCallback);
    }
    
    void UpdateUserStatsCallback(UpdatePlayerStatisticsResult result)
    {
        Debug.Log("Updated Leaderbord");
    }
    
    void SharedErrorCallback (PlayFabError error)
    {
        Debug.LogError("FAILED updating");
    }

    /// <summary>
    /// Callers supply both callbacks and the result is not stored here, so a caller wanting the
    /// name in player data must copy it there itself.
    /// </summary>
    public void UpdateDisplayName(string aName, Action<UpdateUserTitleDisplayNameResult> success, Action<PlayFabError> failure)
    {

        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest()
        {
            DisplayName = aName
        };

        PlayFabClientAPI.UpdateUserTitleDisplayName(request, success, failure);
    }

    void UpdateUserDisplayNameCallback(UpdateUserTitleDisplayNameResult result)
    {
        GameData.GetInstance().playerData.playerName = result.DisplayName;
    }
    
    /// <summary>
    /// The PlayFab ID is stored first because LoadUserData and GetDisplayName send it in their
    /// requests.
    /// </summary>
    void OnLoginSuccess(LoginResult result)
    {
		PlayFabID = result.PlayFabId;

        // A new account has its defaults written locally and counts as connected at once; an
        // existing account only becomes connected when LoadUserData's callback succeeds.
        if (result.NewlyCreated)
        {
            SetNewUserData();
            hasConnected = true;
        }
        else
        {
            LoadUserData();
            GetDisplayName();
        }
        
        // Title data is requested on both branches; balancing.Load runs whenever the response
        // arrives, independent of the user data callbacks.
        PlayFab.ClientModels.GetTitleDataRequest request = new GetTitleDataRequest();

        PlayFabClientAPI.GetTitleData(request,
            (resultVal) =>
            {
                balancing.Load(resultVal.Data);
            },
            (error) =>
            {
                Debug.Log("Unable to get balancing.");
                Debug.Log(error.ErrorMessage);
            });

        // The three parallel lists are emptied before the catalogs are fetched again, because
        // every catalog callback appends to them.
        balancing.itemIds.Clear();
        balancing.itemRarity.Clear();
        balancing.itemData.Clear();
        reloadWeapons = true;
        reloadHelmets = true;
        reloadCharms = true;
        reloadSets = true;
        DownloadItemData();
    }

    /// <summary>
    /// Sends one GetCatalogItems request per flagged catalog, and the responses arrive later. For
    /// each catalog item, the weapon, helmet and charm callbacks append one entry each to
    /// balancing.itemIds, itemRarity and itemData, so an index refers to the same item in all three
    /// lists. The order of the catalogs relative to each other follows the order in which their
    /// responses arrive.
    /// </summary>
    public void DownloadItemData()
    {
        if (reloadWeapons)
        {
            PlayFab.PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = "WeaponItems"
            }, (info) =>
            {
                for (int i = 0; i < info.Catalog.Count; ++i)
                {
                    balancing.itemIds.Add(info.Catalog[i].ItemId);
                    AddRarity(info.Catalog[i].Tags);
                    // Each item's level list starts with a default ItemData, so the first parsed
                    // level lands at index 1.
                    balancing.itemData.Add(new List<BackendBalancing.ItemData>());
                    balancing.itemData[balancing.itemData.Count - 1].Add(new BackendBalancing.ItemData());

                    // CustomData holds one comma-separated segment per level, each laid out as
                    // hp|defence|damage|specialMoveDamage; for example "100|5|10|20,150|8|14|30"
                    // yields [default, (100,5,10,20), (150,8,14,30)]. A field that fails to parse
                    // is left as 0 by TryParse.
                    string[] dataString = info.Catalog[i].CustomData.Split(new char[] { ',' });

                    for (int j = 0; j < dataString.Length; ++j)
                    {
                        string[] param = dataString[j].Split(new char[] { '|' });

                        BackendBalancing.ItemData data = new BackendBalancing.ItemData();
                        int.TryParse(param[0], out data.hp);
                        int.TryParse(param[1], out data.defence);
                        int.TryParse(param[2], out data.damage);
                        int.TryParse(param[3], out data.specialMoveDamage);

                        balancing.itemData[balancing.itemData.Count - 1].Add(data);
                    }
                }

            }, (error) =>
            {
                // Picked up by the next Update, which calls DownloadItemData again for this
                // catalog.
                reloadWeapons = true;

            });
        }

        if (reloadHelmets)
        {
            PlayFab.PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = "HelmetItems"
            }, (info) =>
            {
                for (int i = 0; i < info.Catalog.Count; ++i)
                {
                    balancing.itemIds.Add(info.Catalog[i].ItemId);
                    AddRarity(info.Catalog[i].Tags);
                    balancing.itemData.Add(new List<BackendBalancing.ItemData>());
                    balancing.itemData[balancing.itemData.Count - 1].Add(new BackendBalancing.ItemData());

                    // Helmet segments carry only hp|defence|damage; specialMoveDamage keeps its
                    // default.
                    string[] dataString = info.Catalog[i].CustomData.Split(new char[] { ',' });

                    for (int j = 0; j < dataString.Length; ++j)
                    {
                        string[] param = dataString[j].Split(new char[] { '|' });

                        BackendBalancing.ItemData data = new BackendBalancing.ItemData();
                        int.TryParse(param[0], out data.hp);
                        int.TryParse(param[1], out data.defence);
                        int.TryParse(param[2], out data.damage);

                        balancing.itemData[balancing.itemData.Count - 1].Add(data);
                    }
                }

            }, (error) =>
            {
                reloadHelmets = true;
            });
        }

        if (reloadCharms)
        {
            PlayFab.PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = "OtherItems"
            }, (info) =>
            {
                for (int i = 0; i < info.Catalog.Count; ++i)
                {
                    balancing.itemIds.Add(info.Catalog[i].ItemId);
                    AddRarity(info.Catalog[i].Tags);
                    balancing.itemData.Add(new List<BackendBalancing.ItemData>());
                    balancing.itemData[balancing.itemData.Count - 1].Add(new BackendBalancing.ItemData());

                    // Uses the same three-field layout as helmets.
                    string[] dataString = info.Catalog[i].CustomData.Split(new char[] { ',' });

                    for (int j = 0; j < dataString.Length; ++j)
                    {
                        string[] param = dataString[j].Split(new char[] { '|' });

                        BackendBalancing.ItemData data = new BackendBalancing.ItemData();
                        int.TryParse(param[0], out data.hp);
                        int.TryParse(param[1], out data.defence);
                        int.TryParse(param[2], out data.damage);

                        balancing.itemData[balancing.itemData.Count - 1].Add(data);
                    }
                }

            }, (error) =>
            {
                reloadCharms = true;
            });
        }

        if (reloadSets)
        {
            PlayFab.PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = "SetItems"
            }, (info) =>
            {
                // The set list is rebuilt from scratch on each successful response.
                balancing.itemSets.Clear();
                for (int i = 0; i < info.Catalog.Count; ++i)
                {
                    BackendBalancing.ItemSet newSet = new BackendBalancing.ItemSet();
                    newSet.setName = info.Catalog[i].ItemId;
                    // CustomData lists the member item names separated by commas. Description
                    // holds the damage, defence and hp bonuses, for example "0.1,0.05,0.2", parsed
                    // with the invariant culture so the decimal point is read the same on any
                    // device locale.
                    string[] itemNames = info.Catalog[i].CustomData.Split(new char[] { ',' });
                    string[] bonusTexts = info.Catalog[i].Description.Split(new char[] { ',' });

                    newSet.itemNames.AddRangeAbsent(itemNames);

                    // With fewer than three bonus fields, all three bonuses keep their default
                    // values.
                    if (bonusTexts.Length >= 3)
                    {
                        float.TryParse(bonusTexts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out newSet.damageBonus);
                        float.TryParse(bonusTexts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out newSet.defenceBonus);
                        float.TryParse(bonusTexts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out newSet.hpBonus);
                    }

                    balancing.itemSets.Add(newSet);
                }

            }, (error) =>
            {
                reloadSets = true;
            });
        }

        // Cleared synchronously before any response arrives, so an error callback setting its flag
        // back to true is what triggers a retry.
        reloadWeapons = false;
        reloadHelmets = false;
        reloadCharms = false;
        reloadSets = false;
    }

    /// <summary>
    /// Activates each listed object that still exists; destroyed or unset entries are skipped.
    /// </summary>
    void EnableInitObjects()
    {
        for (int i = 0; i < enableWhenInited.Count; ++i)
        {
            if (enableWhenInited[i] != null)
            {
                enableWhenInited[i].SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Flattens UserData into alternating keys and values separated by semicolons, in dictionary
    /// enumeration order; for example {XP: "0", GOLD: "100"} becomes "XP;0;GOLD;100". The file is
    /// overwritten on every call.
    /// </summary>
    void SaveUserDataToFile()
    {
        List<string> allKeys = new List<string>(UserData.Keys);
        string saveDataString = string.Empty;

        for (int i = 0; i < allKeys.Count; ++i)
        {
            if (i != 0)
            {
                saveDataString += ";";
            }

            saveDataString += allKeys[i] + ";" + UserData[allKeys[i]];
        }

        System.IO.File.WriteAllText(Application.persistentDataPath + "/" + "BalancingUserData.bytes", saveDataString);
    }

    /// <summary>
    /// Sets a 3-second wait; Update then counts it down and calls Connect again.
    /// </summary>
    void OnLoginFailure(PlayFabError error)
    {
        updateTextIn = 3.0f;
        failedToConnect = true;

        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }
    
    /// <summary>
    /// Builds defaults for every key except COUNT, copies them into UserData before the request so
    /// reads work at once, then writes them to the server. On success the default trophy count is
    /// posted to the leaderboard.
    /// </summary>
    public void SetNewUserData()
    {
		var request = new UpdateUserDataRequest {
            Data = new Dictionary<string,string>{
                {UserDataEnum.XP.ToString(), GetDefaultValue(UserDataEnum.XP)},
                {UserDataEnum.GEMS.ToString(), GetDefaultValue(UserDataEnum.GEMS)},
                {UserDataEnum.GOLD.ToString(), GetDefaultValue(UserDataEnum.GOLD)},
                {UserDataEnum.THROPIES.ToString(), GetDefaultValue(UserDataEnum.THROPIES)},
                {UserDataEnum.INVENTORY.ToString(), GetDefaultValue(UserDataEnum.INVENTORY)},
                {UserDataEnum.CHESTS.ToString(), GetDefaultValue(UserDataEnum.CHESTS)},
                {UserDataEnum.FREE_CHEST.ToString(), GetDefaultValue(UserDataEnum.FREE_CHEST)},
                {UserDataEnum.SELECTED_HERO.ToString(), GetDefaultValue(UserDataEnum.SELECTED_HERO)},
                {UserDataEnum.OWNED_HEROES.ToString(), GetDefaultValue(UserDataEnum.OWNED_HEROES)},
                {UserDataEnum.EQUIPMENT.ToString(), GetDefaultValue(UserDataEnum.EQUIPMENT)},
                {UserDataEnum.AD_BOOST.ToString(), GetDefaultValue(UserDataEnum.AD_BOOST)},
                {UserDataEnum.LAST_TUTORIAL.ToString(), GetDefaultValue(UserDataEnum.LAST_TUTORIAL)},
                {UserDataEnum.HAS_LIKED_FACEBOOK.ToString(), GetDefaultValue(UserDataEnum.HAS_LIKED_FACEBOOK)},
                {UserDataEnum.HERO_PROGRESSION.ToString(), GetDefaultValue(UserDataEnum.HERO_PROGRESSION)},
                {UserDataEnum.DAILY_FIGHTS.ToString(), GetDefaultValue(UserDataEnum.DAILY_FIGHTS)},
                {UserDataEnum.CHEST_REWARD_ORDER.ToString(), GetDefaultValue(UserDataEnum.CHEST_REWARD_ORDER)},
                {UserDataEnum.IS_INGAME.ToString(), GetDefaultValue(UserDataEnum.IS_INGAME)},
                {UserDataEnum.PACKAGES_BOUGHT.ToString(), GetDefaultValue(UserDataEnum.PACKAGES_BOUGHT)},
                {UserDataEnum.DAILY_CHALLENGE.ToString(), GetDefaultValue(UserDataEnum.DAILY_CHALLENGE)}
            }
        };
        // Local values are available immediately, before and regardless of the server's answer.
        foreach (KeyValuePair<string, string> pair in request.Data)
        {
            UserData[pair.Key] = pair.Value;
        }

        PlayFabClientAPI.UpdateUserData(request,
            (result) => {
                Debug.Log("Successfully created new user data");
                UpdateLeaderboardPosition();
            },
            (error) => {
                Debug.Log("Got error setting user data Ancestor to Arthur");
                Debug.Log(error.ErrorDetails);
            }
        );
    }
    
    /// <summary>
    /// Appends exactly one rarity per item, Common by default, then replaces it with the first tag
    /// that Compare matches to rare or legendary, so whichever of the two tags comes first wins.
    /// </summary>
    void AddRarity(List<string> tags)
    {
        balancing.itemRarity.Add(ItemTemplate.ItemDropRate.Common);
        for(int i=0; i<tags.Count; ++i)
        {
            if (tags[i].Compare("rare", false, false))
            {
                balancing.itemRarity[balancing.itemRarity.Count-1] = ItemTemplate.ItemDropRate.Rare;
                break;
            }
            else if (tags[i].Compare("legendary", false, false))
            {
                balancing.itemRarity[balancing.itemRarity.Count - 1] = ItemTemplate.ItemDropRate.Legendary;
                break;
            }
        }
    }
    
    /// <summary>
    /// Copies the account's title display name into player data; a failure only logs.
    /// </summary>
    void GetDisplayName()
    {
        PlayFab.ClientModels.GetAccountInfoRequest request = new GetAccountInfoRequest()
        {
            PlayFabId = PlayFabID
        };


        PlayFab.PlayFabClientAPI.GetAccountInfo(request,
        (result) =>
        {
            GameData.GetInstance().playerData.playerName = result.AccountInfo.TitleInfo.DisplayName;
        },
        (error) =>
        {
            Debug.Log("Got error retrieving user display name:");
            Debug.Log(error.ErrorMessage);
        }
        );
    }

    /// <summary>
    /// Keys = null asks for every stored key. Success marks the handler connected even when no data
    /// exists, in which case UserData is left unchanged and inventory and chests are not parsed.
    /// </summary>
    void LoadUserData()
    {
        PlayFab.ClientModels.GetUserDataRequest request = new PlayFab.ClientModels.GetUserDataRequest()
        {
            PlayFabId = PlayFabID,
            Keys = null
        };

        PlayFab.PlayFabClientAPI.GetUserData(request,
            (result) =>
            {
                hasConnected = true;

                if (result.Data == null ||
                    result.Data.Count == 0)
                {
                    Debug.Log("No user data available");
                }
                else
                {
                    // Every enum key gets an entry in UserData, empty by default, so the indexers
                    // below and GetDataFor always find it.
                    for (int i = 0; i < (int)UserDataEnum.COUNT; ++i)
                    {
                        if (!UserData.ContainsKey(((UserDataEnum)i).ToString()))
                        {
                            UserData.Add(((UserDataEnum)i).ToString(), string.Empty);
                        }

                        if (result.Data.ContainsKey(((UserDataEnum)i).ToString()))
                        {
                            UserData[((UserDataEnum)i).ToString()] = result.Data[((UserDataEnum)i).ToString()].Value;
                        }
                        else //New value added in code, used for version updates.
                        {
                            // A key absent on the server gets its default written there. The local
                            // entry keeps the empty string added above, except CHEST_REWARD_ORDER,
                            // whose default GetDefaultValue also stores locally. The key is a
                            // fresh local on each iteration, so each callback logs its own key.
                            UserDataEnum key = (UserDataEnum)i;
                            var updateRequest = new UpdateUserDataRequest
                            {
                                Data = new Dictionary<string, string> {
                                    {key.ToString(), GetDefaultValue(key)}
                                }
                            };

                            PlayFabClientAPI.UpdateUserData(updateRequest,
                                (resultVal) => {
                                    Debug.Log("Successfully created new user key " + key.ToString());
                                },
                                (error) => {
                                    Debug.Log("Got error setting user data Ancestor to Arthur");
                                    Debug.Log(error.ErrorDetails);
                                }
                            );
                        }
                    }

                    // Inventory is parsed into itemIds before SetOwnedItems reads that list;
                    // chests load from the stored CHESTS string.
                    ExtractInventory(UserData[PlayFabHandler.UserDataEnum.INVENTORY.ToString()]);
                    GameData.GetInstance().playerData.SetOwnedItems(this.itemIds);
                    GameData.GetInstance().playerData.LoadChests(UserData[PlayFabHandler.UserDataEnum.CHESTS.ToString()]);
                }
            },
            (error) =>
            {
                // Triggers the login retry in Update once the current updateTextIn countdown runs
                // out.
                failedToConnect = true;
                Debug.Log("Got error retrieving user data:");
                Debug.Log(error.ErrorMessage);
            }
        );
    }

    /// <summary>
    /// Returns the string first stored for a key; any value not listed falls through to empty.
    /// Numeric defaults are decimal strings, and structured ones are the JSON of fresh
    /// BackendBalancing objects.
    /// </summary>
    string GetDefaultValue(UserDataEnum type)
    {
        if (type == UserDataEnum.XP)
        {
            return "0";
        }
        else if (type == UserDataEnum.GEMS)
        {
            return "12";
        }
        else if (type == UserDataEnum.GOLD)
        {
            return "100";
        }
        else if (type == UserDataEnum.THROPIES)
        {
            return "1500";
        }
        else if (type == UserDataEnum.INVENTORY)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.CHESTS)
        {
            return ",,,,,,,,";
        }
        else if (type == UserDataEnum.FREE_CHEST)
        {
            // Local now plus the DailyGift chest duration in seconds, stored as DateTime.ToBinary
            // text; for example a 3600-second duration gives an instant one hour ahead. Balancing
            // is read through the static instance.
            return (System.DateTime.Now + new System.TimeSpan(0, 0, 0, PlayFabHandler.instance.balancing.GetChestDuration(ChestController.ChestType.DailyGift), 0)).ToBinary().ToString();
        }
        else if (type == UserDataEnum.SELECTED_HERO)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.OWNED_HEROES)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.EQUIPMENT)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.AD_BOOST)
        {
            return "0";
        }
        else if (type == UserDataEnum.LAST_TUTORIAL)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.HAS_LIKED_FACEBOOK)
        {
            return "0";
        }
        else if (type == UserDataEnum.HERO_PROGRESSION)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.DAILY_FIGHTS)
        {
            return JsonUtility.ToJson(new BackendBalancing.DailyFight());
        }
        else if (type == UserDataEnum.CHEST_REWARD_ORDER)
        {
            // Unlike the other cases, this one also writes the value into UserData and player data
            // as a side effect.
            string sMerge = "0,0,2,4,1";

            UserData[UserDataEnum.CHEST_REWARD_ORDER.ToString()] = sMerge;
            GameData.GetInstance().playerData.chestListString = sMerge;

            return sMerge;
        }
        else if (type == UserDataEnum.IS_INGAME)
        {
            return "0";
        }
        else if (type == UserDataEnum.PACKAGES_BOUGHT)
        {
            return string.Empty;
        }
        else if (type == UserDataEnum.DAILY_CHALLENGE)
        {
            return JsonUtility.ToJson(new BackendBalancing.DailyChallenge());
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns an empty string for a key that has not been loaded or set yet.
    /// </summary>
    public string GetDataFor(UserDataEnum aItem)
    {
        if (UserData.ContainsKey(aItem.ToString()))
        {
            return UserData[aItem.ToString()];
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a later ExtractInventory clears and refills
    /// what callers hold.
    /// </summary>
    public List<ItemBaseInfo> GetInventoryIds()
    {
        return itemIds;
    }

    /// <summary>
    /// Parses the INVENTORY string as repeating id,level,stackCount triples; for example
    /// "sword,3,1,helm,1,2" gives (sword,3,1) and (helm,1,2). A non-numeric level or stack count
    /// becomes 0, and a null or empty string leaves the list empty. MergeInventory produces this
    /// format.
    /// </summary>
    public void ExtractInventory(string rootValue)
    {
        itemIds.Clear();

        if (string.IsNullOrEmpty(rootValue))
        {
            return;
        }

        string[] splitted = rootValue.Split(new char[] { ',' });
        for (int i = 0; i < splitted.Length; i += 3)
        {
            ItemBaseInfo newInfo = new ItemBaseInfo();
            newInfo.id = splitted[i];
            if(!int.TryParse(splitted[i + 1], out newInfo.level))
            {
                newInfo.level = 0;
            }
            if (!int.TryParse(splitted[i + 2], out newInfo.stackCount))
            {
                newInfo.stackCount = 0;
            }

            itemIds.Add(newInfo);
        }
    }

    public string GetPlayfabId()
    {
        return PlayFabID;
    }
    
    /// <summary>
    /// Last server time received; default(DateTime) until the first successful GetTime.
    /// </summary>
    DateTime lastTime = new DateTime();
    /// <summary>
    /// Does nothing when timeCallback is null. On failure the caller receives the last known server
    /// time instead of the current one.
    /// </summary>
    public void GetTime(Action<DateTime> timeCallback, Action<DateTime> failed)
    {
        if (timeCallback != null)
        {
            PlayFab.ClientModels.GetTimeRequest request = new PlayFab.ClientModels.GetTimeRequest();

            PlayFab.PlayFabClientAPI.GetTime(request,
                (result) =>
                {
                    timeCallback(result.Time);
                    lastTime = result.Time;
                },

                (error) =>
                {
                    if (failed != null)
                    {
                        failed(lastTime);
                    }
                }
            );
        }
    }

    /// <summary>
    /// Writes one key to the server and copies it into UserData only on success, so GetDataFor
    /// returns the old value until the response arrives. A trophy change refreshes the leaderboard
    /// after the local value is set, because UpdateLeaderboardPosition reads it from UserData.
    /// </summary>
    void UpdateUserData(UserDataEnum aDataValue, string aValue, Action<bool> callback = null)
    {
        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> {
                {aDataValue.ToString(), aValue}
            }
        };

        // In fake-connected mode no request is sent and UserData stays unchanged, but the local
        // file is still written.
        if (!isFakeConnected)
        {
            PlayFabClientAPI.UpdateUserData(request,
                (result) => {
                    UserData[aDataValue.ToString()] = aValue;

                    if (aDataValue == UserDataEnum.THROPIES)
                    {
                        UpdateLeaderboardPosition();
                    }

                    if (callback != null)
                    {
                        callback(true);
                    }
                },
                (error) => {
                    if (callback != null)
                    {
                        callback(false);
                    }

                    Debug.Log("Got error setting user data for " + aDataValue.ToString() + " \nValue is " + aValue);
                    Debug.Log(error.ErrorDetails);
                }
            );
        }

        SaveUserDataToFile();
    }
    
    /// <summary>
    /// Serializes the owned items and stores them under INVENTORY.
    /// </summary>
    public void SaveInventory()
    {
        SetDataFor(UserDataEnum.INVENTORY, MergeInventory());
    }

    public void SetDataFor(UserDataEnum aItem, string aValue, Action<bool> callback = null)
    {
        UpdateUserData(aItem, aValue, callback);
    }

    /// <summary>
    /// Joins id, level and stackCount for each owned item with commas in list order; for example
    /// two items give "sword,3,1,helm,1,2", the format ExtractInventory reads.
    /// </summary>
    public string MergeInventory()
    {
        List<ItemTemplate> items = GameData.GetInstance().playerData.ownedItems;

        string merge = string.Empty;

        for (int i = 0; i < items.Count; ++i)
        {
            if (merge.Length != 0)
            {
                merge += ",";
            }

            merge += items[i].Id;
            merge += "," + items[i].level.ToString();
            merge += "," + items[i].stackCount.ToString();

        }

        return merge;
    }
}
