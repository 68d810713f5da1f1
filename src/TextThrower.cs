using System.Collections;
using UnityEngine;

/// <summary>
/// TextThrower instantiates throwable texts
/// </summary>
public class TextThrower : CustomMonoBehaviour
{
    [Space]
    public GameObject throwableText;
    [Space]
    public Vector2 startVelocityBetween1;
    public Vector2 startVelocityBetween2;

    private static TextThrower instance;

    public static TextThrower Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance registers itself; later ones stay alive but are not reachable through
        // Instance.
        if (!instance)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Throws a text to a position
    /// </summary>
    /// <param name="position">Text's initial position</param>
    /// <param name="text">Content of text</param>
    /// <param name="color">Text color</param>
    /// <param name="size">Size of text</param>
    /// <param name="lifetime">How long does the text exist (destroy after that)</param>
    /// <param name="parent">Parent transform for the text (if any parent)</param>
    public void Throw(Vector2 position, string text, Color color, float size = 1, float lifetime = 0.5f, Transform parent = null)
    {
        var textObject = Instantiate(throwableText);
        textObject.transform.position = position;
        if (parent)
        {
            // worldPositionStays=true keeps the position just set after reparenting.
            textObject.transform.SetParent(parent, true);
        }
        var textMesh = textObject.GetComponent<TextMesh>();
        textMesh.text = text;
        textMesh.color = color;
        textMesh.characterSize = size;
        // Each velocity component is taken between the matching components of the two bounds, so
        // the text flies in a random direction within that box.
        textObject.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(startVelocityBetween1.x, startVelocityBetween2.x), Random.Range(startVelocityBetween1.y, startVelocityBetween2.y));

        // Half of the lifetime is spent fully visible and half fading. For example, 0.5 s gives
        // 0.25 s shown and 0.25 s fade.
        StartCoroutine(FadeOutAndDestroy(textMesh, lifetime / 2, lifetime / 2));
    }

    IEnumerator FadeOutAndDestroy(TextMesh text, float delay, float fadeoutDuration)
    {
        yield return new WaitForSeconds(delay);

        System.Action<float> lerpAction = (val) =>
                {
                    // The text may already have been destroyed elsewhere, so every use is checked
                    // first.
                    if (text)
                    {
                        text.color = new Color(text.color.r, text.color.g, text.color.b, 1 - val);
                    }
                };

        yield return LerpCoroutine(lerpAction, null, null, fadeoutDuration);

        if (text)
        {
            Destroy(text.gameObject);
        }
    }
}
