Shader "WaterWays/CloudsShader"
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
            sampler2D _MainTex;
            float noiseScale, cloudsSpeed, cloudsThreshold, fadeDist, a, b;
            int noiseOctaves;
            fixed4 _CloudsColor;

            // Fractal-noise clouds drifting with time, kept above the threshold, faded out inside the ellipse.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                float n = fbm(i.uv * noiseScale * 10 + _Time.y * cloudsSpeed * 0.1, noiseOctaves);
                float cloud = step(cloudsThreshold, n) * ellipseGradient(i.uv, a, b, fadeDist);
                return lerp(col, _CloudsColor, cloud * _CloudsColor.a);
            }
            ENDCG
        }
    }
}
