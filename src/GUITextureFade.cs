/*
 * Fades the attached sprite's alpha from its current value to zero over a given time, then
 * deactivates the object once the fade ends fully transparent.
 */
using UnityEngine;

public class GUITextureFade : MonoBehaviour
{
    private Interpolation alphaFade;
    SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (alphaFade != null)
        {
            Color color = spriteRenderer.color;
            color.a = alphaFade.Value();
            spriteRenderer.color = color;
            // A position of 1 or more ends the fade, and the object is hidden only if its alpha
            // reached zero.
            if (alphaFade.Position() >= 1f)
            {
                alphaFade = null;
                if (color.a <= 0f)
                    gameObject.SetActive(false);
            }
        }
    }

    void FadeOut(float time)
    {
        alphaFade = new Interpolation(spriteRenderer.color.a, 0f, time);
    }

}
