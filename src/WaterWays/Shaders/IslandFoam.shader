Shader "WaterWays/IslandFoam"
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
            sampler2D _MainTex, _ShoreMapTex;
            float _FoamSpeed, _FoamScale, _FoamThickness;

            // White bands on the sea near the shore, moving toward it with time.
            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                float shore = tex2D(_ShoreMapTex, i.uv).r;
                float band = frac(shore * _FoamScale - _Time.y * _FoamSpeed);
                return shore > 0 && band < _FoamThickness ? fixed4(1, 1, 1, 1) : col;
            }
            ENDCG
        }
    }
}
