Shader "WaterWays/IslandShadowCaster"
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
            sampler2D _MainTex, _HeightMapTex;
            float4 _SunPos;
            float _ShadowAttenuation;

            // Steps from the pixel toward the sun (xz in uv, y its height): land above the ray casts a shadow.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                float3 p = float3(i.uv.x, tex2D(_HeightMapTex, i.uv).r, i.uv.y);
                float3 toSun = (_SunPos.xyz - p) / 64;
                float shadow = 0;
                for (int s = 1; s < 64; s++)
                {
                    float3 q = p + toSun * s;
                    if (tex2D(_HeightMapTex, q.xz).r > q.y) shadow = 1;
                }
                return fixed4(col.rgb * (1 - shadow * _ShadowAttenuation), shadow);
            }
            ENDCG
        }
    }
}
