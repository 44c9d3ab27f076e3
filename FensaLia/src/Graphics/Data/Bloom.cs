/*
 * Adds bloom during post-processing. LoadContent loads the effect and builds a chain of render
 * targets, each half the size of the one before, and it must run first because every other method
 * uses BloomEffect. MakeSourceCopy stores the scene that bloom is later drawn onto. Apply
 * prefilters PostProcessing.BloomMap into the largest target, downsamples through the following
 * targets, and upsamples back with BlendOneOne set. It then combines the result with the stored
 * copy into a target from PostProcessing.GetRenderTarget.
 */
using FensaLia.Darza.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Data
{
    public static class Bloom
    {
        public static bool Enabled = true;
        /// <summary>
        /// When set, MakeSourceCopy and Apply save their intermediate targets through
        /// GameRenderer.DownloadTexture; Apply clears the flag at its end, so one request saves a
        /// single frame.
        /// </summary>
        public static bool DownloadBloomMap = false;

        /// <summary>
        /// Pass indices handed to renderer.PostProcess, one for each bloom stage.
        /// </summary>
        private static class BloomPass
        {
            public const int Prefilter = 0;
            public const int Downsample = 1;
            public const int Upsample = 2;
            public const int ApplyBloom = 3;
            public const int Combine = 4;

        }

        private static Effect BloomEffect;

        private static readonly System.Collections.Generic.List<RenderTarget2D> RenderTargets =
            new System.Collections.Generic.List<RenderTarget2D>();
        private static RenderTarget2D SourceCopy;
        
        private static int Iterations => 4;
        private static float Intensity => 1.2f;
        private static float Threshold => 1f;
        private static float SoftThreshold => 0.55f;
        /// <summary>
        /// Scales with the world's BaseNodeScale divided by 25, so 50 gives 2, and falls back to 1
        /// when there is no world.
        /// </summary>
        private static float Delta => 1f * (World.Shared?.BaseNodeScale / 25 ?? 1);

        public static void LoadContent(ContentManager content)
        {
            if (!Enabled) return;
            BloomEffect = content.Load<Effect>("Effects/PostProcessing/Bloom");

            CreateRenderTargets();
            SetFilter(Threshold, SoftThreshold);
        }

        /// <summary>
        /// Disposes and rebuilds every target from the current window size, so calling it again
        /// matches a new size. Halving from 1920x1080 gives ten levels, ending at 3x2, before 1x1
        /// stops the loop. Apply reads Iterations levels, and a 16x16 window just yields four.
        /// </summary>
        public static void CreateRenderTargets()
        {
            if (!Enabled) return;

            foreach (var item in RenderTargets)
                item.Dispose();
            RenderTargets.Clear();
            SourceCopy?.Dispose();

            SourceCopy = DarzaWindow.CreatePostProcessRenderTarget();

            var size = new JalbeVia.Geometry.IntPoint(DarzaWindow.Width, DarzaWindow.Height);
            for (int i = 0; i < 16; i++)
            {
                if (size.X < 2 || size.Y < 2) break;
                RenderTargets.Add(DarzaWindow.CreateBloomRenderTarget(size.X, size.Y));
                size.X /= 2;
                size.Y /= 2;
            }
        }

        public static void MakeSourceCopy(RenderTarget2D source)
        {
            if (!Enabled) return;

            var renderer = DarzaWindow.Renderer;

            var device = DarzaWindow.Graphics.GraphicsDevice;
            device.SetRenderTarget(SourceCopy);

            BloomEffect.Parameters["Source"]?.SetValue(source);
            BloomEffect.Parameters["BlendOneOne"].SetValue(0f);

            // Copies the scene with the Combine pass and BlendOneOne at 0; Apply reads SourceCopy
            // as the latest call left it.
            renderer.PostProcess(source, SourceCopy, BloomEffect, BloomPass.Combine);

            if (DownloadBloomMap)
                GameRenderer.DownloadTexture(SourceCopy, "SSSSSSSSSSSSSS");
        }

        public static RenderTarget2D Apply()
        {
            // When bloom is disabled, callers get null instead of a target.
            if (!Enabled) return null;

            // Runs again each frame so that Delta and Resolution follow the current world scale
            // and window.
            SetFilter(Threshold, SoftThreshold);

            GameRenderer renderer = DarzaWindow.Renderer;
            RenderTarget2D pingPongSource = PostProcessing.BloomMap;

            GraphicsDevice device = DarzaWindow.Graphics.GraphicsDevice;

            // Unbinds any render target before the bloom map is bound as the Source input.
            device.SetRenderTarget(null);
            BloomEffect.Parameters["Source"]?.SetValue(pingPongSource);
            BloomEffect.Parameters["BlendOneOne"].SetValue(0f);

            RenderTarget2D source = RenderTargets[0];
            renderer.PostProcess(pingPongSource, source, BloomEffect, BloomPass.Prefilter);

            if (DownloadBloomMap)
                GameRenderer.DownloadTexture(source, "PRE_FILTER");

            // With Iterations at 4 this fills targets 1 to 3 and leaves source at target 3.
            for (int i = 1; i < Iterations; i++)
            {
                RenderTarget2D destination = RenderTargets[i];
                renderer.PostProcess(source, destination, BloomEffect, BloomPass.Downsample);
                source = destination;

                if (DownloadBloomMap)
                    GameRenderer.DownloadTexture(source, $"DOWN_{i}");
            }

            // Walks back from target 2 to target 0, each step sampling the smaller level with
            // BlendOneOne at 1.5.
            for (int i = Iterations - 2; i >= 0; i--)
            {
                if (i != Iterations)
                {
                    BloomEffect.Parameters["BlendOneOne"].SetValue(1.5f);
                    BloomEffect.Parameters["Source"]?.SetValue(source);
                }

                RenderTarget2D destination = RenderTargets[i];
                renderer.PostProcess(source, destination, BloomEffect, BloomPass.Upsample);
                source = destination;

                if (DownloadBloomMap)
                    GameRenderer.DownloadTexture(source, $"UP_{i}");
            }

            RenderTarget2D output = PostProcessing.GetRenderTarget();
            device.SetRenderTarget(output);
            // The output is cleared before ApplyBloom draws the upsampled bloom, with SourceCopy
            // bound as Source.
            device.Clear(Color.Transparent);

            BloomEffect.Parameters["Source"]?.SetValue(SourceCopy);
            BloomEffect.Parameters["BlendOneOne"].SetValue(0f);
            renderer.PostProcess(source, output, BloomEffect, BloomPass.ApplyBloom);

            if (DownloadBloomMap)
            {
                DownloadBloomMap = false;
                GameRenderer.DownloadTexture(SourceCopy, "GAME_PRE_BLOOM");
                GameRenderer.DownloadTexture(PostProcessing.BloomMap, "BLOOM_MAP");
                GameRenderer.DownloadTexture(output, "FINAL");
                GameRenderer.DownloadTexture(source, "FINAL_BLOOM");
            }

            return output;
        }

        private static void SetFilter(float threshold, float softThreshold)
        {
            // With threshold 1 and softThreshold 0.55, knee is 0.55, giving a Filter of (1, 0.45,
            // 1.1, about 0.4545). The tiny addend keeps W finite when softThreshold is 0.
            float knee = threshold * softThreshold;
            var filter = new Vector4
            {
                X = threshold,
                Y = threshold - knee,
                Z = 2f * knee,
                W = 0.25f / (knee + 0.00001f)
            };

            BloomEffect.Parameters["Filter"].SetValue(filter);
            BloomEffect.Parameters["Delta"].SetValue(Delta);
            // Intensity 1.2 raised to the power 2.2 sends about 1.49.
            BloomEffect.Parameters["Intensity"].SetValue(GammaToLinearSpace(Intensity));
            BloomEffect.Parameters["Resolution"].SetValue(DarzaWindow.Resolution);
        }

        private static float GammaToLinearSpace(float f) => System.MathF.Pow(f, 2.2f);
        private static float LinearToGammaSpace(float f) => System.MathF.Pow(f, 1f / 2.2f);
    }
}
