using FenleLio.Loading;
using UnityEngine;

/// <summary>
/// Switched on by PlayFabHandler.enableWhenInited once the backend is ready: starts the game's managers and the first scene.
/// </summary>
public class GameStart : MonoBehaviour
{
    void Start()
    {
        GameManager.Instance.Initialize();
        FyberManager.Instance.Initialize();
        GameAnalyticsManager.Initialize();
        LoadingController.Instance.Startup();
    }
}
