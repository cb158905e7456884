using UnityEngine.UI;

namespace Core.Utils.UI
{
    /// <summary>
    /// A UI graphic that draws nothing and catches taps.
    /// </summary>
    public class InvisibleRaycastTarget : Graphic
    {
    }
}
