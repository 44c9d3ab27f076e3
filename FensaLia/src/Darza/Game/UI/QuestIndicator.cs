/*
 * Draws an arrow that points from the player to the current quest object while that object is off
 * screen. A background sprite behind the arrow holds the quest's sprite and a distance label.
 * SetQuest shows the arrow with a pop-in scale animation, and RemoveQuest hides it. Each
 * LateUpdate turns the arrow toward the quest and hides it when the quest's scene position lies
 * inside the scene. Otherwise it places the arrow where a ray at that angle leaves a rectangle of
 * half the window size.
 */
using System;
using JalbeVia;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI;

public class QuestIndicator : SpriteNode {

	static readonly Color DarkRed = new Color(100, 0, 0);

	private readonly ItemObject _questSprite;

	public GameObject Quest;
	private LabelNode _distLabel;
	
	/// <summary>
	/// Base scale before the user option. SetQuest multiplies it by ScaleFromOption, so repeated
	/// calls don't compound the option.
	/// </summary>
	public Vector3 ScaleCache;
	public float ScaleFromOption = 1f;

	public QuestIndicator(Vector2 sceneSize) : base(TextureManager.LocalTextures.UI, 
		TextureManager.LocalSprites.Quest_Arrow) {
		// Height is 40 and width follows the arrow sprite's aspect, so 20 × 10 coords give 80 ×
		// 40.
		Size = new Vector2(40 * ((float) SpriteData.Coords.Width / (float) SpriteData.Coords.Height), 40);

		Origin = new Vector2(1, 0.5f);
		Touchable = true;

		SpriteNode bg = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Quest_Background);
		bg.Size = new Vector2(60, 60);
		bg.LockRotation = true;
		// Anchor x of -1.25 places the background beyond the arrow's left side. LockRotation keeps
		// it upright while the arrow turns.
		bg.ParentAnchor = new Vector2(-1.25f, 0.5f);
		AddChild(bg);

		GameObjectLayer goLayer = new GameObjectLayer();
		goLayer.ParentAnchor = new Vector2(0.5f, 0.5f);
		bg.AddChild(goLayer);

		_questSprite = new ItemObject();
		_questSprite.AlphaOutline = true;
		goLayer.AddChild(_questSprite);

		_distLabel = new LabelNode();
		_distLabel.Font = GameFont.Jaunt32;
		_distLabel.Origin = new Vector2(0.5f, 1.75f);
		_distLabel.Alignment = Alignment.Center;
		_distLabel.ScaleTo(16);
		_distLabel.Text = "100";
		_distLabel.LockRotation = true;
		_distLabel.Position = new Vector3(3f, -6f, 0f);
		_distLabel.ForceGameObjectDraw = true;
		_questSprite.AddChild(_distLabel);

		// On mobile the scale is 2.2× larger. ScaleCache keeps the scale before the option factor.
		Scale = GameUI.UI.GetUIScale(sceneSize.Y);
		if (DarzaWindow.IsMobile) Scale *= 2.2f;
		ScaleCache = Scale;
		Scale = Scale * ScaleFromOption;
	}

	public override void SceneResized(int width, int height) {
		base.SceneResized(width, height);
		// Resizing resets the base scale to height / 800, so 1200 px gives 1.5.
		Scale = new Vector3(height / 800f);
		ScaleCache = Scale;
		Scale = Scale * ScaleFromOption;
	}

	public void SetQuest(GameObject quest) {
		Hidden = false;

		Quest = quest;
		Sprite sprite = TextureManager.GetSprite(quest.Data.File, (int) quest.Data.Index, false);
		_questSprite.SetSprite(sprite, false);
		// Large sprites are twice as wide. Origin and label anchor move to 0.25 so the centre of
		// the left half sits on the anchor (20 of 80).
		_questSprite.Size = new Vector2(40 * (sprite.Large ? 2 : 1), 40);
		if (sprite.Large) {
			_questSprite.Origin.X = 0.25f;
			_distLabel.ParentAnchor.X = 0.25f;
		} else {
			_questSprite.Origin.X = 0.5f;
			_distLabel.ParentAnchor.X = 0.5f;
		}
		// Earlier pop actions are cleared and the scale reset, so each call starts from the same
		// base. It starts at half size, grows to 1.6× in 0.8 s, then settles to 1× in 0.6 s.
		RemoveAllActions();
		Scale = ScaleCache * ScaleFromOption;
		float b = Scale.X * 1.6f;
		float s = Scale.X;
		Scale *= 0.5f;
		RunAction(NodeAction.Sequence(
			NodeAction.ScaleTo(b, StepModifier.Quadratic, 0.8f),
			NodeAction.ScaleTo(s, StepModifier.Linear, 0.6f))
		);
	}

	public void RemoveQuest() {
		Quest = null;
		Hidden = true;
	}

	public override void LateUpdate(ClientTime time) {
		base.LateUpdate(time);

		// With no quest or no player there is nothing to track, so the arrow keeps its last pose.
		if (Quest == null || World.Shared == null || World.Shared.Player == null) return;

		Vector3 pos = Quest.Position - World.Shared.Player.Position;

		Angle angle = new Angle(new GamePoint(pos.X, pos.Y));
		// The direction from player to quest is offset by the world rotation so it matches the
		// rotated view.
		Rotation = angle.Radians + World.WorldRotation;

		float dist = Quest.GamePoint.Distance(World.Shared.Player.GamePoint);

		Vector3 sceneVec = Quest.ScenePosition;

		// Hidden whenever the quest lies within the scene rectangle, so the arrow appears only for
		// off-screen quests.
		Hidden = sceneVec.X >= 0 && sceneVec.X <= Scene.Size.X && sceneVec.Y >= 0 && sceneVec.Y <= Scene.Size.Y;

		if (Hidden) return;

		_distLabel.Text = ((int) dist).ToString("n0");

		// Half-extents of the window, used as the rectangle the arrow is pushed out to.
		float sh = DarzaWindow.Height * 0.5f;
		float sw = DarzaWindow.Width * 0.5f;

		// Angle from the horizontal to the window corner; 800 × 600 gives atan(300 / 400) ≈ 36.9°.
		float top = (float) Math.Atan(sh / sw);

		// Rotation is folded into 0–90° so one corner test covers all four quadrants; for example,
		// 200° becomes 20°.
		float rotation = (Rotation * 180 / (float) Math.PI) % 360f;
		if (rotation > 270) rotation = 360 - rotation;
		else if (rotation > 180f) rotation -= 180f;
		else if (rotation > 90f) rotation = 180 - rotation;
		rotation = rotation * ((float) Math.PI / 180f);

		// Below the corner angle the ray hits a vertical side, giving length sw / cos. Above it,
		// the ray hits top or bottom, giving sh / sin. For 800 × 600 at 20°: 400 / cos 20° ≈
		// 425.7.
		bool fit = rotation < top;
		float vecSize = (fit ? sw : sh) / (float) (fit ? Math.Cos(rotation) : Math.Sin(rotation));
		// The direction uses the unfolded Rotation, so the quadrant is kept, and is scaled by
		// vecSize to reach the rectangle's edge.
		GamePoint point = new Angle(Rotation, true).Position;
		point *= vecSize;
		Position = new Vector3(point.X, point.Y, 0);
	}

	/// <summary>
	/// Straight-line distance from the summed squared X and Y differences; (0,0) to (3,4) gives 5.
	/// </summary>
	private float RectangleDistance(GamePoint a, GamePoint b) {
		float left = (a.X - b.X) * (a.X - b.X);
		float right = (a.Y - b.Y) * (a.Y - b.Y);
		return (float) System.Math.Sqrt(left + right);
	}
}
