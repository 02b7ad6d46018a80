using System.Globalization;
using Zalronex.Core.Internal;

namespace Zalronex.Core
{
    /// <summary>
    /// Campaign progress, garage and options, kept as strings in the platform's IPlayerPrefs. A
    /// value never saved (or unreadable) reads as its first-start default.
    /// </summary>
    public static class PortablePlayerPrefs
    {
        const string ProgressKey = "Progress";
        const string DefaultLevelKey = "DefaultLevel";
        const string GarageCarKey = "GarageCar";
        const string GarageUpgradePointsKey = "GarageUpgradePoints";
        const string SoundKey = "SoundOn";
        const string MusicKey = "MusicOn";
        const string FastAnimationKey = "FastAnimationOn";
        const string LastCameraSizeKey = "LastCameraSize";

        static IPlayerPrefs prefs;

        /// <summary>
        /// Created and initialized on first use.
        /// </summary>
        static IPlayerPrefs Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new UnityPlayerPrefs();
                    prefs.Initialize();
                }
                return prefs;
            }
        }

        /// <summary>
        /// 1 at the first start: only the first level is unlocked.
        /// </summary>
        public static int GetProgress()
        {
            return GetInt(ProgressKey, 1);
        }

        public static void SaveProgress(int progress)
        {
            SetInt(ProgressKey, progress);
        }

        /// <summary>
        /// Index of the last selected level; 0 (the first level) at the first start.
        /// </summary>
        public static int GetDefaultLevel()
        {
            return GetInt(DefaultLevelKey, 0);
        }

        public static void SaveDefaultLevel(int level)
        {
            SetInt(DefaultLevelKey, level);
        }

        /// <summary>
        /// Upgrade points allocated to each of the three garage cars; none at the first start.
        /// </summary>
        public static int[] GetGarageCarsSettings()
        {
            int[] allocations = new int[3];
            for (int i = 0; i < allocations.Length; i++)
            {
                allocations[i] = GetInt(GarageCarKey + i, 0);
            }
            return allocations;
        }

        public static void SaveGarage(int allocation0, int allocation1, int allocation2, int upgradePoints)
        {
            SetInt(GarageCarKey + 0, allocation0);
            SetInt(GarageCarKey + 1, allocation1);
            SetInt(GarageCarKey + 2, allocation2);
            SetInt(GarageUpgradePointsKey, upgradePoints);
        }

        public static bool GetSoundOptions()
        {
            return GetInt(SoundKey, 1) == 1;
        }

        public static bool GetMusicOptions()
        {
            return GetInt(MusicKey, 1) == 1;
        }

        public static bool GetFastAnimationOptions()
        {
            return GetInt(FastAnimationKey, 0) == 1;
        }

        public static void SaveOptions(bool sfx, bool music, bool fastAnim)
        {
            SetInt(SoundKey, sfx ? 1 : 0);
            SetInt(MusicKey, music ? 1 : 0);
            SetInt(FastAnimationKey, fastAnim ? 1 : 0);
        }

        /// <summary>
        /// Orthographic size of the battle camera; 6.5 at the first start.
        /// </summary>
        public static float GetLastCameraSize()
        {
            float size;
            if (float.TryParse(Prefs.GetString(LastCameraSizeKey), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
                return size;
            }
            return 6.5f;
        }

        public static void SaveLastCameraSize(float size)
        {
            Prefs.SetString(LastCameraSizeKey, size.ToString("R", CultureInfo.InvariantCulture));
        }

        static int GetInt(string key, int defaultValue)
        {
            int value;
            if (int.TryParse(Prefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        static void SetInt(string key, int value)
        {
            Prefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
