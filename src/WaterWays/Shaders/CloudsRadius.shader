Shader "WaterWays/CloudsRadius"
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
            float Radius, ScreenWidth, ScreenHeight;

            // The source, dimmed outside a circle of Radius (a share of the screen height) around the centre.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                float2 d = (i.uv - 0.5) * float2(ScreenWidth / max(ScreenHeight, 1), 1);
                return length(d) < Radius ? col : col * 0.5;
            }
            ENDCG
        }
    }
}
