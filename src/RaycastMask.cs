/*
 * Filters UI raycasts so the Image only counts as hit where its sprite pixel has alpha above 0.
 * The screen point is turned into a point measured from the rect's bottom-left and then mapped to
 * a texel inside the sprite's textureRect. Sliced images keep the borders at pixel scale and
 * stretch the middle; other types scale across the whole rect. The texture must be readable;
 * otherwise the filter logs an error, removes itself and reports a miss.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image image;
    private Sprite sprite;

    private void Start()
    {
        image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // The sprite is read on every test, so a swapped sprite is used at once.
        sprite = image.sprite;

        var rectTransform = (RectTransform) transform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, sp, eventCamera, out var pos);

        //Convert to position relative to bottom left
        var p = new Vector2(pos.x + rectTransform.pivot.x * rectTransform.rect.width, pos.y + rectTransform.pivot.y * rectTransform.rect.height);

        var spriteRect = sprite.textureRect;
        var rectangle = rectTransform.rect;

        var pixelX = 0;
        var pixelY = 0;

        switch (image.type)
        {
            case Image.Type.Sliced:
                var border = sprite.border;

                // Border zones map one to one: the left border is measured from the sprite's left
                // edge, and the right border from its right edge by its distance to the rect's
                // right side.
                if (p.x < border.x)
                {
                    pixelX = Mathf.FloorToInt(spriteRect.x + p.x);
                }
                else if (p.x > rectangle.width - border.z)
                {
                    pixelX = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rectangle.width - p.x));
                }
                else
                {
                    // For example, with a rect width of 200, borders of 10 each side and a sprite
                    // width of 40, p.x 105 gives 10 + 95/180 × 20 ≈ 20.55, which floors to 20 past
                    // spriteRect.x.
                    pixelX = Mathf.FloorToInt(spriteRect.x + border.x + (p.x - border.x) / (rectangle.width - border.x - border.z) * (spriteRect.width - border.x - border.z));
                }

                if (p.y < border.y)
                {
                    pixelY = Mathf.FloorToInt(spriteRect.y + p.y);
                }
                else if (p.y > rectangle.height - border.w)
                {
                    pixelY = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rectangle.height - p.y));
                }
                else
                {
                    pixelY = Mathf.FloorToInt(spriteRect.y + border.y + (p.y - border.y) / (rectangle.height - border.y - border.w) * (spriteRect.height - border.y - border.w));
                }

                break;
            default:
                // For example, with a sprite 64 wide on a rect 128 wide, p.x 64 maps to texel 32
                // past spriteRect.x.
                pixelX = Mathf.FloorToInt(spriteRect.x + spriteRect.width * p.x / rectangle.width);
                pixelY = Mathf.FloorToInt(spriteRect.y + spriteRect.height * p.y / rectangle.height);
                break;
        }

        try
        {
            var alpha = sprite.texture.GetPixel(pixelX, pixelY).a;
            var isValid = alpha > 0;

            return isValid;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            // Removing the component stops later raycasts from reaching this code, so the error is
            // logged only once.
            Destroy(this);
            return false;
        }
    }
}
