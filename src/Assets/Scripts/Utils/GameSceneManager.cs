/*
 * A lazily created singleton that holds the previous and current scene names as strings, starts
 * both from the active scene, and loads scenes by enum name.
 */
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utils
{
    public class GameSceneManager
    {
        public string PreSceneStr;
        public string CurrentSceneStr;

        private static GameSceneManager _instance;

        private GameSceneManager()
        {
            PreSceneStr = SceneManager.GetActiveScene().name;
            CurrentSceneStr = PreSceneStr;
        }

        public static GameSceneManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameSceneManager();
                }
                return _instance;
            }
        }

        public void LoadScene(Constants.Scene currentScene)
        {
            // The names are updated before SceneManager.LoadScene, so scripts that check
            // CurrentSceneStr in the new scene see its name. The enum value's text must equal the
            // scene name.
            PreSceneStr = CurrentSceneStr;
            CurrentSceneStr = currentScene.ToString();
            SceneManager.LoadScene(currentScene.ToString());
            if (currentScene.Equals(Constants.Scene.Lobby))
            {
                if (MainFrontController.Instance != null)
                {
                }
            }
        }
    }
}
