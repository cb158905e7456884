using UnityEngine;

namespace GameScreen
{
    /// <summary>
    /// The level-complete effects object; the panel only toggles it.
    /// </summary>
    public class VfxController : MonoBehaviour
    {
    }
}
