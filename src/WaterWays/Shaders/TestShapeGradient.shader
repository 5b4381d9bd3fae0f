Shader "WaterWays/TestShapeGradient"
{
    SubShader
    {
        Cull Off ZWrite Off ZTest Always
        Pass
        {
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            #include "Noise.cginc"
            float a, b, fadeDist;

            // The ellipse gradient of CloudsShader alone, as grey.
            fixed4 frag (v2f_img i) : SV_Target
            {
                float g = ellipseGradient(i.uv, a, b, fadeDist);
                return fixed4(g, g, g, 1);
            }
            ENDCG
        }
    }
}
