using UnityEngine;

public class TestShapeGradient : MonoBehaviour
{
    public Material gradientMaterial;


    [Range(0, 1)]
    public float a;
    [Range(0, 1)]
    public float b;

    [Range(0.01f, 1f)]
    public float dist;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any material assigned in the inspector with one built from the
        // WaterWays/TestShapeGradient shader.
        gradientMaterial = new Material(Shader.Find("WaterWays/TestShapeGradient"));
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The sliders are pushed on every frame, so inspector edits show up live in the blit.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        gradientMaterial.SetFloat("a", a);
        gradientMaterial.SetFloat("b", b);
        gradientMaterial.SetFloat("fadeDist", dist);
        Graphics.Blit(source, destination, gradientMaterial);
    }
}
