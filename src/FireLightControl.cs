/*
 * Flickers a Light by sampling Perlin noise along time at a random fixed row, so separate lights
 * flicker out of step with one another.
 */
using UnityEngine;

public class FireLightControl : MonoBehaviour
{
    private Light fireLight;
    [Range(0f, 8f)]
    public float minIntensity = 1.5f;
    [Range(0f, 8f)]
    public float maxIntensity = 2.5f;
    private float randomValue;

    void Start()
    {
        fireLight = GetComponent<Light>();
        randomValue = UnityEngine.Random.Range(0f, 65000f);
    }

    void Update()
    {
        //生成0到1之间的柏林噪声值 randomValue和时间控制 后续的numble型数据是参数调节控制
        float val = Mathf.PerlinNoise(randomValue, Time.time);
        // Mathf.Lerp clamps val, so with the default range a noise value of 0.5 gives intensity
        // 2.0.
        fireLight.intensity = Mathf.Lerp(minIntensity, maxIntensity, val);   //把val值映射到两个强度的区间
    }
}
