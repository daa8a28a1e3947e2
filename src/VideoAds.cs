using Services;

/// <summary>
/// Rewarded video ads over the ad network. Notified reports how a shown ad ended.
/// </summary>
public class VideoAds
{
    public enum VideoNotification { FINISHED, SKIPPED, FAILED }

    public delegate void VideoEventHandler(VideoNotification notification);

    private static VideoAds instance;

    public static VideoAds Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VideoAds();
            }
            return instance;
        }
    }

    public event VideoEventHandler Notified;

    /// <summary>
    /// True when an ad started; its outcome arrives later through Notified. False when no ad is
    /// ready, and then no event follows.
    /// </summary>
    public bool ShowRewardedAd()
    {
        if (!AdNetwork.IsReady())
            return false;
        return AdNetwork.Show(OnAdDone);
    }

    void OnAdDone(AdResult result)
    {
        VideoNotification notification;
        switch (result)
        {
            case AdResult.Finished:
                notification = VideoNotification.FINISHED;
                break;
            case AdResult.Skipped:
                notification = VideoNotification.SKIPPED;
                break;
            default:
                notification = VideoNotification.FAILED;
                break;
        }
        VideoEventHandler handler = Notified;
        if (handler != null)
        {
            handler(notification);
        }
    }
}
