using UnityEngine;

namespace Utilities.AlphaAnimation
{
    /// <summary>
    /// Subclasses map Color onto their own component so animations can read and write alpha the
    /// same way.
    /// </summary>
    public abstract class Renderable : MonoBehaviour
    {
        /// <summary>
        /// current color of the element
        /// </summary>
        public abstract Color Color { get; set; }

        /// <summary>
        /// final alpha possible
        /// </summary>
        [SerializeField]
        public float UpperBound = 1;
    }
}
