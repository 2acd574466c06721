// Stand-ins for the online services: Click4Offer's event tracker and the studio's wrappers
// CyneVik.Ads.AdManager, CyneVik.Utils.GameAnalytics and CyneVik.Utils.GpGames. They write and keep
// what they are told; the ad stand-in always has an ad ready and ShowBeforeExit quits after its ad.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Click4OfferEventTracker
{
    public static readonly List<string> Sent = new List<string>();

    public static void SendEvent(string eventName)
    {
        Sent.Add(eventName);
        Console.WriteLine("[click4offer] " + eventName);
    }
}

namespace CyneVik.Ads
{
    public class AdManager
    {
        public static AdManager Instance { get; } = new AdManager();
        public readonly List<string> Shown = new List<string>();

        public bool IsReadyAnyNetwork() => true;
        public void ShowFull() => Show("full-screen");
        public void ShowRewarded() => Show("rewarded");

        public void ShowBeforeExit()
        {
            Show("before exit");
            Application.Quit();
        }

        void Show(string kind)
        {
            Shown.Add(kind);
            Console.WriteLine("[ads] " + kind + " ad");
        }
    }
}

namespace CyneVik.Utils
{
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void OnLevelStart(int level) => Tell("level start " + level);
        public static void OnLevelFinish() => Tell("level finish");
        public static void OnLevelFail(string reason) => Tell("level fail");
        public static void OnLevelRestart() => Tell("level restart");
        public static void OnLevelQuit() => Tell("level quit");
        public static void OnButtonClicked(string button, string detail = null) => Tell("button " + button);

        static void Tell(string what)
        {
            Events.Add(what);
            Console.WriteLine("[analytics] " + what);
        }
    }

    public static class GpGames
    {
        public static readonly HashSet<int> Unlocked = new HashSet<int>();
        public static readonly Dictionary<int, long> Scores = new Dictionary<int, long>();

        public static void UnlockAchievement(int id)
        {
            if (Unlocked.Add(id)) Console.WriteLine("[play games] achievement " + id);
        }

        public static void ReportLeaderboardScore(int leaderboard, long score)
        {
            Scores[leaderboard] = score;
            Console.WriteLine("[play games] leaderboard " + leaderboard + " score " + score);
        }

        public static void ShowLeaderboardUI(int leaderboard) => Console.WriteLine("[play games] show leaderboard " + leaderboard);
    }
}
