/*
 * Draws one IMGUI button on every OnGUI call; clicking it does nothing.
 */
using UnityEngine;

public class TestParent : MonoBehaviour {

    void Start () {
	}

    void OnGUI(){
        if(GUILayout.Button("<----------->"))
        {

        }

    }
}
