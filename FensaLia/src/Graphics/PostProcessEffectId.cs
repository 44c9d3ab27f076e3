/*
 * Post-process effect ids: Nothing is -1, eleven effects run 0 to 10, and a second block starts at
 * Fog 200, ending with Space at 204.
 */
namespace FensaLia.Graphics;

public enum PostProcessEffectId
{
    Nothing = -1,
    DayNight,
    ApplyLightMap,
    FatPixel,
    GrayScale,
    Underwater,
    Heatwave,
    HueShift,
    Plasma,
    Dithering,
    Shockwave,
    Vignette,
    Fog = 200,
    BrightnessFilter,
    GaussianBlur,
    Combine,
    Space
}
