// Stand-in for the Fyber ads SDK: rewarded videos that are always in stock and play to the end on the next frame.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat { REWARDED_VIDEO, RewardedVideo = REWARDED_VIDEO }

    public enum AdStatus { OK, ERROR }

    public class Fyber
    {
        static bool started;
        string appId;

        public static Fyber With(string appId)
        {
            return new Fyber { appId = appId };
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        public void Start()
        {
            started = true;
            Debug.Log("[Fyber] started for app " + appId);
        }

        internal static bool IsStarted
        {
            get { return started; }
        }
    }

    public class RewardedVideoRequester
    {
        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        /// <summary>
        /// The flag is ignored here; in the Fyber SDK it controls a message shown to the user when
        /// the video completes.
        /// </summary>
        public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
        {
            return this;
        }

        public void Request()
        {
            Engine.NextFrame(() =>
            {
                if (Fyber.IsStarted)
                {
                    FyberCallback.Raise(new Ad(AdFormat.REWARDED_VIDEO));
                }
                else
                {
                    FyberCallback.Raise(new RequestError { Description = "The Fyber SDK was not started" });
                }
            });
        }
    }

    public class Ad
    {
        bool played;

        internal Ad(AdFormat format)
        {
            AdFormat = format;
        }

        public AdFormat AdFormat { get; private set; }

        public void Start()
        {
            bool replay = played;
            played = true;
            Debug.Log("[Fyber] playing " + AdFormat);
            FyberCallback.RaiseStarted(this);
            Engine.NextFrame(() => FyberCallback.Raise(new AdResult
            {
                AdFormat = AdFormat,
                Status = replay ? AdStatus.ERROR : AdStatus.OK,
                Message = replay ? "ERROR" : "CLOSE_FINISHED"
            }));
        }
    }

    public class AdResult
    {
        public AdFormat AdFormat { get; set; }
        public AdStatus Status { get; set; }
        public string Message { get; set; }
    }

    public class RequestError
    {
        public string Description { get; set; }
    }

    public static class FyberCallback
    {
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<string> NativeError;
        public static event Action<AdResult> AdFinished;
        public static event Action<Ad> AdStarted;

        internal static void RaiseStarted(Ad ad) => AdStarted?.Invoke(ad);

        internal static void Raise(Ad ad)
        {
            AdAvailable?.Invoke(ad);
        }

        internal static void Raise(RequestError error)
        {
            RequestFail?.Invoke(error);
        }

        internal static void Raise(AdResult result)
        {
            Debug.Log("[Fyber] finished " + result.AdFormat + " " + result.Status + " " + result.Message);
            AdFinished?.Invoke(result);
        }
    }
}
