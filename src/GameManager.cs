using System;
using System.Collections.Generic;
using FenleLio.Loading;
using FenleLio.Management;
using FenleLio.UI;
using UnityEngine;

public class GameManager : GameManagerBase<GameManager>
{
    static int battlesPlayed = 0;
    public class CombinedIdTime
    {
        public string id = null;
        public DateTime time;
    }
    public class SavedData
    {
        public string id = null;
        public List<byte> bytes = null;
    }
    List<CombinedIdTime> savedTimes = new List<CombinedIdTime>();
    List<SavedData> savedData = new List<SavedData>();

    public override void Initialize()
    {
        Load();

        base.Initialize();
    }

    void Update()
    {
        if (LoadingController.CurrentScene == SceneName.InGameScene)
        {
            return;
        }

        if (GameData.GetInstance().playerData.IsShowingTutorial)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public override void OnLoadedLevel(SceneName scene)
    {
        switch (scene)
        {
            case SceneName.PreloaderScene:
            case SceneName.LoadingScene:
                break;
            default:
                LoadSceneDefault(scene);
                break;
        }
    }

    public override void OnEnteredLevel(SceneName scene)
    {
        switch (scene)
        {
            case SceneName.PreloaderScene:
            case SceneName.LoadingScene:
                break;
            default:
                EnterSceneDefault(scene);
                break;
        }
    }

    public DateTime GetTimeStamp(string id)
    {
        for (int i = 0; i < savedTimes.Count; ++i)
        {
            if (savedTimes[i].id == id)
            {
                return savedTimes[i].time;
            }
        }
        return DateTime.MinValue;
    }

    public void SetSaveData(string id, List<byte> info)
    {
        for (int i = 0; i < savedData.Count; ++i)
        {
            if (savedData[i].id == id)
            {
                savedData[i].bytes = info;
                return;
            }
        }
        savedData.Add(new SavedData());
        savedData[savedData.Count - 1].id = id;
        savedData[savedData.Count - 1].bytes = info;
    }

    public List<byte> GetSaveData(string id)
    {
        for (int i = 0; i < savedData.Count; ++i)
        {
            if (savedData[i].id == id)
            {
                return savedData[i].bytes;
            }
        }
        return new List<byte>();
    }

    public void RemoveData(string id)
    {
        for (int i = 0; i < savedData.Count; ++i)
        {
            if (savedData[i].id == id)
            {
                savedData.RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < savedTimes.Count; ++i)
        {
            if (savedTimes[i].id == id)
            {
                savedTimes.RemoveAt(i--);
            }
        }
    }

    public void Save(string saveLocation = "")
    {
        SetSaveData("PlayerData", GameData.GetInstance().playerData.Save());

        List<byte> data = new List<byte>();
        EldaniaExtensions.GetByte(savedData.Count, ref data);
        for (int i = 0; i < savedData.Count; ++i)
        {
            EldaniaExtensions.GetByte(savedData[i].id, ref data);
            EldaniaExtensions.GetByte(savedData[i].bytes.Count, ref data);
            data.AddRange(savedData[i].bytes);
        }
        EldaniaExtensions.GetByte(savedTimes.Count, ref data);
        for (int i = 0; i < savedTimes.Count; ++i)
        {
            EldaniaExtensions.GetByte(savedTimes[i].id, ref data);
            EldaniaExtensions.GetByte(savedTimes[i].time.ToBinary(), ref data);
        }
        data.ToArray().PlayerPrefsSave("GameManager");
    }

    public bool Load(string loadLocation = "")
    {
        byte[] data = new List<byte>().PlayerPrefsLoad("GameManager").ToArray();
        if (data == null || data.Length == 0)
        {
            Debug.LogError("Failed to load data");
            return false;
        }
        int iter = 0;

        int amountOfData = 0;
        data.Read(out amountOfData, ref iter);
        for (int i = 0; i < amountOfData; ++i)
        {
            savedData.Add(new SavedData());
            savedData[i].bytes = new List<byte>();

            data.Read(out savedData[i].id, ref iter);
            int bytesCount = 0;
            data.Read(out bytesCount, ref iter);
            for (int j = 0; j < bytesCount; ++j)
            {
                savedData[i].bytes.Add(data[iter++]);
            }
        }

        int amountOfTime = 0;
        data.Read(out amountOfTime, ref iter);
        savedTimes.Clear();
        for (int i = 0; i < amountOfTime; ++i)
        {
            savedTimes.Add(new CombinedIdTime());
            data.Read(out savedTimes[i].id, ref iter);
            long dateData = 0;
            data.Read(out dateData, ref iter);
            savedTimes[i].time = DateTime.FromBinary(dateData);
        }
        GameData.GetInstance().playerData.Load(GetSaveData("PlayerData").ToArray());

        return true;
    }

    public static void PlayedBattle()
    {
        battlesPlayed++;
    }

    static void TrackBattlesPlayed()
    {
        if (battlesPlayed > 0)
        {
            GameAnalyticsManager.MatchesPrSession(battlesPlayed);
            battlesPlayed = 0;
        }
    }

    void OnApplicationFocus(bool focusState)
    {
#if UNITY_ANDROID || UNITY_IOS
        if (focusState == false)
        {
            TrackBattlesPlayed();
            Save();
		}
#endif
    }

    private void OnApplicationQuit()
    {
#if UNITY_ANDROID || UNITY_IOS
        TrackBattlesPlayed();
        Save();
		#endif
    }
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused == true)
        {
            TrackBattlesPlayed();
            Save();
        }
    }
}
