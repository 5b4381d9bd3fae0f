Shader "WaterWays/ShadowExtractor"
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
            sampler2D _MainTex;

            // The shadow mask that IslandShadowCaster left in the alpha, as grey.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed s = tex2D(_MainTex, i.uv).a;
                return fixed4(s, s, s, 1);
            }
            ENDCG
        }
    }
}
