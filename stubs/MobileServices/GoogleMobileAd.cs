// Stand-in for the mobile services plug-in's interstitial ads (GoogleMobileAd), a plain stand-in: a loaded ad is ready, showing it opens and closes at once.
using System;

public static class GoogleMobileAd
{
    public static event Action OnInterstitialOpened;
    public static event Action OnInterstitialClosed;
    public static bool IsInterstitialReady { get; private set; }
    public static int InterstitialsShown { get; private set; }

    public static void Init() { Console.WriteLine("[ads] init"); }

    public static void LoadInterstitialAd() { IsInterstitialReady = true; }

    public static void ShowInterstitialAd()
    {
        if (!IsInterstitialReady) { Console.WriteLine("[ads] no interstitial ready"); return; }
        IsInterstitialReady = false;
        InterstitialsShown++;
        Console.WriteLine("[ads] interstitial shown");
        OnInterstitialOpened?.Invoke();
        OnInterstitialClosed?.Invoke();
    }

    internal static void HostReset()
    {
        OnInterstitialOpened = null;
        OnInterstitialClosed = null;
        IsInterstitialReady = false;
        InterstitialsShown = 0;
    }
}
