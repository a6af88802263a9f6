/*
 * Caps the frame rate and keeps the two assigned music and audio-clip objects alive across scene
 * loads.
 */
using UnityEngine;

/// <summary>
/// 确保项目进入后，虽然默认使用DontDestroyGameObj里的主相机，但Music 和 AudioClipSet不释放
/// </summary>
public class InitDontDestroyGo : MonoBehaviour
{
    public GameObject Go_Music;
    public GameObject Go_AudioClipSet;

    void Awake()
    {
        // 限制帧率以降低CPU/GPU负担。
        Application.targetFrameRate = 30;

        DontDestroyOnLoad(Go_Music);
        DontDestroyOnLoad(Go_AudioClipSet);
    }
}
