// Stand-in for the Unity engine's runtime services (UnityEngine, UnityEngine.SceneManagement):
// Debug, Time, Application, PlayerPrefs (kept in a file by Save), Resources, scene loading through
// builders that the host registers by name, and the attributes the scripts carry. Written for this
// project from the members its scripts and the host call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Prints to standard error, so that standard output holds only what the host answers.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        /// <summary>Game time: frames run at a fixed step, so real time is the frames' time.</summary>
        public static float realtimeSinceStartup
        {
            get { return time; }
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
            frameCount = 0;
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Kept in memory; Save writes them to FilePath, and the first use reads that file back.</summary>
    public static class PlayerPrefs
    {
        /// <summary>The file the preferences live in; the host or a test may point it elsewhere before first use.</summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CarCombat", "PlayerPrefs.txt");

        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        /// <summary>Forgets what is in memory, so that the next use reads FilePath again.</summary>
        public static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key, float defaultValue)
        {
            return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type: inactive ones, prefabs and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.FindObjects<T>(true).ToArray();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// A load happens at the end of the frame that asks for it: the current scene's objects go (not
    /// those kept by DontDestroyOnLoad), then the builder the host registered for that name makes
    /// the new scene's objects, which then get Awake and OnEnable.
    /// </summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene activeScene;
        static string pending;
        static AsyncOperation pendingOperation;

        public static void AddBuilder(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            pending = sceneName;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        internal static void LoadPending()
        {
            if (pending == null)
                return;
            string name = pending;
            AsyncOperation operation = pendingOperation;
            pending = null;
            pendingOperation = null;
            Engine.UnloadScene();
            activeScene = new Scene { name = name };
            Engine.Build(builders[name]);
            operation.isDone = true;
        }

        internal static void Reset()
        {
            activeScene = new Scene();
            pending = null;
            pendingOperation = null;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition)
                Debug.LogError("Assertion failed");
        }
    }
}
