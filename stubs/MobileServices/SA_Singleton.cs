// Stand-in for the mobile services plug-in's singleton base and the host's reset hook, a plain stand-in (global namespace, as the scripts use it).
using System;
using System.Collections.Generic;

// One lazily made object per type; Instance and instance are the same object.
public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
    static T made;

    public static T Instance
    {
        get
        {
            if (made == null) { made = new T(); MobileServicesHost.drops.Add(() => made = null); }
            return made;
        }
    }

    public static T instance { get { return Instance; } }
}

public static class MobileServicesHost
{
    internal static readonly List<Action> drops = new List<Action>();

    // Host hook: drops the store and game-services singletons, Game Center scores and the interstitial ad state.
    public static void HostReset()
    {
        foreach (var drop in drops) drop();
        drops.Clear();
        GameCenterManager.HostReset();
        GoogleMobileAd.HostReset();
    }
}
