/*
 * Shows the player's shield rank. It has a shield sprite for the current tier, a label giving
 * claimed shield stages over total shield stages with the count tinted by tier color, and an info
 * button after the label. The children are built only once the node is added to a game scene, in
 * the order sprite, label, info, because each is positioned from the one before it. Each
 * attainment save-data update recounts the stages on the main thread, picks the tier from the
 * claimed count, and swaps the sprite and label text. Update keeps the info button after the label
 * and sizes the node to cover both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Cyvatro.Game.UI.Attainments
{
	public class ShieldRankNode : Node
    {
        private int _shieldTier;
        private ItemObject _shield;
        private LabelNode _label;
        private InfoButton _info;
        
		/// <summary>
		/// Fixed size shared by the shield sprite, the label's scale and the info button.
		/// </summary>
		private float size => 12;
		
		/// <summary>
		/// Maps tier to the label's color value. The indexer throws KeyNotFoundException for any
		/// tier outside 0 to 8, so _shieldTier must be one of these keys.
		/// </summary>
		private static System.Collections.Generic.Dictionary<int, int> _shieldColor = new()
		{
            { 0, 0x805B40 },
            { 1, 0x6E4434 },
            { 2, 0xBCBEBE },
            { 3, 0xEDD126 },
            { 4, 0x8BCA7E },
            { 5, 0x6DC7FC },
            { 6, 0xB17DC8 },
            { 7, 0xB03F3F },
            { 8, 0xB03F3F },
        };
		
        /// <summary>
        /// Only stores the tier. The children wait for OnAddToScene, so Update skips its layout
        /// until then.
        /// </summary>
        public ShieldRankNode(int shieldTier)
        {
            _shieldTier = shieldTier;
        }

        protected override void OnAddToScene(Scene scene)
		{
			base.OnAddToScene(scene);

			// Outside a game scene, nothing is built and no handler is added.
			if (scene is not GameScene gs)
				return;

            MakeShieldSprite(_shieldTier, gs);
            MakeLabel(gs);
            MakeInfo(gs);
            
            Client.AddHandler(GmPacketType.GmUpdateAttainmentSaveData, OnUpdateAttainmentSaveData);
		}
        
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            
            Client.RemoveHandler(GmPacketType.GmUpdateAttainmentSaveData, OnUpdateAttainmentSaveData);
        }

        /// <summary>
        /// The packet's contents are not used; any save-data update triggers a full recount.
        /// </summary>
        private bool OnUpdateAttainmentSaveData(GmPacket packet)
        {
            GmUpdateAttainmentSaveData pk = (GmUpdateAttainmentSaveData)packet;
            DarzaWindow.RunOnMainThread(() =>
            {
                UpdateLabel();
            });
            return false;
        }

        private void UpdateLabel()
        {
            DarzaWindow.RunOnMainThread(() =>
            {
                // Skips the refresh when there is no current player in the shared world.
                if (World.Shared.Player == null)
                    return;
                    
                List<Attainment> shield = Player.CategorizedAttainments[AttainmentCategory.Shield];
                List<AttainmentSaveData> attainments = Player.CategorizedAttainmentsSaveData[AttainmentCategory.Shield];

                // The total counts stages, not rewards. Each stage adds 1, and each claimed stage
                // adds 1 to stagesComplete.
                int stagesTotal = shield.Sum((attainment) =>
                    attainment.Classes.Sum((attainmentClass) =>
                        attainmentClass.Stages.Sum((attainmentStage) =>
                        {
                            return 1;
                        })));

                int stagesComplete = attainments.Sum((saveData) =>
                {
                    return saveData.ClassSaveData.Sum((classSaveData) =>
                    {
                        return classSaveData.StageSaveData.Count((stageSaveData) =>
                        {
                            return stageSaveData.Claimed;
                        });
                    });
                });

                // The tier rises every 5 claimed stages up to tier 5, then becomes tier 6 from 29.
                // For example, 12 claimed stages gives tier 2 and 27 gives tier 5.
                int shieldTier;
                if (stagesComplete < 5)
                    shieldTier = 0;
                else if (stagesComplete < 10)
                    shieldTier = 1;
                else if (stagesComplete < 15)
                    shieldTier = 2;
                else if (stagesComplete < 20)
                    shieldTier = 3;
                else if (stagesComplete < 25)
                    shieldTier = 4;
                else if (stagesComplete < 29)
                    shieldTier = 5;
                else
                    shieldTier = 6;

                _shieldTier = shieldTier;
                _shield.SetSprite(TextureManager.GetShieldTier(_shieldTier), true);

                int c = _shieldColor[_shieldTier];
                // X6 formats the color as six uppercase hex digits for the label's color tag.
                string str = c.ToString("X6");
                
                _label.Text =
                    $"Shield Rank: <c#{str}>{stagesComplete}/{stagesTotal}<c/>";
                // The label and shield are placed again because the sprite and text may have
                // changed size.
                _label.Position = new Vector3(_shield.ScaledSize.X + 5, 0, 0);
                // The shield's Y offset follows the label scale at 4 units per unit of scale.
                _shield.Position.Y = 4 * _label.Scale.Y;
            });
        }

        private void MakeShieldSprite(int shieldTier, GameScene gs)
		{
            _shield = new ItemObject(TextureManager.GetShieldTier(shieldTier));
            _shield.Origin = new Vector2(0, 0.5f);
            _shield.ParentAnchor = new Vector2(0, 0.5f);
            _shield.Size = new Vector2(size);
            AddChild(_shield);
		}

        private void MakeLabel(GameScene gs)
        {
            List<Attainment> shield = Player.CategorizedAttainments[AttainmentCategory.Shield];
            List<AttainmentSaveData> attainments = Player.CategorizedAttainmentsSaveData[AttainmentCategory.Shield];

            // Counts the same way as UpdateLabel: one for every stage in total, and one for every
            // save entry marked Claimed.
            int stagesTotal = shield.Sum((attainment) =>
                attainment.Classes.Sum((attainmentClass) =>
                    attainmentClass.Stages.Sum((attainmentStage) =>
                    {
                        return 1;
                    })));
            
            int stagesComplete = attainments.Sum((saveData) =>
            {
                return saveData.ClassSaveData.Sum((classSaveData) =>
                {
                    return classSaveData.StageSaveData.Count((stageSaveData) =>
                    {
                        return stageSaveData.Claimed;
                    });
                });
            });

            // The first color uses the tier passed to the constructor, not one derived from these
            // counts; UpdateLabel recomputes the tier on the next save-data update.
            int c = _shieldColor[_shieldTier];
            string str = c.ToString("X6");

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(size);
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            _label.Text = $"Shield Rank: <c#{str}>{stagesComplete}/{stagesTotal}<c/>";
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // The label starts 5 units right of the shield's scaled width.
            _label.Position = new Vector3(_shield.ScaledSize.X + 5, 0, 0);
            AddChild(_label);
            
            _shield.Position.Y = 4 * _label.Scale.Y;
        }
        
        private void MakeInfo(GameScene gs)
        {
            _info = new InfoButton(new ShieldRankInfo());
            _info.Origin = new Vector2(0, 0.5f);
            _info.ParentAnchor = new Vector2(0, 0.5f);
            _info.Size = new Vector2(size);
            // Placed right after the label's scaled width. Update keeps moving it there because
            // the label text can change.
            _info.Position = new Vector3(_label.Position.X + _label.ScaledSize.X, 4 * _label.Scale.Y, 0);
            
            AddChild(_info);
        }
        
        public override void Update(ClientTime time)
        {
            base.Update(time);

            // The label and info button exist only after OnAddToScene has run in a game scene.
            if (_label == null || _info == null)
                return;

            // Width runs to the info button's right edge, and height is the label's scaled height.
            Size = new Vector2(_info.Position.X + _info.ScaledSize.X, _label.ScaledSize.Y);
            
            _info.Position = new Vector3(_label.Position.X + _label.ScaledSize.X, 4 * _label.Scale.Y, 0);
        }
    }
}
