/*
 * Test behaviour: an on-screen "GO" button builds four control points toward the object named
 * "Traget" and tweens this object along a Bezier path over 1.5 seconds.
 */
using UnityEngine;
using DG.Tweening;
public class CardAnim : MonoBehaviour {
    public Vector3 end = Vector3.zero;
	// Use this for initialization
	void Start () {
        
    }
    void OnGUI()
    {
        if (GUILayout.Button("GO"))
        {
            Vector3[] path ;
            var p = CalcutePos(GameObject.Find("Traget").transform.localPosition);
            // The Bezier path is built from 20 and the four control points; the object jumps to
            // its first point before tweening.
            path = CardUtility.CalculateThirdOrderBezierPathCard(20,p);
            transform.localPosition = path[0];
            transform.DOLocalPath(path, 1.5f, PathType.Linear);
        }
    }
    /// <summary>
    /// Both branches give a.y = 1080 - y; e.g. end (200, 300) yields points (-1100,780),
    /// (-1100,540), (-1100,300), then the end itself.
    /// </summary>
    Vector3[] CalcutePos(Vector3 InEndPos)
    {
        Vector3[] path = new Vector3[4];
        Vector3 a=InEndPos;
        if (InEndPos.y > 0)
        {
            a.y += (540-InEndPos.y)*2;
        }
        else
        {
            a.y += (1080-2*InEndPos.y);
        }
        a.x = -1100;
        Vector3 b = new Vector3(-1100,540, 0);
        Vector3 c = InEndPos;
        c.x = -1100;
        path[0] = a;
        path[1] = b;
        path[2] = c;
        path[3] = InEndPos;
        return path;
    }
}
