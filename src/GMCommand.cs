using UnityEngine;

/// <summary>
/// GM (debug) console of the game, kept on the GameManager object. No command is in this build.
/// </summary>
public class GMCommand : MonoBehaviour
{
}
