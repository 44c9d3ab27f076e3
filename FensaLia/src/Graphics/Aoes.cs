/*
 * Pushes a shared world scale and a screen projection into the two area-of-effect shaders that
 * DarzaWindow holds, skipping any parameter a shader doesn't declare.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics
{
    public class Aoes
    {
        public static void CreateAoeMaps()
        {
        }

        public static void SetScales(float scale)
        {
            foreach (var effect in new[] { DarzaWindow.AoeCircleShader, DarzaWindow.AoeRectangleShader })
            {
                // A null shader ends the loop, so a null circle shader leaves the rectangle shader
                // untouched as well.
                if (effect == null)
                    break;
                effect.Parameters["WorldScale"]?.SetValue(scale);
            }
        }

        public static void SetOrthos(Vector2 resolution)
        {
            // Orthographic projection spanning the resolution with depth -1 to 1, then shifted by
            // -1 on X and Y.
            Matrix proj = Matrix.CreateOrthographic(resolution.X, resolution.Y, -1, 1) * Matrix.CreateTranslation(-1, -1, 0);
            foreach (var effect in new[] { DarzaWindow.AoeCircleShader, DarzaWindow.AoeRectangleShader })
            {
                if (effect == null)
                    break;
                float shaderScale = 1;
                effect.Parameters["Projection"]?.SetValue(proj);
                effect.Parameters["Resolution"]?.SetValue(resolution * shaderScale);
                effect.Parameters["RenderResolution"]?.SetValue(shaderScale);
            }
        }
    }
}
