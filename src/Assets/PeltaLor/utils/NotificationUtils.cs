using UnityEngine;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// Local push notifications, hosted on the "PeltaLor" object. The desktop player has no
    /// notification centre, so nothing is scheduled.
    /// </summary>
    public class NotificationUtils : MonoBehaviour
    {
    }
}
