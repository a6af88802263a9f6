using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does, on a fresh data folder: the engine's objects are destroyed
    /// and the game's singletons dropped, so that each test begins from a new start.
    /// </summary>
    public abstract class Play : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected Play()
        {
            Boot();
        }

        /// <summary>Quits the running game and starts it again on the same data folder.</summary>
        protected void Restart()
        {
            Engine.Quit();
            Boot();
        }

        void Boot()
        {
            Engine.Reset();
            foreach (Type type in typeof(Framework.SQLite3.DynamicData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsInitOnly && !f.IsLiteral && f.FieldType.Assembly == type.Assembly && f.FieldType.IsClass) f.SetValue(null, null);
                }
            }
            Program.Start(DataPath);
        }

        /// <summary>Starts past the tutorial into the Lobby; beforeTap runs while the touch icon waits.</summary>
        protected static void EnterLobby(Action beforeTap = null)
        {
            PlayerPrefs.SetInt("IsPlayedTutorial", 1);
            Wait(7);
            beforeTap?.Invoke();
            Do("tap");
            for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "Lobby"; i++) Wait(1f / 30);
            Wait(2);
        }

        protected static void Wait(float seconds)
        {
            Program.Wait(seconds);
        }

        protected static GameObject At(string path)
        {
            return Program.At(path);
        }

        protected static string Text(string path)
        {
            return At(path).GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>A private field of the scene's card handler: CardHandle in Main, CardHandleTutorial in the Tutorial.</summary>
        protected static T F<T>(string name)
        {
            object handler = (object)CardHandle.Instance ?? CardHandleTutorial.Instance;
            return (T)handler.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
        }

        protected static void Do(string command)
        {
            Assert.True(Program.Run(command, Console.Out));
        }

        public void Dispose()
        {
            Engine.Quit();
            Engine.Reset();
        }
    }
}
