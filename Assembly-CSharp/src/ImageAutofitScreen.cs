/*
 * On start, sizes this Image so its height fills the screen in canvas units (reference width times
 * the screen's height-to-width ratio) and its width keeps the sprite's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAutofitScreen : MonoBehaviour
{
    void Start()
    {
        // Needs a CanvasScaler on a parent and a sprite on the Image.
        var scaler = GetComponentInParent<CanvasScaler>();
        var image = GetComponent<Image>();
        var height = scaler.referenceResolution.x * ((float)Screen.height / Screen.width);
        (transform as RectTransform).sizeDelta = new Vector2(image.sprite.textureRect.width / image.sprite.textureRect.height * height, height);
    }
}
