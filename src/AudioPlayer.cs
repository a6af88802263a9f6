/*
 * Button helper that plays a chosen sound effect through AudioManager whenever its button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 播放音乐的按钮
/// </summary>
[ExecuteInEditMode]
public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// 音效名字
    /// </summary>
    [SerializeField]
    [Header("请选择点击该按钮要播放的音乐片段")]
    private AudioName soundName;
	
	/// <summary>
	/// Requires a Button on the same object.
	/// </summary>
	void Awake () {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(soundName);
        });
	}
}
