/*
 * Drives the shockwave post-process effect from at most one active ShockwaveData. Update advances
 * the data, then either disables the effect, drops expired or world-less data, or enables it and
 * pushes a normalised screen position and the animated values into shader parameters.
 * PostProcessing.LoadContent must have run first because ShockwaveEffect is read directly.
 */
using FensaLia.Darza.Game;
using Microsoft.Xna.Framework;

namespace FensaLia.Graphics
{
	public class Shockwave
	{
		public static void SetShockwave(ShockwaveData shockwave)
		{
			CurrentShockwave = shockwave;
		}

		public static void Update(float dt)
		{
			CurrentShockwave?.Update(dt);
			var shockwaveEffect = PostProcessing.ShockwaveEffect;
			if (CurrentShockwave == null)
			{
				shockwaveEffect.Enabled = false;
				return;
			}
			// Expired data is dropped while the effect stays enabled for this call; the next
			// Update sees null and disables it.
			if (CurrentShockwave.Expired)
			{
				CurrentShockwave = null;
				return;
			}
			shockwaveEffect.Enabled = true;
			shockwaveEffect.Effect.Parameters["Resolution"].SetValue(DarzaWindow.Resolution);
			Vector3 pos;
			// Position comes from the world's shockwave node, not ShockwaveData.Position. Y is
			// flipped to count from the bottom, then both axes are divided into 0..1, so x 480 on
			// a 960-wide window gives 0.5.
			if (World.Shared != null)
			{
				pos = World.Shared.ShockwaveNode.ExactPosition;
				pos.Y = DarzaWindow.Height - pos.Y;
			}
			else
			{
				CurrentShockwave = null;
				return;
			}

			pos.X /= DarzaWindow.Width;
			pos.Y /= DarzaWindow.Height;
			shockwaveEffect.Effect.Parameters["Position"].SetValue(new Vector2(pos.X, pos.Y));
			shockwaveEffect.Effect.Parameters["Force"].SetValue(CurrentShockwave.Force);
			shockwaveEffect.Effect.Parameters["Size"].SetValue(CurrentShockwave.Size);
			shockwaveEffect.Effect.Parameters["Thickness"].SetValue(CurrentShockwave.Thickness);
			shockwaveEffect.Effect.Parameters["ChromaOffset"].SetValue(CurrentShockwave.ChromaOffset);
			shockwaveEffect.Effect.Parameters["Alpha"].SetValue(CurrentShockwave.Alpha);
		}

		private static ShockwaveData CurrentShockwave;
	}

	public class ShockwaveData
	{
		public float Force = 0.05f;
		public float Size = 0.3f;
		public float Thickness = 0.1f;
		public Vector2 Position;
		public float Time = 2;
		public float ChromaOffset = 0.003f; // used to create chromatic aberration effect
		public float Alpha = 1f;
		public float ForceDecreaseSpeed = 0.1f;
		public float SizeIncreaseSpeed = 0.9f;
		public float ThicknessIncreaseSpeed = 0.0f;
		public float AlphaSpeed;

		public bool Expired => Time <= 0;

		/// <summary>
		/// Alpha and Force shrink only while non-negative, so they can end one step below zero and
		/// then hold. For example, Force 0.05 at 0.1 per second reaches zero after about 0.5 s.
		/// Size keeps growing until Time, default 2, runs out. AlphaSpeed defaults to 0, so Alpha
		/// stays 1 unless set.
		/// </summary>
		public void Update(float dt)
		{
			if (Alpha >= 0)
				Alpha -= AlphaSpeed * dt;
			if (Force >= 0)
				Force -= ForceDecreaseSpeed * dt;
			Size += SizeIncreaseSpeed * dt;
			Thickness += ThicknessIncreaseSpeed * dt;
			Time -= dt;
		}
	}
}
