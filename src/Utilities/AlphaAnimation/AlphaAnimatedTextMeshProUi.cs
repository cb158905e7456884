/*
 * Adapts a TextMeshProUGUI to the Renderable base, so its Color reads and writes the text
 * component's color directly.
 */
using TMPro;
using UnityEngine;

namespace Utilities.AlphaAnimation
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class AlphaAnimatedTextMeshProUi : Renderable
    {
        /// <summary>
        /// color of text
        /// </summary>
        public override Color Color { get { return TextMesh.color; } set { TextMesh.color = value; } }

        /// <summary>
        /// textmash component for changes
        /// </summary>
        public TextMeshProUGUI TextMesh { get { return textMesh ?? (textMesh = GetComponent<TextMeshProUGUI>()); } }

        /// <summary>
        /// Filled on first TextMesh access, so GetComponent is not repeated on each Color access.
        /// </summary>
        private TextMeshProUGUI textMesh;
    }
}
