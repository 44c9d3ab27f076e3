/*
 * Builds and refreshes an on-screen panel for one attainment, showing one of its classes at a
 * time: title, description, icon, a stage bar with cumulative target labels and reward slots, a
 * progress bar for the current stage, and arrows to step between classes. AttainmentDisplayNode
 * keeps the selected class index and the save data. SetData resolves the class, its save entry and
 * its current stage, and works out the texts and bar fractions. Once the background exists,
 * SetData also removes and recreates the child elements through the Make methods, in an order
 * where later pieces read the size or position of earlier ones. AttainmentProgressBarNode is a
 * fill sprite that copies its own color onto the bar. AttainmentRewardNode lays out a row of
 * reward nodes, grays out capped or claimed ones, and provides the ToKMB abbreviation used for the
 * labels.
 */
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using DarzaInternalNet.Attainments;
using FensaLia.Data;
using FensaLia.Cyvatro.Game.UI.Attainments;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics.Data;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FensaLia.Darza.Game.UI.Attainments
{
    /// <summary>
    /// Child placement depends on _background being created before everything else: most elements
    /// are sized from its height or attached to it, and this node's Size is copied from it.
    /// </summary>
    public class AttainmentDisplayNode : Node
    {
        public Attainment Attainment;
        public LabelNode Title, Description, ProgressText;
        public ClickableButton LeftArrow;
        public ClickableButton RightArrow;

        private AttainmentSaveData _saveData;
        private ItemObject _sprite;
        private SpriteNode _background;
        private AttainmentProgressBarNode _progress;
        private AttainmentsStagesBarNode _stages;
        private SpriteNode _stagesBackground;
        /// <summary>
        /// Read by MakeArrows and MakeProgressText to decide whether arrows are made and how far
        /// ProgressText is inset; MakeBackground assigns it before either runs.
        /// </summary>
        private bool _hasDrawer;
        /// <summary>
        /// Text, icon and label nodes are children of this node and are also registered for drawing
        /// with _gol; the two bar nodes are registered with _cropped instead.
        /// </summary>
        private GameObjectLayer _gol;
        private CroppedObjectLayer _cropped;
        /// <summary>
        /// Index into both Attainment.Classes and _saveData.ClassSaveData; it starts at the saved
        /// ClassIndex and only the arrow handlers move it, within bounds.
        /// </summary>
        private int _currentIndex;
        private AttainmentClass _currentClass;
        /// <summary>
        /// Kept so a rebuild can detach the old labels from this node and from _gol before new ones
        /// are made.
        /// </summary>
        private List<LabelNode> _progressLabels = new List<LabelNode>();
        /// <summary>
        /// One slot per stage that has rewards, so this list can be shorter than Stages and its
        /// indices need not match stage indices.
        /// </summary>
        private List<AttainmentStageRewardNode> _rewards = new List<AttainmentStageRewardNode>();
        private AttainmentClassSaveData _currentSaveData;
        /// <summary>
        /// Save entry at the class's StageIndex; its Amount feeds the progress bar and the
        /// current/target text.
        /// </summary>
        private AttainmentStageSaveData _currentStageData;
        private GameScene _gs;
        private InfoButton _info;
        /// <summary>
        /// Passed to each reward slot as IsDailyGold.
        /// </summary>
        private bool _isDailyGold;

        public AttainmentDisplayNode(GameScene gs, Attainment attainment, AttainmentSaveData saveData, GameObjectLayer gol, CroppedObjectLayer cropped, bool isDailyGold)
        {
            Attainment = attainment;
            _gs = gs;
            _saveData = saveData;
            _gol = gol;
            _cropped = cropped;
            _isDailyGold = isDailyGold;
            _currentIndex = saveData.ClassIndex;
            // SetData must run before Init because every Make method reads _currentClass; on this
            // call _background is still null, so it only resolves data and skips the rebuild.
            SetData();
            Init(_gs);
        }

        private void SetRetire()
        {
            // Non-retired attainments keep the colors the nodes were created with; because SetData
            // calls this after every rebuild, a retired panel is dimmed again on the fresh nodes.
            if (!Attainment.Retired)
                return;

            if (_stagesBackground != null)
                _stagesBackground.Color = Color.DimGray;

            if (_stages != null)
                _stages.Color = Color.DimGray;

            if (_progress != null)
                _progress.Color = Color.DimGray;

            if (_background != null)
                _background.Color = Color.DimGray;

            if (Title != null)
                Title.Color = Color.DimGray;

            if (ProgressText != null)
                ProgressText.Color = Color.DimGray;

            if (Description != null)
                Description.Color = ColorUtils.GetColor("#A5A5A5", 1f);

            if (_sprite != null)
                _sprite.Color = Color.DimGray;

            if (_info != null)
                _info.Color = Color.DimGray;

            if (_progressLabels != null)
            {
                foreach (var prog in _progressLabels)
                    prog.Color = ColorUtils.CombineColor(ColorUtils.GetColor("#e8e881", 1f), Color.DimGray);
            }
        }

        public override void Update(FensaLia.Graphics.ClientTime time)
        {
            base.Update(time);
            // Copies this node's alpha to the background each frame so that fading the panel also
            // fades the background sprite; this assumes Init has already built _background.
            _background.Alpha = Alpha;
        }

        /// <summary>
        /// Rebuilds with new save data but keeps the class that is currently shown, since
        /// _currentIndex is not reset from the new ClassIndex.
        /// </summary>
        public void UpdateDisplay(AttainmentSaveData saveData)
        {
            _saveData = saveData;
            SetData();
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
        }

        private void Init(GameScene gs)
        {
            // Order matters: the background comes first because later pieces read its size and
            // attach to it; Description precedes Title, which is placed from it; Title precedes
            // the icon and info button, which are placed from Title.
            MakeBackground(gs);
            MakeProgressBar(gs);
            MakeStagesBackground(gs);
            MakeStageBar(gs);
            MakeArrows(gs);
            MakeDescription(gs);
            MakeTitle(gs);
            MakeProgressText(gs);
            MakeProgressLabels(gs);
            MakeRewards(gs);
            MakeIcon(gs);
            MakeInfo(gs);
            // Size is taken from the background only here; class switches rebuild the background
            // without resizing this node.
            SetSize();
            // Because _background now exists, this call builds every element except ProgressText a
            // second time and fills in the progress text and bar fractions.
            SetData();
        }

        private void MakeProgressText(GameScene gs)
        {
            ProgressText?.RemoveFromParent();
            ProgressText = new LabelNode();
            ProgressText.Font = FensaLia.Graphics.GameFont.Jaunt;
            ProgressText.ScaleTo(_background.Size.Y * 0.3f);
            ProgressText.Origin = new Vector2(1f, 0f);
            ProgressText.ParentAnchor = new Vector2(1f, 0f);
            ProgressText.Alignment = Alignment.Right;
            // SetData later overwrites this class name with the progress text; ProgressText is not
            // recreated on class switches, only its Text changes.
            ProgressText.Text = _currentClass.Name;
            ProgressText.ForceGameObjectDraw = true;
            // Anchored to the right edge and inset 45 units when arrows exist, otherwise 20.
            if (_hasDrawer)
                ProgressText.Position = new Vector3(-45f, 45f, 0f);
            else
                ProgressText.Position = new Vector3(-20f, 45f, 0f);
            AddChild(ProgressText);
            _gol.AddDrawOnly(ProgressText);
        }

        private void MakeTitle(GameScene gs)
        {
            Title?.RemoveFromParent();
            Title = new LabelNode();
            Title.Font = FensaLia.Graphics.GameFont.Jaunt;
            Title.ScaleTo(_background.Size.Y * 0.3f);
            Title.Origin = new Vector2(0f, 0f);
            Title.ParentAnchor = new Vector2(0f, 0f);
            Title.Text = _currentClass.Name;
            Title.ForceGameObjectDraw = true;
            Title.CombineColor = true;
            // Placed 2 units past the bottom of Description, so Description must already be built.
            Title.Position = new Vector3(0f, Description.Position.Y + Description.ScaledSize.Y + 2f, 0f);
            AddChild(Title);
            _gol.AddDrawOnly(Title);
        }

        private void MakeDescription(GameScene gs)
        {
            Description?.RemoveFromParent();
            Description = new LabelNode();
            Description.Font = FensaLia.Graphics.GameFont.Jaunt;
            Description.ScaleTo(_background.Size.Y * 0.2f);
            Description.Origin = new Vector2(0f, 0f);
            Description.ParentAnchor = new Vector2(0f, 0f);
            Description.Text = _currentClass.Description;
            Description.ForceGameObjectDraw = true;
            Description.CombineColor = true;
            // Offset by the background's scaled height plus 3 and indented 15 units.
            Description.Position = new Vector3(15f, _background.ScaledSize.Y + 3f, 0f);
            AddChild(Description);
            _gol.AddDrawOnly(Description);
        }

        private void MakeBackground(GameScene gs)
        {
            _background?.RemoveFromParent();
            _hasDrawer = true;
            // More than one class gets the drawer background that holds the arrows; a single class
            // picks a background by its Color name, and any unmatched name keeps the plain one.
            if (Attainment.Classes.Length > 1)
            {
                _hasDrawer = true;
                _background = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Attainment_Background_Drawer);
            }
            else
            {
                var crop = TextureManager.LocalSprites.Attainment_Background;
                switch (_currentClass.Color)
                {
                    case "Stellar":
                        crop = TextureManager.LocalSprites.Attainment_Background_Stellar;
                        break;

                    case "Divine":
                        crop = TextureManager.LocalSprites.Attainment_Background_Divine;
                        break;
                   case "Gold":
                        crop = TextureManager.LocalSprites.Attainment_Background_Quest;
                        break; 
                }                
                _background = new SpriteNode(TextureManager.LocalTextures.UI, crop);
            }
            _background.Origin = new Vector2(0f, 0.5f);
            _background.ParentAnchor = new Vector2(0f, 0.5f);
            _background.SortFunction = SortFunction.AddOrder;
            AddChild(_background);
        }

        /// <summary>
        /// Per-color nudge for the progress bar only; Stellar adds (3, 1.5), Divine adds (-1, -2),
        /// anything else adds nothing.
        /// </summary>
        private Vector3 ProgressBarOffset(string color)
        {
            switch (color)
            {
                case "Stellar":
                    return new Vector3(3, 1.5f, 0);

                case "Divine":
                    return new Vector3(-1.0f, -2f, 0);

                default:
                    return new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Shared nudge for the stage bar, its background, the labels and the reward slots; only
        /// Stellar shifts them, by (3, 6).
        /// </summary>
        private Vector3 RewardBarOffset(string color)
        {
            switch (color)
            {
                case "Stellar":
                    return new Vector3(3, 6, 0);

                case "Divine":
                    return new Vector3(0, 0, 0);

                default:
                    return new Vector3(0, 0, 0);
            }
        }

        private void MakeProgressBar(GameScene gs)
        {
            _progress?.RemoveFromParent();
            _progress = new AttainmentProgressBarNode(_currentClass.Color);
            // Starts full; SetData overwrites the fraction after the rebuild.
            _progress.UpdateProgress(1f);
            // Fixed spot inside the background plus the color nudge, so a Divine bar lands at
            // (157.5, 10).
            _progress.Position = new Vector3(158.5f, 12f, 0f) + ProgressBarOffset(_currentClass.Color);
            _progress.Origin = new Vector2(0f, 0.5f);
            _progress.ParentAnchor = new Vector2(0f, 0.5f);
            _background.AddChild(_progress);
            _cropped.AddDrawOnly(_progress);
        }

        private void MakeProgressLabels(GameScene gs)
        {
            // Old labels leave both this node and _gol before the list is cleared, so repeated
            // rebuilds do not stack labels.
            foreach (var l in _progressLabels)
            {
                l.RemoveFromParent();
                _gol.RemoveDrawOnly(l);
            }
            _progressLabels.Clear();

            var amount = 0;
            for (int i = 0; i < _currentClass.Stages.Length; i++)
            {
                var stage = _currentClass.Stages[i];
                // Labels show running totals, not each stage's own amount: stage amounts 100, 400
                // and 500 give labels 100, 500 and 1K.
                amount = amount + stage.Amount;

                var label = new LabelNode();
                label.Font = FensaLia.Graphics.GameFont.Jaunt;
                label.ScaleTo(_background.Size.Y * 0.15f);
                label.Origin = new Vector2(0.5f, 0f);
                label.ParentAnchor = new Vector2(0f, 0f);
                label.Text = AttainmentRewardNode.ToKMB(amount) ?? "";
                label.Color = ColorUtils.GetColor("#e8e881", 1f);
                label.ForceGameObjectDraw = true;
                // With three stages the labels sit at x 110, 209 and 308, plus the Stellar nudge
                // when it applies.
                label.Position = GetProgressLabelPosition(i, _currentClass.Stages.Length) + RewardBarOffset(_currentClass.Color);
                AddChild(label);
                _gol.AddDrawOnly(label);
                _progressLabels.Add(label);
            }
        }

        private void MakeRewards(GameScene gs)
        {
            foreach (var r in _rewards)
            {
                r.RemoveFromParent();
                r.RemoveRewardFromLayer();
            }
            _rewards.Clear();

            for (int i = 0; i < _currentClass.Stages.Length; i++)
            {
                var stage = _currentClass.Stages[i];

                if (stage.Rewards.Length > 0)
                {
                    var tstage = _currentClass.Stages[i];
                    // Save stages are indexed in step with class stages, so StageSaveData needs at
                    // least as many entries as Stages.
                    var currentStage = _currentSaveData.StageSaveData[i];
                    bool canClaim = false;
                    bool claimed = false;
                    // Repeatable stages are claimable while RepeatableAmount is below the stage
                    // Amount and are never marked claimed; one-shot stages are claimable when
                    // neither completed nor claimed, and are marked claimed only when both flags
                    // are set.
                    if (_currentClass.Repeatable)
                    {
                        if (currentStage.RepeatableAmount < tstage.Amount)
                            canClaim = true;
                    }
                    else
                    {
                        if (!currentStage.Completed && !currentStage.Claimed)
                            canClaim = true;

                        if (currentStage.Completed && currentStage.Claimed)
                            claimed = true;
                    }
                    var rewards = stage.Rewards;
                    var sprite = new AttainmentStageRewardNode(Attainment, _currentIndex, i, rewards, _currentClass.Stages.Length, _gol, _cropped, claimed, canClaim, currentStage);
                    sprite.IsDailyGold = _isDailyGold;
                    sprite.Position = GetRewardPosition(i, _currentClass.Stages.Length) + RewardBarOffset(_currentClass.Color);
                    sprite.Origin = new Vector2(0f, 0f);
                    sprite.ParentAnchor = new Vector2(0f, 0f);
                    // Takes the background's alpha at the moment the slot is created.
                    sprite.SetAlpha(_background.Alpha);
                    _background.AddChild(sprite);
                    _rewards.Add(sprite);
                }
            }
        }

        /// <summary>
        /// For 1 to 5 stages the last label lands at x 308 to 311, so the final target sits at
        /// about the same spot whatever the count; other counts step 97 units from 109.
        /// </summary>
        private Vector3 GetProgressLabelPosition(int index, int bars)
        {
            switch (bars)
            {
                default:
                    return new Vector3(109 + index * 97, 0, 0);

                case 1:
                    return new Vector3(309, 0, 0);

                case 2:
                    return new Vector3(164 + index * (144), 0, 0);

                case 3:
                    return new Vector3(110 + index * (99f), 0, 0);

                case 4:
                    return new Vector3(90 + index * (73), 0, 0);

                case 5:
                    return new Vector3(75f + index * (59f), 0, 0);
            }
        }

        /// <summary>
        /// Slots start at (12, 12) and step 147, 99, 75 or 60 units for 2 to 5 stages, and 97 units
        /// otherwise; four stages give x 12, 87, 162 and 237.
        /// </summary>
        private Vector3 GetRewardPosition(int index, int bars)
        {
            var yOffset = 12f;
            var xOffset = 12f;
            switch (bars)
            {
                case 1:
                    return new Vector3(xOffset, yOffset, 0);

                case 2:
                    return new Vector3(xOffset + index * (146.5f + .5f), yOffset, 0);

                case 3:
                    return new Vector3(xOffset + index * (99), yOffset, 0);

                case 4:
                    return new Vector3(xOffset + index * (75f), yOffset, 0);

                case 5:
                    return new Vector3(xOffset + index * (60f), yOffset, 0);

                default:
                    return new Vector3(xOffset + index * (97), yOffset, 0);
            }
        }

        private void MakeStageBar(GameScene gs)
        {
            _stages?.RemoveFromParent();
            // Built for the stage count; it starts full until SetData sets the real fraction.
            _stages = new AttainmentsStagesBarNode(_currentClass.Stages.Length);
            _stages.UpdateProgress(1f);
            _stages.Position = new Vector3(158.5f, 22f, 0f) + RewardBarOffset(_currentClass.Color);
            _stages.Origin = new Vector2(0f, 0f);
            _stages.ParentAnchor = new Vector2(0f, 0f);
            _background.AddChild(_stages);
            _cropped.AddDrawOnly(_stages);
        }

        private void MakeStagesBackground(GameScene gs)
        {
            _stagesBackground?.RemoveFromParent();
            // The sprite is chosen by stage count, like the stage bar.
            _stagesBackground = new SpriteNode(TextureManager.LocalSprites.GetStagesBarBackground(_currentClass.Stages.Length));
            _stagesBackground.Position = new Vector3(12f, 12f, 0f) + RewardBarOffset(_currentClass.Color);
            _stagesBackground.Origin = new Vector2(0f, 0f);
            _stagesBackground.ParentAnchor = new Vector2(0f, 0f);
            _background.AddChild(_stagesBackground);
        }

        private void MakeArrows(GameScene gs)
        {
            LeftArrow?.RemoveFromParent();
            RightArrow?.RemoveFromParent();

            // Arrows sit on the background at x 318, the left one above the right, and each is
            // hidden at its end of the class list, so a single class hides both.
            if (_hasDrawer)
            {
                LeftArrow = new ClickableButton(TextureManager.GetLeftArrow(false), TextureManager.GetLeftArrow(true), "Previous Step");
                LeftArrow.Scale = new Vector3(3, 3, 3);
                LeftArrow.Position = new Vector3(318f, 18f, 0f);
                LeftArrow.Origin = new Vector2(0f, 0f);
                LeftArrow.ParentAnchor = new Vector2(0f, 0f);
                LeftArrow.OnTouchEnd = LeftArrowClick;
                _background.AddChild(LeftArrow);

                RightArrow = new ClickableButton(TextureManager.GetRightArrow(false), TextureManager.GetRightArrow(true), "Next Step");
                RightArrow.Scale = new Vector3(3, 3, 3);
                RightArrow.Position = new Vector3(318f, 48f, 0f);
                RightArrow.Origin = new Vector2(0f, 0f);
                RightArrow.ParentAnchor = new Vector2(0f, 0f);
                RightArrow.OnTouchEnd = RightArrowClick;
                _background.AddChild(RightArrow);

                LeftArrow.Hidden = _currentIndex == 0;
                RightArrow.Hidden = _currentIndex == Attainment.Classes.Length - 1;
            }
        }

        /// <summary>
        /// Touch-end handler; the touch arguments are not used.
        /// </summary>
        public void LeftArrowClick(Node n, TouchLocation t, bool c)
        {
            PreviousClass();
        }

        public void RightArrowClick(Node n, TouchLocation t, bool c)
        {
            NextClass();
        }

        private void MakeIcon(GameScene gs)
        {
            _sprite?.RemoveFromParent();
            // A null or empty Icon becomes an empty name, which is still passed to GetSprite and
            // to the item lookup.
            var icon = string.Empty;
            if (!string.IsNullOrEmpty(_currentClass.Icon))
                icon = _currentClass.Icon;

            var sprite = TextureManager.GetSprite(icon);
            _sprite = new ItemObject(sprite);
            _sprite.ScaleAspectHeight(96f);
            _sprite.Origin = new Vector2(0f, 0.5f);

            // Textile items put their textile into both mask slots of the icon.
            if (JalbeVia.Data.GameData.Shared.ItemsId.ContainsKey(icon))
            {
                var item = JalbeVia.Data.GameData.Shared.ItemsId[icon] as JalbeVia.Data.Items.TextileData;
                if (item != null)
                {
                    _sprite.Mask1 = item.Textile;
                    _sprite.Mask2 = item.Textile;
                }
            }
            // For Shiny classes whose item has more than one texture, the icon shows the current
            // frame of an animation built from the second texture in its Attack state.
            if (_currentClass.Kind.Contains("Shiny"))
            {
                JalbeVia.Data.Items.ItemData data = null;
                if (JalbeVia.Data.GameData.Shared.ItemsId.ContainsKey(icon))
                    data = JalbeVia.Data.GameData.Shared.ItemsId[icon] as JalbeVia.Data.Items.ItemData;

                if (data != null && data.Textures.Length > 1)
                {
                    var ani = new Darza.Game.Objects.Animation(data.File, data.Textures[1], data, false);
                    ani.SetState(AnimationState.Attack, false);
                    _sprite.SetSprite(ani.Current, true);
                }
            }
            // Large sprites use an X origin of -0.55 instead of 0.
            if (sprite.Large)
            {
                _sprite.Origin = new Vector2(-0.55f, 0.5f);
            }

            _sprite.ParentAnchor = new Vector2(0f, 0.5f);
            // Moved left by 1.055 times its own scaled width and placed at a quarter of Title's Y,
            // so Title must exist first.
            _sprite.Position = new Vector3(-_sprite.ScaledSize.X * 1.055f, Title.Position.Y / 4f, 0f);
            AddChild(_sprite);
            _gol.AddDrawOnly(_sprite);
        }

        private void MakeInfo(GameScene gs)
        {
            _info?.RemoveFromParent();
            var note = _currentClass.Info;
            // Classes without Info get no button; the removal above has already taken any previous
            // button off the panel.
            if (string.IsNullOrEmpty(note))
                return;

            _info = new InfoButton(note);
            // Scaled to half the title's unscaled height and placed just after the title's scaled
            // width, 6 units lower.
            _info.ScaleAspectHeight(Title.Size.Y * 0.5f);
            _info.Origin = new Vector2(0f, 0f);
            _info.ParentAnchor = new Vector2(0f, 0f);
            _info.Position = new Vector3(Title.Position.X + Title.ScaledSize.X, Title.Position.Y + 6f, 0f);
            AddChild(_info);
            _gol.AddDrawOnly(_info);
        }

        private void SetData()
        {
            // Class and save data are both indexed by _currentIndex, so ClassSaveData must line up
            // with Classes; StageIndex is cast to int to pick the current stage.
            _currentClass = Attainment.Classes[_currentIndex];
            _currentSaveData = _saveData.ClassSaveData[_currentIndex];
            _currentStageData = _currentSaveData.StageSaveData[(int)_currentSaveData.StageIndex];

            // These null checks cover the call from the constructor, made before any labels exist.
            if (Title != null)
                Title.Text = _currentClass.Name;

            if (Description != null)
                Description.Text = _currentClass.Description;

            // Progress
            var amount = 0;
            var stage = _currentClass.Stages[(int)_currentSaveData.StageIndex];

            var progressPercentage = 0f;

            // Completed stages count as 1 and others as amount over target, then the sum is
            // divided by the stage count: first stage done, second at 50 of 200, third at 0 gives
            // (1 + 0.25 + 0) / 3, about 0.42. A zero Amount on an unfinished stage makes the float
            // ratio infinite or NaN.
            for (int i = 0; i < _currentClass.Stages.Length; i++)
            {
                var tstage = _currentClass.Stages[i];
                var currentStage = _currentSaveData.StageSaveData[i];
                if (currentStage.Completed)
                {
                    progressPercentage = progressPercentage + 1;
                }
                else
                {
                    if (_currentClass.Repeatable)
                        progressPercentage = progressPercentage + ((float)(_currentStageData.RepeatableAmount / (float)tstage.Amount));
                    else
                        progressPercentage = progressPercentage + ((float)currentStage.Amount / (float)tstage.Amount);
                }
            }

            progressPercentage /= _currentClass.Stages.Length;

            // Sum of every stage's saved amount, shown for completed or repeatable classes.
            foreach (var s in _currentSaveData.StageSaveData)
            {
                amount += s.Amount;
            }

            if (ProgressText != null)
            {
                // Completed one-shot classes show Completed; completed or repeatable ones show the
                // summed amount; otherwise the text is the current stage's amount over its target.
                if (_currentSaveData.Completed && !_currentClass.Repeatable)
                    ProgressText.Text = "Completed";
                else if (_currentSaveData.Completed || _currentClass.Repeatable)
                    ProgressText.Text = $"{amount:n0}";
                else
                {
                    var number = stage.Amount;
                    var value = stage.Amount.ToString("n0");

                    // Targets above ten million are abbreviated, so 1234 of 25,000,000 shows as
                    // 1,234/25M in an English culture, since n0 uses the current culture.
                    if (number > 10000000)
                    {
                        value = AttainmentRewardNode.ToKMB(number);
                    }

                    ProgressText.Text = $"{_currentStageData.Amount:n0}/{value}";
                }
            }

            // Skipped on the constructor's call; after that, every class switch or save update
            // rebuilds all elements except ProgressText, in the same dependency order as Init. The
            // scene argument is not read by any Make method here.
            if (_background != null)
            {
                MakeBackground(Scene as GameScene);
                MakeArrows(Scene as GameScene);
                MakeProgressBar(Scene as GameScene);
                MakeStagesBackground(Scene as GameScene);
                MakeDescription(Scene as GameScene);
                MakeTitle(Scene as GameScene);
                MakeStageBar(Scene as GameScene);
                MakeProgressLabels(Scene as GameScene);
                MakeIcon(Scene as GameScene);
                MakeRewards(Scene as GameScene);
                MakeInfo(Scene as GameScene);
            }

            _stages?.UpdateProgress(progressPercentage);
            // The bar shows the current stage only, so 50 of 200 gives 0.25; the value is not
            // clamped.
            _progress?.UpdateProgress((float)_currentStageData.Amount / (float)stage.Amount);
            // Runs last so the dimming lands on the freshly built nodes.
            SetRetire();
        }

        private void NextClass()
        {
            // Stops at the last class; SetData builds new arrows, and their visibility is then set
            // again for the new index.
            if (_currentIndex >= Attainment.Classes.Length - 1)
                return;

            _currentIndex++;
            SetData();

            LeftArrow.Hidden = _currentIndex == 0;
            RightArrow.Hidden = _currentIndex == Attainment.Classes.Length - 1;
        }

        private void PreviousClass()
        {
            // Stops at the first class; the arrow visibility is set again on the rebuilt arrows.
            if (_currentIndex <= 0)
                return;

            _currentIndex--;
            SetData();

            LeftArrow.Hidden = _currentIndex == 0;
            RightArrow.Hidden = _currentIndex == Attainment.Classes.Length - 1;
        }

        private void SetSize()
        {
            Size = new Vector2(_background.ScaledSize.X, _background.ScaledSize.Y);
        }
    }

    /// <summary>
    /// Wraps a single bar sprite chosen by color name; the fill is controlled through the sprite's
    /// crop data.
    /// </summary>
    public class AttainmentProgressBarNode : Node
    {
        private SpriteNode _bar;

        public AttainmentProgressBarNode(string color)
        {
            _bar = new SpriteNode(TextureManager.GetAttainmentBar(color));
            AddChild(_bar);
        }

        public override void LateUpdate(FensaLia.Graphics.ClientTime time)
        {
            base.LateUpdate(time);
            // Copies this node's color onto the bar after each update, which is how the DimGray
            // from SetRetire reaches the sprite.
            _bar.Color = Color;
        }

        /// <summary>
        /// Writes progress straight into the crop percent, cropping from the Right direction, so
        /// callers pass a 0 to 1 fraction.
        /// </summary>
        public void UpdateProgress(float progress)
        {
            _bar.SpriteData.CropData.Direction = CropDirection.Right;
            _bar.SpriteData.CropData.Percent = progress;
        }
    }

    /// <summary>
    /// Shows a row of RewardNode children for a set of rewards, built only once the node is added
    /// to a scene.
    /// </summary>
    public class AttainmentRewardNode : Node
    {
        public AttainmentReward[] _rewards;

        private AttainmentStageSaveData _saveData;
        private bool _retired;
        /// <summary>
        /// True only when every reward has reached its claim cap; set in OnAddToScene.
        /// </summary>
        public bool MaxClaimed;
        private GameObjectLayer _gol;
        private RewardNode[] _rewardNodes;

        public AttainmentRewardNode(AttainmentReward[] rewards, AttainmentStageSaveData saveData, GameObjectLayer gol, bool retired)
        {
            _rewards = rewards;
            _gol = gol;
            _saveData = saveData;
            _retired = retired;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            // Nodes are created here rather than in the constructor, which is why RemoveFromLayer,
            // MakeIcon and MakeLabel return early when this has not run.
            _rewardNodes = new RewardNode[_rewards.Length];

            var isMaxClaimed = true;
            for (int i = 0; i < _rewards.Length; i++)
            {
                var reward = _rewards[i];
                var reward_hash = reward.GetHashCode();
                // Claim counts are keyed by the reward's hash code, and a MaxRewards of -1 never
                // counts as capped; MaxRewards 3 with a stored count of 3 is capped.
                var hitTheMax = _saveData.ClaimedCount.ContainsKey(reward_hash) && _saveData.ClaimedCount[reward_hash] >= reward.MaxRewards && reward.MaxRewards != -1;
                // Grayed when capped, when the stage is already claimed, or when retired.
                var color = (hitTheMax || _saveData.Claimed || _retired) ? Color.Gray : Color.White;

                // Starts true and is ANDed for each reward, so an empty reward list leaves
                // MaxClaimed true.
                isMaxClaimed = isMaxClaimed && hitTheMax;

                var node = new RewardNode(reward, _gol);
                node.Origin = new Vector2(0f, 0.5f);
                node.ParentAnchor = new Vector2(0f, 0.5f);
                node.Color = color;
                _rewardNodes[i] = node;
                AddChild(node);
            }
            MaxClaimed = isMaxClaimed;

            // SetSize runs after each node has made its icon and label.
            MakeIcon();
            MakeLabel();
            SetSize();
        }

        public void RemoveFromLayer()
        {
            if (_rewardNodes == null)
                return;

            for (int i = 0; i < _rewardNodes.Length; i++)
            {
                _rewardNodes[i].RemoveFromLayer();
            }
        }

        private void MakeIcon()
        {
            if (_rewardNodes == null)
                return;

            foreach (var n in _rewardNodes)
                n.MakeIcon();
        }

        private void MakeLabel()
        {
            if (_rewardNodes == null)
                return;

            foreach (var n in _rewardNodes)
                n.MakeLabel();
        }

        /// <summary>
        /// Uses invariant formatting, and each comma before the decimal point in a pattern divides
        /// by 1000: 1500 gives 1.5K, 2,345,678 gives 2.35M, 1,000,000,000 gives 1B and 999 stays
        /// 999. The thresholds are symmetric, so -1500 gives -1.5K.
        /// </summary>
        public static string ToKMB(double num)
        {
            if (num > 999999999 || num < -999999999)
            {
                return num.ToString("0,,,.###B", CultureInfo.InvariantCulture);
            }
            else if (num > 999999 || num < -999999)
            {
                return num.ToString("0,,.##M", CultureInfo.InvariantCulture);
            }
            else if (num > 999 || num < -999)
            {
                return num.ToString("0,.#K", CultureInfo.InvariantCulture);
            }
            else
            {
                return num.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Lays the nodes out left to right with a 30-unit gap: widths 40 and 50, with the first at
        /// x 0, put the second at 70 and make the row 120 wide at scale 1. It needs OnAddToScene to
        /// have run and at least one reward, since Last() throws on an empty array.
        /// </summary>
        public void SetSize()
        {
            for (int i = 0; i < _rewardNodes.Length; i++)
            {
                var rn = _rewardNodes[i];
                rn.SetSize();
                if (i > 0)
                {
                    var prev = _rewardNodes[i - 1];
                    rn.Position = new Vector3(prev.Position.X + prev.Size.X + 30f, 0f, 0f);
                }
            }

            var last = _rewardNodes.Last();
            Size = new Vector2(last.Position.X + last.ScaledSize.X, last.ScaledSize.Y);
        }
    }
}
