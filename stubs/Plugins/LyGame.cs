// Stand-in for the ad, analytics, sign-in and rank SDK (lygame) and its servers. A plain stand-in:
// each call prints one line. The signature check fails (no signed package here), ads are always
// ready and watched to the end, the daily sign-in keeps its record in a small file under
// Application.persistentDataPath, and the rank update answers 0 once a default user is kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace lygame
{
    public delegate void OpenAdResultCallback(bool isSucces);

    public delegate void OnAdCloseCallback(bool isReward);

    internal static class Sdk
    {
        internal static void Print(string call) => Console.WriteLine("[sdk] " + call);
    }

    public static class SdkLoader
    {
        public static void init() => Sdk.Print("SdkLoader.init");
    }

    public static class LyAnalytics
    {
        public static void finishLevel(string level, string info) => Sdk.Print("finishLevel " + level);
        public static void failLevel(string level, string info) => Sdk.Print("failLevel " + level);
        public static void eventNum(string eventName) => Sdk.Print("eventNum " + eventName);
    }

    public interface IPromoteAppData
    {
        string getIconUrl();
        bool open();
    }

    internal class PromoteApp : IPromoteAppData
    {
        internal string id;

        public string getIconUrl() => new Uri(Path.Combine(Application.persistentDataPath, "promote_" + id + ".png")).AbsoluteUri;

        public bool open()
        {
            Sdk.Print("open promoted app " + id);
            return true;
        }
    }

    public static class LyGames
    {
        public static bool checkSignature()
        {
            Sdk.Print("checkSignature -> false");
            return false;
        }

        public static void showToast(string text) => Sdk.Print("toast " + text);
        public static void vibrate(long milliseconds, int amplitude = -1) => Sdk.Print("vibrate " + milliseconds);

        public static void openExitGame(Action<bool> callback)
        {
            Sdk.Print("openExitGame -> confirmed");
            callback(true);
        }

        public static bool isComment()
        {
            Sdk.Print("isComment -> true");
            return true;
        }

        public static void openComment(Action callback)
        {
            Sdk.Print("openComment");
            callback();
        }

        public static IPromoteAppData fetchPromoteAppData(string id)
        {
            Sdk.Print("fetchPromoteAppData " + id);
            return new PromoteApp { id = id };
        }
    }

    public static class LyAds
    {
        public static bool isAdReady(string name)
        {
            Sdk.Print("isAdReady " + name + " -> true");
            return true;
        }

        public static void openAd(string name) => Sdk.Print("openAd " + name);

        /// <summary>The ad opens and is watched to the end.</summary>
        public static void openAd(string name, OpenAdResultCallback open, OnAdCloseCallback close)
        {
            Sdk.Print("openAd " + name + " -> watched");
            open(true);
            close(true);
        }
    }

    /// <summary>The daily sign-in server: per mode id, the streak and the last day signed in.</summary>
    public static class GameSign
    {
        private static string Record(string modeId) => Path.Combine(Application.persistentDataPath, "sign_" + modeId + ".txt");

        /// <summary>The streak, and the last day signed in (null if never).</summary>
        private static (int streak, DateTime? last) Read(string modeId)
        {
            if (!File.Exists(Record(modeId)))
            {
                return (0, null);
            }
            string[] parts = File.ReadAllText(Record(modeId)).Trim().Split(' ');
            DateTime? last = parts.Length > 1 ? DateTime.ParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture) : (DateTime?)null;
            return (int.Parse(parts[0]), last);
        }

        private static void Write(string modeId, int streak, DateTime? last)
        {
            File.WriteAllText(Record(modeId), streak + (last == null ? "" : " " + last.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
        }

        public static bool isNeedSign(string modeId)
        {
            bool need = Read(modeId).last != DateTime.Today;
            Sdk.Print("GameSign.isNeedSign -> " + need);
            return need;
        }

        public static int getSignNum(string modeId)
        {
            int streak = Read(modeId).streak;
            Sdk.Print("GameSign.getSignNum -> " + streak);
            return streak;
        }

        public static int getLastAndCurrentIntervalSignDay(string modeId)
        {
            DateTime? last = Read(modeId).last;
            int days = last == null ? 0 : (DateTime.Today - last.Value).Days;
            Sdk.Print("GameSign.getLastAndCurrentIntervalSignDay -> " + days);
            return days;
        }

        public static void resetSignNum(string modeId)
        {
            Sdk.Print("GameSign.resetSignNum");
            Write(modeId, 0, Read(modeId).last);
        }

        /// <summary>Answers 1 if already signed today, else adds one to the streak and answers 0.</summary>
        public static void sign(string modeId, Action<int> callback)
        {
            (int streak, DateTime? last) = Read(modeId);
            int code = last == DateTime.Today ? 1 : 0;
            if (code == 0)
            {
                Write(modeId, streak + 1, DateTime.Today);
            }
            Sdk.Print("GameSign.sign -> " + code);
            callback(code);
        }
    }

    public class UserInfo
    {
        public string userName;
        public int sex;
        public string headImgUrl;
        public string score_all;
        public string score_week;
    }

    /// <summary>The rank server: keeps the default user of each mode id.</summary>
    public static class GameRank
    {
        private static readonly Dictionary<string, UserInfo> users = new Dictionary<string, UserInfo>();

        public static void setDefaultUserInfo(string modeId, UserInfo userInfo)
        {
            Sdk.Print("GameRank.setDefaultUserInfo " + userInfo.userName);
            users[modeId] = userInfo;
        }

        public static void updateRankInfo(string modeId, string type, Action<int> callback)
        {
            int code = users.ContainsKey(modeId) ? 0 : 1;
            Sdk.Print("GameRank.updateRankInfo " + type + " -> " + code);
            callback(code);
        }
    }
}
