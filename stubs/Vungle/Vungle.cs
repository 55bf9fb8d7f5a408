// Stand-in for the Vungle ad service: init reports a playable ad, and every ad played is a completed view.
using System;

public class AdFinishedEventArgs
{
    public bool IsCompletedView;
}

public static class Vungle
{
    public static event Action<bool> adPlayableEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId)
    {
        if (adPlayableEvent != null) adPlayableEvent(true);
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        if (onAdFinishedEvent != null) onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
    }

    public static void onPause()
    {
    }

    public static void onResume()
    {
    }
}
