// Stand-in for the AdMob plug-in (an ad service): prints what it would show; a requested
// interstitial arrives at once.
using System;

public enum AdMobAndroidAd { smartBanner }

public enum AdMobAdPlacement { BottomCenter }

public static class AdMobAndroidManager
{
    public static event Action interstitialReceivedAdEvent;
    internal static void Received() => interstitialReceivedAdEvent?.Invoke();
}

public static class AdMobAndroid
{
    public static void createBanner(string unitId, AdMobAndroidAd type, AdMobAdPlacement placement) =>
        Console.WriteLine("[admob] banner " + type + " at " + placement);

    public static void destroyBanner() => Console.WriteLine("[admob] banner removed");

    public static void requestInterstital(string unitId)
    {
        Console.WriteLine("[admob] interstitial requested");
        AdMobAndroidManager.Received();
    }

    public static void displayInterstital() => Console.WriteLine("[admob] interstitial shown");
}
