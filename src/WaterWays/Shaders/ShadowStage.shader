Shader "Waterways/ShadowStage"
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
            sampler2D _MainTex, _ShadowMask;

            // The source with the shadow mask laid over it.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                return fixed4(lerp(col.rgb, 0, tex2D(_ShadowMask, i.uv).r * 0.5), 1);
            }
            ENDCG
        }
    }
}
