/*
 * Shows a full-screen dimmed menu of attainment categories. When it is added to a GameScene with a
 * player present, it builds the title, score, shield rank, Close and Back labels, the 11 category
 * buttons and an info button. Clicking a category hides the grid and header and shows an
 * AttainmentsPage with Back. BackPressed reverses this. Opening with a start category jumps
 * straight to that page. LateUpdate keeps the score and shield rank stacked under the title and
 * sized to the UI scale each frame. The static Opened flag and the scene's MenuCount track whether
 * the menu is up.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using FensaLia.Cyvatro.Game.UI.Attainments;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Node = FensaLia.Nodes.Node;

namespace FensaLia.Darza.Game.UI.Attainments {
    public class AttainmentsMenu : SpriteNode {
        /// <summary>
        /// Set true when added to a GameScene, even if the menu then removes itself for lack of a
        /// player. Cleared on any removal.
        /// </summary>
        public static bool Opened;
        
        /// <summary>
        /// None while the category grid is shown. Otherwise it is the category whose page is open.
        /// </summary>
        public AttainmentCategory CurrentCategory;

        private readonly GameObjectLayer _categoriesGol;
        private GameObjectLayer _labelsGol;

        public Action OnClick;

        private LabelNode _title;
        private InfoButton _info;
        private AttainmentCurrentScoreNode _currentScore;
        private ShieldRankNode _shieldRank;

        private Node _container;
        private LabelNode _close;
        private LabelNode _back;
        
        private AttainmentsPage _page;
        
        public AttainmentCategoryNode[] Categories { get; private set; }

        /// <summary>
        /// Parent anchors for the category buttons inside _categoriesGol. It must hold a key for
        /// each category value 1–11, because SetAttainments looks up all of them.
        /// </summary>
        private readonly Dictionary<AttainmentCategory, Vector2> _anchorPoints = new() {
            { AttainmentCategory.Top, new Vector2(0f, 1f) },
            { AttainmentCategory.TopCenter, new Vector2(0.5f, 1f) },
            { AttainmentCategory.TopRight, new Vector2(1f, 1f) },
            { AttainmentCategory.Left, new Vector2(0f, 0.5f) },
            { AttainmentCategory.Center, new Vector2(0.5f, 0.5f) },
            { AttainmentCategory.Right, new Vector2(1, 0.5f) },
            { AttainmentCategory.Bot, new Vector2(0f, 0) },
            { AttainmentCategory.BotCenter, new Vector2(0.5f, 0) },
            { AttainmentCategory.BotRight, new Vector2(1f, 0) },
            { AttainmentCategory.TutorialsCategory, new Vector2(0f, 0.25f) },
            { AttainmentCategory.DailyGold, new Vector2(0f, 0.75f) },
        };
        
        /// <summary>
        /// If not None, OnAddToScene opens this category's page right after setup.
        /// </summary>
        private AttainmentCategory _startCategory;

        /// <summary>
        /// Records whether this instance incremented MenuCount, so removal decrements only once.
        /// </summary>
        private bool _menuCounted;
        
        public AttainmentsMenu(Vector2 screenSize, AttainmentCategory category = AttainmentCategory.None) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square) {
            _startCategory = category;
            
            // The backdrop is 4 units larger than the screen in each dimension. It is tinted black
            // at 70% opacity.
            Size = screenSize + new Vector2(4);
            Color = Color.Black * 0.7f;

            Touchable = true;

            _container = new Node();
            _container.Size = screenSize;
            _container.ParentAnchor = new Vector2(0f,1f);
            _container.Origin = new Vector2(0f,1f);
            AddChild(_container);

            _labelsGol = new GameObjectLayer();
            _labelsGol.Origin = new Vector2(0, 1);
            _labelsGol.ParentAnchor = new Vector2(0, 1);
            _labelsGol.Size = screenSize;
            AddChild(_labelsGol);

            // The category grid is a square half the screen height on a side (360x360 on a
            // 720-high screen). Its children draw in the order they were added.
            _categoriesGol = new GameObjectLayer();
            _categoriesGol.SortFunction = SortFunction.AddOrder;
            _categoriesGol.Size = new Vector2(screenSize.Y * 0.5f);
            _container.AddChild(_categoriesGol);

        }
        
        /// <summary>
        /// Removes the menu from its parent before running the base damage handling.
        /// </summary>
        public override void OnDamage() {
            RemoveFromParent();
            base.OnDamage();
        }

        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);

            if ( scene is not GameScene gs )
                return;

            Opened = true;

            // With no player, nothing is built and removal is deferred to the main thread.
            // LateUpdate then finds no score or shield nodes and does nothing.
            if ( World.Shared.Player == null ) {
                World.Shared.RunOnMainThread(w => {
                    RemoveFromParent();
                });
                return;
            }
            
            // Order matters. SetupInfoButton reads _title's scaled size, and CategoryClicked below
            // hides nodes created here.
            SetupTitle(gs);
            SetCurrentScore(gs);
            SetupShieldRank(gs);
            SetupClose(gs);
            SetupBack(gs);
            SetAttainments(gs);
            SetupInfoButton(Size);
            
            // Paired with the decrement on removal. The early returns above skip this increment,
            // and removal decrements only when it ran.
            scene.MenuCount++;
            _menuCounted = true;

            if ( _startCategory != AttainmentCategory.None )
                CategoryClicked(_startCategory, gs);
        }

        protected override void OnRemoveFromScene(Scene scene) {
            base.OnRemoveFromScene(scene);

            Opened = false;
            // Only decrement if the matching increment in OnAddToScene happened.
            if ( _menuCounted ) {
                scene.MenuCount--;
                _menuCounted = false;
            }
        }

        private void SetupTitle(GameScene scene) {
            _title = new LabelNode();
            _title.Font = Graphics.GameFont.Jaunt;
            _title.ScaleTo(scene.Size.Y * 0.08f);
            _title.Origin = new Vector2(0, 1);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Alignment = Alignment.Left;
            _title.Text = "Attainments";
            _title.SampleState = SampleStates.Point;
            _title.ForceGameObjectDraw = true;
            _labelsGol.AddChild(_title);
        }
        
        /// <summary>
        /// Skipped without a player. LateUpdate then stops early, because _currentScore stays null.
        /// </summary>
        private void SetCurrentScore(GameScene scene) {
            if ( World.Shared.Player == null )
                return;
            
            _currentScore = new AttainmentCurrentScoreNode(Player.MyScore);
            _currentScore.Origin = new Vector2(0f, 1f);
            _currentScore.ParentAnchor = new Vector2(0.02f, 0.975f);
            _labelsGol.AddChild(_currentScore);
        }

        private void SetupShieldRank(GameScene scene) {
            if ( World.Shared.Player == null )
                return;

            var player = World.Shared.Player;
            
            _shieldRank = new ShieldRankNode(player.ShieldTier);
            _shieldRank.Origin = new Vector2(0f, 1f);
            _shieldRank.ParentAnchor = new Vector2(0.02f, 0.975f);
            _labelsGol.AddChild(_shieldRank);
        }

        private void SetupClose(GameScene scene) {
            _close = new LabelNode();
            _close.Font = Graphics.GameFont.Jaunt;
            _close.ScaleTo(scene.Size.Y * 0.05f);
            _close.Origin = new Vector2(1, 1);
            // Close and Back share the same anchor and origin. They are told apart by their Hidden
            // states, which CategoryClicked and BackPressed swap.
            _close.ParentAnchor = new Vector2(0.95f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.OnTouchEnd = (n, t, c) => {
                if ( !c )
                    return;
                
                RemoveFromParent();
            };
            AddChild(_close);
        }
        
        private void SetupBack(GameScene scene) {
            _back = new LabelNode();
            _back.Font = Graphics.GameFont.Jaunt;
            _back.ScaleTo(scene.Size.Y * 0.05f);
            _back.Origin = new Vector2(1, 1);
            _back.ParentAnchor = new Vector2(0.95f, 0.95f);
            _back.Touchable = true;
            _back.TouchColorShift = true;
            _back.Text = "Back";
            _back.SampleState = SampleStates.Point;
            // Back starts hidden because the menu opens on the category grid.
            _back.Hidden = true;
            _back.OnTouchEnd = (n, t, c) => {
                if ( !c )
                    return;

                BackPressed();
            };
            AddChild(_back);
        }

        private void SetupInfoButton(Vector2 size) {
            _info = new InfoButton(new Game.UI.Desktop.Tooltips.AttainmentsMainMenuObject());
            _info.ParentAnchor = new Vector2(0.02f, 0.975f);
            _info.Origin = new Vector2(0f, 1f);
            // Offset right by the title's scaled width and down by 4 times its scale. For a title
            // 300 wide at scale 2, the offset is (300, -8).
            _info.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0f);
            _info.Size = new Vector2(size.Y * 0.05f);
            _labelsGol.AddChild(_info);
        }

        /// <summary>
        /// Restores the grid view that CategoryClicked hid. _page is null-checked because Back can
        /// run before any page exists.
        /// </summary>
        private void BackPressed() {                        
            _info.Hidden = false;
            _title.Hidden = false;

            CurrentCategory = AttainmentCategory.None;
            
            _page?.RemoveFromParent();
            
            _back.Hidden = true;
            _close.Hidden = false;
            _container.Hidden = false;
        }
        
        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);

            // Both nodes exist only when a player was present at setup.
            if ( _currentScore == null || _shieldRank == null )
                return;
            
            // The score sits 85% of the title's scaled height below the title. The shield rank
            // sits one score-height lower. These positions use scaled sizes from before this
            // frame's scale change.
            _currentScore.Position = new Vector3(0f, -_title.ScaledSize.Y * 0.85f, 0f);
            _shieldRank.Position = new Vector3(0f, _currentScore.Position.Y - _currentScore.ScaledSize.Y, 0f);

            if ( Scene is not GameScene gs )
                return;
            
            // The net scale is 1.5 times the UI scale (2 × 0.75). A UI scale of 1 gives 1.5.
            var scale = gs.GameUI.GetUIScale(Scene.Size.Y) * 2f;

            scale *= 0.75f;

            _currentScore.Scale = scale;
            _shieldRank.Scale = scale;
        }

        /// <summary>
        /// Creates one button per category. Values come from i + 1, so Categories[i] holds category
        /// i + 1 and value 0 (None) is never a button.
        /// </summary>
        public void SetAttainments(GameScene scene) {
            Categories = new AttainmentCategoryNode[11];
            
            // Buttons use 2.25 times the UI scale (3 × 0.75). A 40-unit node at UI scale 1 is
            // drawn at 90.
            var scale = scene.GameUI.GetUIScale(scene.Size.Y) * 3f;
            
            scale *= 0.75f;

            for ( var i = 0; i < 11; i++ ) {
                var cat = (AttainmentCategory)(i + 1);
                
                var node = new AttainmentCategoryNode(cat);
                node.Size = new Vector2(40f);
                node.Scale = scale;
                node.ParentAnchor = _anchorPoints[cat];
                node.CategoryClicked = CategoryClicked;
                
                // Tutorials and DailyGold are anchored at the left edge. Each is moved left by
                // twice its scaled width, for example 180 when that width is 90.
                if ( node.Category == AttainmentCategory.TutorialsCategory )
                    node.Position -= new Vector3(node.ScaledSize.X * 2f, 0f, 0f);

                if ( node.Category == AttainmentCategory.DailyGold )
                    node.Position -= new Vector3(node.ScaledSize.X * 2f, 0f, 0f);
                
                Categories[i] = node;
                _categoriesGol.AddChild(node);
            }
        }
        
        /// <summary>
        /// Hides the header, grid and Close, then shows Back and a new AttainmentsPage for the
        /// category. It needs the setup in OnAddToScene to have created _info, _title, _close and
        /// _back.
        /// </summary>
        public void CategoryClicked(AttainmentCategory category, GameScene gs) {
            CurrentCategory = category;
            
            _info.Hidden = true;
            _title.Hidden = true;
            _container.Hidden = true;
            _close.Hidden = true;
            _back.Hidden = false;
            
            // A new page is built on each click. BackPressed detaches the previous one.
            _page = new AttainmentsPage(gs.Size, category, gs);
            
            AddChild(_page);
        }

        public override void Update(ClientTime time) {
            base.Update(time);
        }
    }
}
