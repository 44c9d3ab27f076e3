/*
 * Renders queued lights additively into a shared light-map target and passes it to the
 * post-processing lights effect. CreateLightMaps must run before DrawLights so LightMap exists.
 * SetOrthos gives the lights shader a projection and the resolution scaled by LightMapQuality.
 * DrawLights pauses the renderer's current state while it uses its own target, then resumes it.
 */
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics
{
	public static class Lights
	{
		public static bool Enabled = true;
		public static bool DownloadLightMap;
		public static RenderTarget2D LightMap;

		/// <summary>
		/// Incremented per light drawn and never reset here, so it accumulates across calls.
		/// </summary>
		public static int LightCount;

		/// <summary>
		/// Both branches give 0.1, so a 1920-wide resolution reaches the shader as 192.
		/// </summary>
		public static float LightMapQuality => DarzaWindow.IsMobile ? 0.1f : 0.1f;

		public static void CreateLightMaps()
		{
			LightMap?.Dispose();
			LightMap = DarzaWindow.CreateLightMapRenderTarget();
		}

		public static void SetOrthos(Vector2 resolution)
		{
			var projection = Matrix.CreateOrthographic(resolution.X, resolution.Y, -1, 1) * Matrix.CreateTranslation(-1, -1, 0);
			var shader = DarzaWindow.LightsShader;

			if (shader == null) 
				return;
			
			var projParam = shader.Parameters["Projection"];
			var resolutionParam = shader.Parameters["Resolution"];
			var renderResParam = shader.Parameters["RenderResolution"];
			projParam?.SetValue(projection);
			resolutionParam?.SetValue(resolution * LightMapQuality);
			renderResParam?.SetValue(LightMapQuality);
		}

		public static void DrawLights()
		{
			if (!Enabled)
				return;
			
			var device = DarzaWindow.Graphics.GraphicsDevice;
			var renderer = DarzaWindow.Renderer;
			var state = GameRenderer.RenderState;
			GameRenderer.PauseRendering(state);
			device.BlendState = BlendState.Additive;
			device.SetRenderTarget(LightMap);
			device.Clear(Color.Transparent);

			renderer.BeginLights();
			// The queue is drained, so each light is consumed once. After the first failed draw
			// the rest are discarded, so LightCount counts only successful draws.
			while (renderer.Lights.TryDequeue(out var light))
			{
				var success = renderer.DrawLight(light);
				// Stop drawing lights if there is/was a chunk issue
				if (!success)
				{
					renderer.Lights.Clear();
					break;
				}
				LightCount++;
			}
			renderer.EndLights();
			// Restores the main blend state so later drawing is not additive.
			device.BlendState = DarzaWindow.MainBlendState;

			if (DownloadLightMap)
			{
				// The flag is cleared first, so each request saves the map once.
				DownloadLightMap = false;
				Logger.Log("Lights", LightMap.Format);
				GameRenderer.DownloadTexture(LightMap, "light");
			}

			PostProcessing.SetLightMap(LightMap);
			GameRenderer.ResumeRendering(state);
		}
	}
}
