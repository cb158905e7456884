/*
 * Shows a captured texture as a UI sprite and drives the share panel's animator. Show fires the
 * "Show" trigger, Unfold flips the "Unfold" bool on each call, and SetImage wraps the whole
 * texture in a new centred sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePhotoController : MonoBehaviour
{
    [SerializeField] private Image photoImage;
    [SerializeField] private Animator animationController;
    public void Show()
    {
        animationController.SetTrigger("Show");
    }

    public void Unfold()
    {
        animationController.SetBool("Unfold", !animationController.GetBool("Unfold"));
    }

    public void SetImage(Texture2D image)
    {
        Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
        photoImage.sprite = sprite;
    }
}
