/*
 * Wraps the Fyber plugin's rewarded-video flow as a singleton. Initialize starts the SDK and keeps
 * the object across scene loads. A requested ad is stored only when OnAdAvailable fires, and
 * ShowRewardedVideo starts it, drops the reference and requests the next one. SDK callbacks are
 * subscribed in OnEnable and removed in OnDisable, and every change in ad state raises
 * OnRewardedVideoAvailabilityChanged so listeners can re-read the two availability properties.
 */
using FenleLio.Notifications;
using FyberPlugin;
using System;

public class FyberManager : FenleLio.Singletons.SingletonCreate<FyberManager>
{
  public static event System.Action OnRewardedVideoAvailabilityChanged;
  public static event System.Action OnRewardedVideoStarted;
  public static event System.Action OnRewardedVideoFinished;

  private FyberPlugin.Ad rewardedVideoAd;
  /// <summary>
  /// Updated on each request, show and finish; RewardedVideoAvailable stays true for 7 seconds
  /// after it even with no ad held.
  /// </summary>
  private static DateTime lastWatchedAdTick;

  public static bool RewardedVideoAvailable
  {
    get
    {
      // For example, after a request with no ad yet, this reads true for the first 7 seconds and
      // false afterwards until OnAdAvailable stores an ad.
      return Instance.rewardedVideoAd != null || (Instance.rewardedVideoAd == null && DateTime.Now.Subtract(lastWatchedAdTick).TotalSeconds < 7.0);
    }
  }
  public static bool HasRewardedVideoAd
  {
    get
    {
      return Instance.rewardedVideoAd != null;
    }
  }

  public void Initialize()
  {
    DontDestroyOnLoad(this.gameObject);
    string appKey = "YOUR_FYBER_APP_ID";
    string securityToken = "YOUR_FYBER_SECURITY_TOKEN";
    Fyber
      .With(appKey)
      .WithSecurityToken(securityToken)
      .Start();
    FyberManager.lastWatchedAdTick = DateTime.Now;
  }


  public static void RequestRewardedVideoAd()
  {
    // Does nothing while an ad is held, so a held ad is never replaced by a new request.
    if (!HasRewardedVideoAd)
    {
      // configure the ad
      RewardedVideoRequester rewardedVideoRequester = RewardedVideoRequester.Create()
                .NotifyUserOnCompletion(false);
      // request the ad
      rewardedVideoRequester.Request();
      FyberManager.lastWatchedAdTick = DateTime.Now;
    }
  }
  public static void ShowRewardedVideo()
  {
    if (HasRewardedVideoAd)
    {
      // check if a rewarded video ad is available
      // show it
      Instance.rewardedVideoAd.Start();
      // The reference must be cleared before requesting, because RequestRewardedVideoAd skips its
      // work while an ad is still held.
      Instance.rewardedVideoAd = null;
      FyberManager.RequestRewardedVideoAd();
      FyberManager.lastWatchedAdTick = DateTime.Now;
      if (OnRewardedVideoAvailabilityChanged != null)
      {
        OnRewardedVideoAvailabilityChanged();
      }
    }
    else
    {
      RequestRewardedVideoAd();
    }
  }

  void OnAdStarted(FyberPlugin.Ad ad)
  {
    if (ad.AdFormat == AdFormat.RewardedVideo)
    {
      // Reset the reference to the current rewarded video ad.
      rewardedVideoAd = null;
      if (OnRewardedVideoStarted != null)
      {
        OnRewardedVideoStarted();
      }
      if (OnRewardedVideoAvailabilityChanged != null)
      {
        OnRewardedVideoAvailabilityChanged();
      }
    }
  }

  void OnAdFinished(AdResult result)
  {
    if (result.AdFormat == AdFormat.RewardedVideo)
    {
      // Start caching for another video ad.
      if (OnRewardedVideoFinished != null)
      {
        OnRewardedVideoFinished();
      }
      // No ad is held at this point, so this call sends a new request.
      RequestRewardedVideoAd();
      FyberManager.lastWatchedAdTick = DateTime.Now;
      if (OnRewardedVideoAvailabilityChanged != null)
      {
        OnRewardedVideoAvailabilityChanged();
      }
    }
  }

  void OnAdAvailable(FyberPlugin.Ad ad)
  {
    if (ad.AdFormat == AdFormat.RewardedVideo)
    {
      // set the ad reference for later usage
      // notification to show the ad
      rewardedVideoAd = ad;
      if (OnRewardedVideoAvailabilityChanged != null)
      {
        OnRewardedVideoAvailabilityChanged();
      }
    }
  }

  void OnAdNotAvailable(AdFormat adFormat)
  {
    if (adFormat == AdFormat.RewardedVideo)
    {
      // Dropping the reference makes HasRewardedVideoAd false, which lets the next
      // RequestRewardedVideoAd call send a request.
      rewardedVideoAd = null;
      if (OnRewardedVideoAvailabilityChanged != null)
      {
        OnRewardedVideoAvailabilityChanged();
      }
    }
  }

  void OnRequestFail(RequestError error)
  {
    // The held ad is not changed here; listeners are only told to re-read availability.
    if (OnRewardedVideoAvailabilityChanged != null)
    {
      OnRewardedVideoAvailabilityChanged();
    }
    UnityEngine.Debug.Log("OnRequestError: " + error.Description);
  }

  void OnNativeExceptionReceivedFromSDK(string message)
  {
    if (OnRewardedVideoAvailabilityChanged != null)
    {
      OnRewardedVideoAvailabilityChanged();
    }
    UnityEngine.Debug.LogError("Fyber.OnNativeExceptionReceivedFromSDK : " + message);
  }

  void OnEnable()
  {
    FyberCallback.AdAvailable += OnAdAvailable;
    FyberCallback.AdNotAvailable += OnAdNotAvailable;
    FyberCallback.RequestFail += OnRequestFail;
    FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
    FyberCallback.AdStarted += OnAdStarted;
    FyberCallback.AdFinished += OnAdFinished;
  }

  /// <summary>
  /// Removes every handler added in OnEnable, so a disabled manager gets no more SDK callbacks.
  /// </summary>
  void OnDisable()
  {
    FyberCallback.AdAvailable -= OnAdAvailable;
    FyberCallback.AdNotAvailable -= OnAdNotAvailable;
    FyberCallback.RequestFail -= OnRequestFail;
    FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
    FyberCallback.AdStarted -= OnAdStarted;
    FyberCallback.AdFinished -= OnAdFinished;
  }
}
