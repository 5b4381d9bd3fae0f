// Noise and shapes shared by the WaterWays shaders and compute shaders.
#ifndef WATERWAYS_NOISE_INCLUDED
#define WATERWAYS_NOISE_INCLUDED
#define WATER_COLOR float4(0.1, 0.35, 0.6, 1)

float hash(float2 p) { return frac(sin(dot(p, float2(127.1, 311.7))) * 43758.5453); }

// Value noise in 0..1.
float noise(float2 p)
{
    float2 i = floor(p), f = frac(p);
    f = f * f * (3 - 2 * f);
    return lerp(lerp(hash(i), hash(i + float2(1, 0)), f.x), lerp(hash(i + float2(0, 1)), hash(i + 1), f.x), f.y);
}

// Fractal noise in 0..1: octaves of noise, each twice the frequency and half the weight.
float fbm(float2 p, int octaves)
{
    float sum = 0, weight = 0.5, total = 0;
    for (int o = 0; o < octaves; o++) { sum += weight * noise(p); total += weight; p *= 2; weight *= 0.5; }
    return sum / max(total, 1e-4);
}

// 0 inside the ellipse around the centre with half-axes a and b, rising to 1 over fadeDist outside it.
float ellipseGradient(float2 uv, float a, float b, float fadeDist)
{
    float d = length((uv - 0.5) / max(float2(a, b), 1e-4));
    return saturate((d - 1) / max(fadeDist, 1e-4));
}
#endif
