// Stand-in for the A* Pathfinding Project's AstarPath component: only the static `active`, set to
// the component when it wakes. It sits in namespace Pathfinding, which is what its one caller
// (CardHandle.cs, `using Pathfinding;`) imports.
using UnityEngine;

namespace Pathfinding
{
    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;

        void Awake() { active = this; }
    }
}
