using System;

/// <summary>
/// The values of the bloom post-process; GBShaderControl blends between them over time.
/// </summary>
public class BloomSettings
{
    public string Name;
    public float BloomThreshold, BlurAmount, BloomIntensity, BaseIntensity, BloomSaturation, BaseSaturation;
    public bool allowBloomPass;

    /// <summary>
    /// The presets of the XNA Bloom Postprocess sample that this component follows, in its order
    /// (GBShaderControl starts from index 4, "Blurry"); each of them lets the bloom pass run.
    /// </summary>
    public static BloomSettings[] PresetSettings =
    {
        new BloomSettings("Default", 0.25f, 4, 1.25f, 1, 1, 1, true),
        new BloomSettings("Soft", 0, 3, 1, 1, 1, 1, true),
        new BloomSettings("Desaturated", 0.5f, 8, 2, 1, 0, 1, true),
        new BloomSettings("Saturated", 0.25f, 4, 2, 1, 2, 0, true),
        new BloomSettings("Blurry", 0, 2, 1, 0.1f, 1, 1, true),
        new BloomSettings("Subtle", 0.5f, 2, 1, 1, 1, 1, true),
    };

    public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation, bool allowBloomPass)
    {
        Name = name;
        BloomThreshold = bloomThreshold;
        BlurAmount = blurAmount;
        BloomIntensity = bloomIntensity;
        BaseIntensity = baseIntensity;
        BloomSaturation = bloomSaturation;
        BaseSaturation = baseSaturation;
        this.allowBloomPass = allowBloomPass;
    }
}
