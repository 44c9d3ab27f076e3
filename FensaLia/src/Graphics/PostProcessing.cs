/*
 * Runs the scene through a chain of full-screen shader effects, ping-ponging between two render
 * targets. LoadContent must run first: it sizes the arrays, creates the targets and loads eleven
 * effects in slot order, plus fog and space effects kept outside the array. SetOrthos and
 * UpdateTime push projection, resolution and time into the effects, and the setters give the
 * lights pass its maps and colours. Apply walks the enabled effects in array order, each reading
 * the previous output, with bloom optionally inserted after the lights pass, and leaves the result
 * in DarzaWindow.RenderTarget2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RenderState = global::RenderState;

namespace FensaLia.Graphics
{
	public static class PostProcessing
	{
		private static PostProcessEffect DayNightEffect { get; set; }
		private static PostProcessEffect ApplyLightsEffect { get; set; }
		private static PostProcessEffect FatPixelEffect { get; set; }
		private static PostProcessEffect GrayScaleEffect { get; set; }
		private static PostProcessEffect UnderwaterEffect { get; set; }
		private static PostProcessEffect HeatWaveEffect { get; set; }
		private static PostProcessEffect HueShiftEffect { get; set; }
		private static PostProcessEffect PlasmaEffect { get; set; }
		private static PostProcessEffect DitheringEffect { get; set; }
		public static PostProcessEffect ShockwaveEffect { get; set; }
		private static PostProcessEffect VignetteEffect { get; set; }
		private static PostProcessEffect FogEffect { get; set; }
		private static PostProcessEffect SpaceEffect { get; set; }
		/// <summary>
		/// Array order is the order Apply runs effects. ToggleEffect casts the id straight to an
		/// index, so an effect is reachable only when its slot equals its id's numeric value.
		/// </summary>
		private static PostProcessEffect[] PostProcessEffects;

		private static RenderTarget2D[] RenderTargets { get; set; }
		public static RenderTarget2D SpaceRenderTarget { get; set; }
		public static RenderTarget2D BloomMap { get; set; }

		public static void LoadContent(ContentManager content)
		{
			PostProcessEffects = new PostProcessEffect[11];
			// Two targets suffice because each pass reads one and writes the other.
			RenderTargets = new RenderTarget2D[2];
			CreateRenderTargets();

			DayNightEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/DayNight"),
				PostProcessEffectId.DayNight);
			PostProcessEffects[0] = DayNightEffect;

			ApplyLightsEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/ApplyLights"),
				PostProcessEffectId.ApplyLightMap);
			// Only the lights and vignette passes start enabled. The others stay off until
			// toggled, and shockwave is switched by Shockwave.Update.
			ApplyLightsEffect.Enabled = true;
			PostProcessEffects[1] = ApplyLightsEffect;

			FatPixelEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/FatPixel"),
				PostProcessEffectId.FatPixel);
			PostProcessEffects[2] = FatPixelEffect;

			GrayScaleEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/GrayScale"),
				PostProcessEffectId.GrayScale);
			PostProcessEffects[3] = GrayScaleEffect;

			UnderwaterEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Underwater"),
				PostProcessEffectId.Underwater);
			PostProcessEffects[4] = UnderwaterEffect;

			HeatWaveEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Heatwave"),
				PostProcessEffectId.Heatwave);
			PostProcessEffects[5] = HeatWaveEffect;

			HueShiftEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/HueShift"),
				PostProcessEffectId.HueShift);

			PostProcessEffects[6] = HueShiftEffect;

			PlasmaEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Plasma"),
				PostProcessEffectId.Plasma);
			PostProcessEffects[7] = PlasmaEffect;

			DitheringEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Dithering"),
				PostProcessEffectId.Dithering);
			PostProcessEffects[8] = DitheringEffect;

			ShockwaveEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Shockwave"),
				PostProcessEffectId.Shockwave);
			PostProcessEffects[9] = ShockwaveEffect;

			VignetteEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Vignette"),
				PostProcessEffectId.Vignette);
			VignetteEffect.Enabled = true;
			PostProcessEffects[10] = VignetteEffect;

			// Desktop only
			FogEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Fog"), PostProcessEffectId.Fog);
			SpaceEffect = new PostProcessEffect(content.Load<Effect>("Effects/PostProcessing/Space"), PostProcessEffectId.Space);
		}

		public static void ToggleEffect(PostProcessEffectId effectId)
		{
			// An id whose value falls outside 0–10 throws an index exception here.
			PostProcessEffects[(int)effectId].Enabled = !PostProcessEffects[(int)effectId].Enabled;
		}

		public static void SetOrthos(Vector2 resolution)
		{
			// CreateOrthographic maps 0 to the virtual width onto 0..2, and the translation by -1
			// moves that to clip space -1..1. The projection uses the virtual size, while
			// Resolution gets the value passed in.
			var projection = Matrix.CreateOrthographic(DarzaWindow.VirtualWidth, DarzaWindow.VirtualHeight, -1, 1) *
			                 Matrix.CreateTranslation(-1, -1, 0);

			// Returns when called before LoadContent; fog and space are skipped then too.
			if (PostProcessEffects == null) 
				return;
			
			foreach (var effect in PostProcessEffects)
			{
				if (effect == null)
					continue;
				var projParam = effect.Effect.Parameters["Projection"];
				var resolutionParam = effect.Effect.Parameters["Resolution"];
				projParam?.SetValue(projection);
				resolutionParam?.SetValue(resolution);
			}

			// Fog and Space are loaded everywhere but receive projection and resolution only on
			// desktop.
			if (!DarzaWindow.Desktop)
				return;
			
			// Fog
			{
				var projParam = FogEffect.Effect.Parameters["Projection"];
				projParam?.SetValue(projection);
			}
			{
				var resolutionParam = FogEffect.Effect.Parameters["Resolution"];
				resolutionParam?.SetValue(resolution);
			}

			// Space
			{
				var projParam = SpaceEffect.Effect.Parameters["Projection"];
				projParam?.SetValue(projection);
			}
			{
				var resolutionParam = SpaceEffect.Effect.Parameters["Resolution"];
				resolutionParam?.SetValue(resolution);
			}
		}

		public static void UpdateTime(float time)
		{
			// Don't update effects if they aren't active
			foreach (var effect in PostProcessEffects)
			{
				// Only enabled effects get Time. Hue shift gets time * 0.1 wrapped to 0..4, so
				// time 45 becomes 4.5 and then 0.5.
				if (effect is not { Enabled: true }) 
					continue;
				var val = time;
				if (effect == HueShiftEffect)
				{
					val *= 0.1f;
					val %= 4f;
				}
				var param = effect.Effect.Parameters["Time"];
				param?.SetValue(val);
			}
			
			if (DarzaWindow.Desktop)
			{
				// Fog
				{
					var param = FogEffect.Effect.Parameters["Time"];
					// Fog gets time scaled to 0.15, so at time 20 it receives 3.
					param.SetValue(time * 0.15f);
				}

				// Space
				{
					var param = SpaceEffect.Effect.Parameters["Time"];
					param.SetValue(time);
				}
			}
			// Vignette strength is reread from saved options on every call, so a changed option
			// takes effect on the next call.
			var timeParam = VignetteEffect.Effect.Parameters["Strength"];
			timeParam?.SetValue(FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.VignetteStrength).GetValue<float>());
			VignetteEffect.Effect.Parameters["Strength2"]?.SetValue(1f);
		}

		public static void SetLightMap(RenderTarget2D lightMap)
		{
			var param = ApplyLightsEffect.Effect.Parameters["LightMap"];
			param?.SetValue(lightMap);
		}

		public static void SetBloomMap(RenderTarget2D bloomMap)
		{
			var param = ApplyLightsEffect.Effect.Parameters["BloomMap"];
			param?.SetValue(bloomMap);
		}

		public static void SetLightInfluence(float lightInfluence)
		{
			var param = ApplyLightsEffect.Effect.Parameters["LightInfluence"];
			param?.SetValue(lightInfluence);
		}

		public static void SetAmbientLight(int color)
		{
			var param = ApplyLightsEffect.Effect.Parameters["AmbientColor"];
			// The int colour is converted through ColorUtils and uploaded as a Vector4.
			param?.SetValue(ColorUtils.GetColor(color).ToVector4());
		}

		public static void SetVignetteColor(Color color)
		{
			var param = VignetteEffect.Effect.Parameters["Color"];
			param.SetValue(color.ToVector4());
		}

		/// <summary>
		/// Each enabled effect draws the current source through its shader into the next ping-pong
		/// target, which becomes the source of the next pass. For example, with lights and vignette
		/// enabled and the index at 0, the chain is RenderTargetPre → target 0 (lights) → target 1
		/// (vignette).
		/// </summary>
		public static void Apply()
		{
			var renderer = DarzaWindow.Renderer;
			var state = GameRenderer.RenderState;
			GameRenderer.PauseRendering(state);
			var renderTarget = DarzaWindow.RenderTargetPre;
			DarzaWindow.Renderer.BeginPostProcessing();
			foreach (var effect in PostProcessEffects)
			{
				if (effect is not { Enabled: true }) 
					continue;
				
				var res = GetRenderTarget();

				DarzaWindow.Graphics.GraphicsDevice.SetRenderTarget(res);
				DarzaWindow.Graphics.GraphicsDevice.Clear(Color.Transparent);
				
				DarzaWindow.Renderer.DrawPostProcess(renderTarget, Vector2.Zero, 0, 1);
				DarzaWindow.Renderer.EndPostProcess(renderTarget, effect.Effect);
				renderTarget = res;

				// Bloom copies the lights output, and a target it returns replaces the source for
				// the following effects.
				if (effect.Id == PostProcessEffectId.ApplyLightMap && Data.Bloom.Enabled)
				{
					Data.Bloom.MakeSourceCopy(renderTarget);
					var newTarget = Data.Bloom.Apply();
					if (newTarget != null)
						renderTarget = newTarget;
				}
			}
			// When no effect is enabled, the pre-processing target is passed on unchanged.
			DarzaWindow.RenderTarget2D = renderTarget;
			GameRenderer.ResumeRendering(state);
		}

		/// <summary>
		/// Clears a ping-pong target to solid red as a mask, then runs the space shader over it
		/// into SpaceRenderTarget, which is created only on desktop. Taking the mask also advances
		/// the shared ping-pong index.
		/// </summary>
		public static void DrawSpace()
		{
			var state = GameRenderer.RenderState;
			GameRenderer.PauseRendering(state);
			DarzaWindow.Renderer.BeginPostProcessing();
			var renderMask = GetRenderTarget();
			DarzaWindow.Graphics.GraphicsDevice.SetRenderTarget(renderMask);
			DarzaWindow.Graphics.GraphicsDevice.Clear(Color.Red);
			var res = GetSpaceRenderTarget();
			DarzaWindow.Graphics.GraphicsDevice.SetRenderTarget(res);
			DarzaWindow.Graphics.GraphicsDevice.Clear(Color.Transparent);
			DarzaWindow.Renderer.DrawPostProcess(renderMask, Vector2.Zero, 0, 1);
			DarzaWindow.Renderer.EndPostProcess(renderMask, SpaceEffect.Effect);
			GameRenderer.ResumeRendering(state);
		}

		/// <summary>
		/// Disposes and recreates the targets. Before LoadContent, RenderTargets is null, so the
		/// lifted comparison with null is false and the loop runs zero times. The bloom map is made
		/// only if bloom is enabled at call time.
		/// </summary>
		public static void CreateRenderTargets()
		{
			for (var i = 0; i < RenderTargets?.Length; i++)
			{
				RenderTargets[i]?.Dispose();
				RenderTargets[i] = DarzaWindow.CreatePostProcessRenderTarget();
				RenderTargets[i].Name = $"PostProcessRenderTarget{i}";
			}

			if (DarzaWindow.Desktop)
			{
				SpaceRenderTarget?.Dispose();
				SpaceRenderTarget = DarzaWindow.CreatePostProcessRenderTarget();
				SpaceRenderTarget.Name = "SpaceRenderTarget";
			}

			if (Data.Bloom.Enabled)
			{
				BloomMap?.Dispose();
				BloomMap = DarzaWindow.CreatePostProcessRenderTarget();
				BloomMap.Name = "BloomRenderTarget";
			}
		}

		/// <summary>
		/// Shared by Apply and DrawSpace, so every call shifts which target the next pass writes.
		/// </summary>
		static int CurrentRenderTargetIndex = 0;

		/// <summary>
		/// Round-robin: with two targets it yields 0, 1, 0, 1…
		/// </summary>
		public static RenderTarget2D GetRenderTarget()
		{
			var rt = RenderTargets[CurrentRenderTargetIndex];
			CurrentRenderTargetIndex = (CurrentRenderTargetIndex + 1) % RenderTargets.Length;
			return rt;
		}

		private static RenderTarget2D GetSpaceRenderTarget()
		{
			return SpaceRenderTarget;
		}

		/// <summary>
		/// Pairs a loaded shader with its id and an on/off flag; Effect and Id are fixed after
		/// construction.
		/// </summary>
		public class PostProcessEffect
		{
			public Effect Effect { get; }
			public PostProcessEffectId Id { get; }
			public bool Enabled { get; set; }

			public PostProcessEffect(Effect effect, PostProcessEffectId id)
			{
				Effect = effect;
				Id = id;
			}
		}
	}
}
