/*
 * Callback contracts for loading and showing ads. Each load listener pairs OnError, which carries
 * a code and a message, with a load callback carrying the loaded ad or list. The interaction
 * listeners report clicks, shows and dismissal, skip or time-out.
 */
namespace ByteDance.Union
{
    public interface IBannerAdInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);
    }

    public interface IBannerAdListener
    {
        void OnError(int code, string message);
        void OnBannerAdLoad(BannerAd ad);
    }

    public interface IDislikeInteractionListener
    {
        void OnSelected(int position, string value);
        void OnCancel();
    }

    public interface IDrawFeedAdListener
    {
        void OnError(int code, string message);
        void OnDrawFeedAdLoad(System.Collections.Generic.IList<DrawFeedAd> ads);
    }

    public interface IExpressAdListener
    {
        void OnError(int code, string message);
        /// <summary>
        /// Takes a concrete List, while the feed and draw-feed listeners take IList.
        /// </summary>
        void OnExpressAdLoad(System.Collections.Generic.List<ExpressAd> ads);
    }

    public interface IFeedAdListener
    {
        void OnError(int code, string message);
        void OnFeedAdLoad(System.Collections.Generic.IList<FeedAd> ads);
    }

    public interface IInteractionAdInteractionListener
    {
        void OnAdClicked();
        void OnAdShow();
        void OnAdDismiss();
    }

    public interface IInteractionAdListener
    {
        void OnError(int code, string message);
        void OnInteractionAdLoad(InteractionAd ad);
    }

    public interface INativeAdListener
    {
        void OnError(int code, string message);
        /// <summary>
        /// Gets the raw Android Java list alongside the wrapped NativeAd.
        /// </summary>
        void OnNativeAdLoad(UnityEngine.AndroidJavaObject list, NativeAd ad);
    }

    /// <summary>
    /// Being IDisposable, a reward video is disposed by whoever owns it once done.
    /// </summary>
    public interface IRewardVideo : System.IDisposable
    {
        void Play();
        void SetInteractionListener(IRewardAdInteractionListener listener);
        void SetDownloadListener(IAppDownloadListener listener);
        int GetInteractionType();
        void ShowDownLoadBar(bool show);
    }

    public interface ISplashAdInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);
        void OnAdSkip();
        void OnAdTimeOver();
    }

    public interface ISplashAdListener
    {
        void OnError(int code, string message);
        void OnSplashAdLoad(SplashAd ad);
    }
}
