/*
 * Plays the logo as a one-shot flipbook. It holds the first texture for five frame-times, then
 * steps through the logo textures every 0.13 s, plays a splash sound once, and stops on the last
 * texture.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI;

public class ElnoDorLogo : SpriteNode {
	private const float TimePerFrame = 0.13f;

	private int _frameIndex = 0;
	private float _currentFrameTime;
	
	public ElnoDorLogo() : base(TextureManager.LocalTextures.LogoTextures[0]) {
		// Initial hold is 0.13 × 5 = 0.65 s on frame 0 before the first step.
		_currentFrameTime = TimePerFrame * 5f;
	}

	private void UpdateTexture() {
		SetTexture(TextureManager.LocalTextures.LogoTextures[_frameIndex]);
	}

	public override void Update(ClientTime time) {
		base.Update(time);
		
		_currentFrameTime -= time.ElapsedSec;
		if (_currentFrameTime > 0) return;
		
		// Once the last texture is showing, the animation stops for good and the timer is never
		// reset again.
		if (_frameIndex == TextureManager.LocalTextures.LogoTextures.Length - 1) return;
		// This is checked before the increment, so the sound fires once, as frame 1 gives way to
		// frame 2.
		if (_frameIndex == 1) SoundManager.PlaySfx(SoundEffects.uiSplash, 1f, 0f);
		
		_frameIndex = (_frameIndex + 1) % TextureManager.LocalTextures.LogoTextures.Length;
		_currentFrameTime = TimePerFrame;

		if (_frameIndex == TextureManager.LocalTextures.LogoTextures.Length - 1) _currentFrameTime *= 5f;
		UpdateTexture();
	}
}
