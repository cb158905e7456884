/*
 * Lets alpha animation read and write the color of a UI Image. The Image is fetched lazily on
 * first access, so the property works even before the component runs any setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.AlphaAnimation
{
    [RequireComponent(typeof(Image))]
    public class AlphaAnimatedImage : Renderable
    {
        private Image image;

        public override Color Color
        {
            get => image?.color ?? (image = GetComponent<Image>()).color;
            set => (image ?? (image = GetComponent<Image>())).color = value;
        } 
    }
}
