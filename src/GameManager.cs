/*
 * Persistent bootstrap object that survives scene loads, limits autorotation to the two landscape
 * orientations, caps the frame rate at 30, attaches GMCommand, and closes both databases on quit.
 */
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    void Awake() {
        DontDestroyOnLoad(gameObject);
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Application.targetFrameRate = 30;
        
        gameObject.AddComponent<GMCommand>();
    }

    void OnApplicationQuit() {
        StaticData.GetInstance().CloseDB();
        DynamicData.GetInstance().CloseDB();
    }
}
