// Stand-in for the ByteDance (Pangle) ad SDK's types that the project's listener interfaces name:
// there is no ad service here, so nothing is ever loaded or shown.
namespace ByteDance.Union
{
    public class BannerAd { }
    public class DrawFeedAd { }
    public class ExpressAd { }
    public class FeedAd { }
    public class InteractionAd { }
    public class NativeAd { }
    public class SplashAd { }
    public interface IRewardAdInteractionListener { }
    public interface IAppDownloadListener { }
}
