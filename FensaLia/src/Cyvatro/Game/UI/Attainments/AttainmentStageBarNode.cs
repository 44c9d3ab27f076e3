/*
 * Draws an attainment's stage bars. One node shows overall progress by cropping a single bar
 * sprite to a percent. The other shows one tappable reward bar per stage, which sends a claim
 * request for that stage. When a reward node is built, it works out whether its stage is already
 * fully claimed from the stage's rewards and the saved claimed counts. After that it keeps its
 * alpha tied to its parent and greys out once retired or maxed. The bar and the reward icons are
 * drawn through two separate layers, so RemoveRewardFromLayer must take both off.
 */
using System;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game;
using FensaLia.Cyvatro;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using FensaLia.Graphics.Data;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Game.UI.Attainments;

namespace FensaLia.Cyvatro.Game.UI.Attainments
{
    /// <summary>
    /// Progress bar whose sprite is picked by the number of stages; progress is shown by cropping
    /// that sprite, not by scaling it.
    /// </summary>
    public class AttainmentsStagesBarNode : Node
    {
        private SpriteNode _bar;
        public AttainmentsStagesBarNode(int stages)
        {
            _bar = new SpriteNode(TextureManager.LocalSprites.GetStagesBarProgress(stages));
            AddChild(_bar);;
        }

        /// <summary>
        /// Copies this node's Color to the bar after the base late update, so a tint set on this
        /// node reaches the child sprite each frame.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            _bar.Color = Color;
        }

        /// <summary>
        /// The progress value goes straight into the crop percent on the bar's sprite data, with no
        /// clamping here.
        /// </summary>
        public void UpdateProgress(float progress)
        {
            _bar.SpriteData.CropData.Direction = CropDirection.Right;
            _bar.SpriteData.CropData.Percent = progress;
        }
        
    }
    
    public class AttainmentStageRewardNode : Node
    {
        private SpriteNode _bar;
        private int _stages;
        private AttainmentRewardNode _rewardNode;
        /// <summary>
        /// _gol draws the reward icons and _cropped draws the bar; both layers are supplied by the
        /// caller.
        /// </summary>
        private GameObjectLayer _gol;
        private CroppedObjectLayer _cropped;
        /// <summary>
        /// Set by the owner; it is sent unchanged in the claim packet.
        /// </summary>
        public bool IsDailyGold;
        /// <summary>
        /// When true, Update tints both the bar and the reward node dim gray every frame.
        /// </summary>
        public bool Retired;
        private Attainment _attainment;
        private int _classIndex;
        private int _stageIndex;
        private AttainmentStageSaveData _saveData;
        public AttainmentStageRewardNode(Attainment attainment, int classIndex, int stageIndex, AttainmentReward[] rewards, int stages,
            GameObjectLayer gol, CroppedObjectLayer cropped, bool claimed, bool hidden, AttainmentStageSaveData saveData)
        {
            _stages = stages;
            _gol = gol;
            _cropped = cropped;
            _saveData = saveData;

            _attainment = attainment;
            _classIndex = classIndex;
            _stageIndex = stageIndex;
            
            Sprite gs;
            // With 4 or 5 stages, the last stage uses the smaller bar sprite. For example, stages
            // 5 with stageIndex 4 picks GetStageRewardBarSmol, while stageIndex 3 gets the normal
            // bar.
            if (_stages is 4 or 5 && stageIndex == _stages-1)
                gs = TextureManager.LocalSprites.GetStageRewardBarSmol(stages);
            else
                gs = TextureManager.LocalSprites.GetStageRewardBar(stages);
            
            _bar = new SpriteNode(gs);
            _bar.Hidden = hidden;
            
            // claimedAll stays true only if every reward of the stage has reached its MaxRewards;
            // a stage with no rewards leaves it true.
            bool claimedAll = true;
            AttainmentStage stage = attainment.Classes[classIndex].Stages[stageIndex];
            for (int i = 0; i < stage.Rewards.Length; i++)
            {
                AttainmentReward reward = stage.Rewards[i];
                // A MaxRewards of -1 is treated as never fully claimed, so the whole stage counts
                // as not all claimed.
                if (reward.MaxRewards == -1)
                {
                    claimedAll = false;
                    break;
                }

                // Claimed counts are keyed by the reward's hash code, and a missing key counts as
                // 0. For example, MaxRewards 3 with a stored count of 2 leaves the stage
                // claimable.
                int hash = reward.GetHashCode();
                if (!saveData.ClaimedCount.TryGetValue(hash, out short count))
                    count = 0;

                if (count < reward.MaxRewards)
                {
                    claimedAll = false;
                    break;
                }
            }

            // A fully claimed stage whose saved amount has reached the stage's amount is shown
            // even when hidden was requested.
            if (claimedAll && saveData.Amount >= stage.Amount)
            {
                _bar.Hidden = false;
            }

            // A fully claimed stage counts as claimed even if the caller passed false. Claimed
            // bars take no touches, get no touch color shift and are darkened.
            claimed |= claimedAll;
            
            _bar.Touchable = !claimed;
            _bar.TouchColorShift = !claimed;
            _bar.OnTouchEnd = OnBarTouchEnd;
            
            if (claimed)
            {
                _bar.Color = ColorUtils.DarkenColor(Color.DarkGray, 0.5f);
            }
            AddChild(_bar);
            
            // The bar is drawn through the cropped layer and the reward node through gol;
            // RemoveRewardFromLayer removes both.
            _cropped.AddDrawOnly(_bar);

            // Reward icons start hidden only when this stage is hidden and the attainment is
            // retired.
            _rewardNode = new AttainmentRewardNode(rewards, _saveData, gol, hidden && attainment.Retired);
            _rewardNode.Origin = new Vector2(0.5f, 0.75f);
            _bar.AddChild(_rewardNode);
            gol.AddDrawOnly(_rewardNode);
            
            // Takes the bar's size so that layout treats this node as the bar.
            Size = _bar.Size;
        }

        /// <summary>
        /// Update and Draw reset both alphas to the parent's alpha, so a value set here lasts only
        /// until one of those runs.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            _bar.Alpha = alpha;
            _rewardNode.Alpha = alpha;
        }
        
        public override void Update(ClientTime time)
        {
            base.Update(time);

            _bar.Alpha = Parent.Alpha;
            _rewardNode.Alpha = Parent.Alpha;

            if (Retired)
            {
                _bar.Color = Color.DimGray;
                _rewardNode.Color = Color.DimGray;
            }

            // This check runs after the Retired tint, so a maxed reward node's darkened color
            // replaces dim gray on the bar; nothing here turns touch back on.
            if (_rewardNode.MaxClaimed)
            {
                _bar.Touchable = false;
                _bar.Color = ColorUtils.DarkenColor(Color.DarkGray, 0.5f);
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            base.Draw(renderer, alpha);
            // Reapplies the parent's alpha after the base draw so both children keep matching it.
            _bar.Alpha = Parent.Alpha;
            _rewardNode.Alpha = Parent.Alpha;
        }

        /// <summary>
        /// Sends one claim request for this stage. Nothing is sent when the third argument is false
        /// or while Player.AwaitingClaimRewardAck is set. The class and stage indices are cast to
        /// byte, so they must lie in 0 to 255.
        /// </summary>
        public void OnBarTouchEnd(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            if (Player.AwaitingClaimRewardAck)
                return;
            
            Client.SendPacket(new GmClaimAttainmentReward()
            {
                AttainmentType = _attainment.Type,
                ClassIndex = (byte)_classIndex,
                StageIndex = (byte)_stageIndex,
                IsDailyGold = IsDailyGold
            }, null);
        }

        public void HideBar(bool hidden)
        {
            _bar.Hidden = hidden;
        }

        public void RemoveRewardFromLayer()
        {
            _rewardNode.RemoveFromLayer();
            _cropped.RemoveDrawOnly(_bar);
        }
    }
}
