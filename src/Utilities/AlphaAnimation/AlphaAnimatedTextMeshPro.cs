using TMPro;
using UnityEngine;

namespace Utilities.AlphaAnimation
{
    /// <summary>
    /// RequireComponent makes sure GetComponent in TextMesh finds a TextMeshPro, so the cached
    /// lookup below is not expected to be null.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    public class AlphaAnimatedTextMeshPro : Renderable
    {
        /// <summary>
        /// color of text
        /// </summary>
        public override Color Color { get { return TextMesh.color; } set { TextMesh.color = value; } }

        /// <summary>
        /// texmesh component on object
        /// </summary>
        public TextMeshPro TextMesh { get { return textMesh ?? (textMesh = GetComponent<TextMeshPro>()); } }

        private TextMeshPro textMesh;
    }
}
