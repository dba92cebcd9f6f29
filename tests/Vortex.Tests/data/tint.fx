#include "{data}\common.fxh"

sampler2D image : register(s0);
float strength;

float4 ps_main(float2 uv : TEXCOORD0) : COLOR
{
    return tex2D(image, uv) * tint * strength;
}
