/*
 * Applies RippleMaterial to the whole camera image and animates its strength. Ripple and
 * LittleRipple set a centre and a full or half strength, which Update then shrinks by Friction
 * every frame.
 */
using UnityEngine;

public class RipplePostProcessor : MonoBehaviour
{
    public Material RippleMaterial;

    public float MaxAmount = 50f;

    [Range(0, 1)]
    public float Friction = 0.9f;

    private float Amount;

    // Update is called once per frame
    void Update()
    {
        RippleMaterial.SetFloat("_Amount", Amount);
        // For example, MaxAmount 50 and Friction 0.9 give 50, 45 and 40.5 on successive frames.
        Amount *= Friction;
    }

    public void Ripple(Vector2 Center)
    {
        Amount = MaxAmount;
        RippleMaterial.SetFloat("_CenterX", Center.x);
        RippleMaterial.SetFloat("_CenterY", Center.y);
    }
    public void LittleRipple(Vector2 Center)
    {
        Amount = MaxAmount/2;
        RippleMaterial.SetFloat("_CenterX", Center.x);
        RippleMaterial.SetFloat("_CenterY", Center.y);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        Graphics.Blit(src, dst, RippleMaterial);
    }
}
