// Stand-in for the game engine (UnityEngine): logging, game time, coroutine waits, JSON, scene
// loading, and the two namespaces the scripts import without using a member of them.
using System;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Show("log: " + Convert.ToString(message, CultureInfo.InvariantCulture));

        public static void LogError(object message) => Engine.Show("error: " + Convert.ToString(message, CultureInfo.InvariantCulture));
    }

    // Game time: one frame is one physics step, and real time is game time.
    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float time => Engine.time;
        public static float realtimeSinceStartup => Engine.time;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    // Fills public fields, as the engine's serializer does.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}

namespace UnityEngine.Diagnostics
{
    public static class Utils
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    // Loads at the end of the frame: all but DontDestroyOnLoad objects go, then the host's builder
    // for that build index makes the new scene.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        public static void LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.LoadScene(sceneBuildIndex);
    }
}
