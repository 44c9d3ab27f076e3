/*
 * Cursor styles with explicit values: None is -1, plain styles run 0 to 11, and each hover style
 * is its plain style plus 50, so Blaze (2) pairs with Blaze_Hover (52).
 */
namespace FensaLia.Graphics;

public enum CursorType
{
    None = -1,
    Default_Light = 0,
    Default_Dark = 1,
    Blaze = 2,
    Color_Blast = 3,
    Color_Blast_Dot = 4,
    Colorful = 5,
    Harbinger = 6,
    Neptune = 7,
    Shroomy = 8,
    Titan = 9,
    Uranus = 10,
    Void = 11,
    Default_Light_Hover = 50,
    Default_Dark_Hover = 51,
    Blaze_Hover = 52,
    Color_Blast_Hover = 53,
    Color_Blast_Dot_Hover = 54,
    Colorful_Hover = 55,
    Harbinger_Hover = 56,
    Neptune_Hover = 57,
    Shroomy_Hover = 58,
    Titan_Hover = 59,
    Uranus_Hover = 60,
    Void_Hover = 61,
}
