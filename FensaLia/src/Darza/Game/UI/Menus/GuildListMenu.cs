/*
 * Shows a dimmed full-screen panel for the player's guild. While loading dots run, the guild info
 * is fetched asynchronously; back on the main thread the title, founded, members and rank nodes, a
 * close label, a scroll page and a search field are built in that order, and then one row per
 * member is added. After that, edits to the search field and calls to ResetInfo clear the rows and
 * rebuild them from _guildInfo, sorted and filtered by the search text. Rows can ask the menu for
 * a member tooltip, which is placed on the scene's tooltip layer and removed along with the menu.
 */
namespace FensaLia.Darza.Game.UI.Menus
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;
    using FensaLia.Data;
    using FensaLia.Darza.Game.Objects;
    using FensaLia.Darza.Game.UI.Alerts;
    using FensaLia.Darza.Game.UI.Desktop.Tooltips;
    using FensaLia.Darza.Networking;
    using FensaLia.Darza.Scenes;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using WelleMex.Structures;
    using WelleMex.Structures.Guilds;
    using FensaLia.Nodes.Interfaces;

    public class GuildListMenu : SpriteNode
    {
        /// <summary>
        /// Invoked only by the close label, after the menu has removed itself. It is not invoked
        /// when a failed fetch removes the menu.
        /// </summary>
        public Action CloseMenu;

        private LabelNode _close;
        private LoadingDots _dots;
        /// <summary>
        /// Rows currently in the scroll page, kept so ClearMembers can detach them before a
        /// rebuild.
        /// </summary>
        private readonly List<GuildMemberNode> _guildMembers = new List<GuildMemberNode>();
        private GuildInfo _guildInfo;
        private ScrollPage _scrollPage;
        private LabelNode _title;
        private FoundedNode _founded;
        private GuildMembersNode _members;
        private YourGuildRankNode _yourRank;
        private TextFieldNode _search;
        /// <summary>
        /// _gol is sized to the menu and holds the header labels. _guildMembersLayer is passed to
        /// every member row, and its draw-only children are cleared along with the rows.
        /// </summary>
        private GameObjectLayer _gol;
        private GameObjectLayer _guildMembersLayer;
        private DesktopGuildMemberInfoTooltip _tooltip;

        /// <summary>
        /// Only the backdrop (black at 70% opacity) and the two layers are built here. Everything
        /// else waits for the guild info, because the labels need its data.
        /// </summary>
        public GuildListMenu(Vector2 size) : base(TextureManager.LocalSprites.CreateSquareSprite())
        {
            Size = size;
            Color = Color.Black * 0.7f;
            Touchable = true;

            _gol = new GameObjectLayer();
            _gol.Size = size;
            AddChild(_gol);

            _guildMembersLayer = new GameObjectLayer();
            AddChild(_guildMembersLayer);
        }

        /// <summary>
        /// The fetch starts here because GetGuildInfo and the setup methods read Scene, which is
        /// only set once the node is in a scene. The MenuCount increment is paired with the
        /// decrement in OnRemoveFromScene.
        /// </summary>
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            SetupDots(scene.Size);
            GetGuildInfo(scene.Size);
            scene.MenuCount++;
        }

        private void SetupFoundedDate(Vector2 size)
        {
            // Without a player or a GameScene no founded node is made. SetupMembers and
            // SetupYourRank test the same two conditions, so they also return and never read a
            // null _founded.
            if (World.Shared.Player == null) return;
            if (!(Scene is GameScene gameScene)) return;

            _founded = new FoundedNode(_guildInfo);
            _founded.Origin = new Vector2(0, 1f);
            _founded.ParentAnchor = new Vector2(0.02f, 0.975f);
            // The offsets are relative to the shared anchor (2%, 97.5%). Pulling back by 2.5% of
            // the title width and dropping by 1.2 title heights puts this label under the title.
            // LateUpdate overwrites both values each frame.
            _founded.Position = new Vector3(-_title.ScaledSize.X * 0.025f,
                -_title.ScaledSize.Y * 1.2f, 0);
            _founded.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _gol.AddChild(_founded);
        }

        private void SetupMembers(Vector2 size)
        {
            if (World.Shared.Player == null) return;
            if (!(Scene is GameScene gameScene)) return;

            _members = new GuildMembersNode(_guildInfo);
            _members.Origin = new Vector2(0, 1f);
            _members.ParentAnchor = new Vector2(0.02f, 0.975f);
            // Stacks below the founded node by 1.2 of its scaled height, so _founded must already
            // exist.
            _members.Position = new Vector3(_founded.Position.X,
                _founded.Position.Y - _founded.ScaledSize.Y * 1.2f, 0);
            _members.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _gol.AddChild(_members);
        }

        private void SetupYourRank(Vector2 size)
        {
            if (World.Shared.Player == null) return;
            if (!(Scene is GameScene gameScene)) return;

            _yourRank = new YourGuildRankNode(_guildInfo);
            _yourRank.Origin = new Vector2(0, 1f);
            _yourRank.ParentAnchor = new Vector2(0.02f, 0.975f);
            // Takes _founded's X and sits 1.2 of _members' height below it, so it must run after
            // SetupMembers.
            _yourRank.Position = new Vector3(_founded.Position.X,
                _members.Position.Y - _members.ScaledSize.Y * 1.2f, 0);
            _yourRank.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _gol.AddChild(_yourRank);
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            // ScaleTo receives 8% of the height, for example 86.4 for a 1080-high scene.
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Origin = new Vector2(0, 1f);
            _title.Position = new Vector3(Prefs.ui_offset_left, 0, 0);
            _title.Alignment = Alignment.Left;
            // _guildInfo must already be assigned; GuildInfoReceived sets it before calling this.
            _title.Text = _guildInfo.Name;
            _title.SampleState = SampleStates.Point;
            _gol.AddChild(_title);
        }

        private void SetupScrollPage(Vector2 size)
        {
            float xoffset = size.X * 0.225f;
            // Only the second assignment takes effect, leaving 0.3375 of the width free. A
            // 1920-wide scene gives a page 1272 wide and 78% of the height tall, pinned to the
            // right edge.
            xoffset = size.X * 0.225f * 3 * 0.5f;
            _scrollPage = new ScrollPage(new Vector2(size.X - xoffset, size.Y * 0.78f));
            _scrollPage.ParentAnchor = new Vector2(1, 0f);
            _scrollPage.Origin = new Vector2(1, 0f);
            _scrollPage.Columns = 1;
            _scrollPage.MobileColumns = 1;
            _scrollPage.XOffset = 0;
            _scrollPage.ElementYSize = 0.125f;
            _scrollPage.ElementYSizeMobile = 0.125f;
            _scrollPage.ContentHeightMultiplier = 0;

            AddChild(_scrollPage);
        }

        private void SetupSearch(Vector2 size)
        {
            float scaleY = size.Y * 0.06f;
            float xoffset = size.X * 0.225f * 0.95f;
            // Sized from 22.5% of the width and 6% of the height, with text at 75% of that height
            // and letters as the input flag.
            _search = TextFieldNode.CreateOption(size.X * 0.225f, scaleY, scaleY * 0.75f, "", TextInputFlags.Letters);
            _search.Placeholder = "Search Members";
            _search.OnEnter = () => Scene.Focus(_search);
            // Placed 0.21375 of the width in from the right edge, at the scroll page's height of
            // 78%.
            _search.Position = new Vector3(-xoffset, size.Y * 0.78f, 0f);
            _search.ParentAnchor = new Vector2(1, 0);
            _search.Origin = new Vector2(1, 0);
            // Every change rebuilds the whole list. MaxLength keeps the filter to 10 characters.
            _search.OnValueChanged = FilterMembers;
            _search.MaxLength = 10;
            AddChild(_search);
        }

        private void FilterMembers(string obj)
        {
            // The argument is ignored because PopulateMembers reads _search.Text itself. Without
            // data there is nothing to rebuild.
            if (_guildInfo == null) return;
            ClearMembers();
            PopulateMembers(Scene.Size);
        }

        private async void GetGuildInfo(Vector2 size)
        {
            // The awaited result is handed to RunOnMainThread before any node is touched.
            var request = await Api.GuildInfoAsync();

            DarzaWindow.RunOnMainThread(() =>
            {
                if (!request.Success)
                {
                    // On failure an alert shows the server's message and the menu removes itself.
                    // That removal lowers MenuCount through OnRemoveFromScene.
                    Alert.PresentErrorOkay(Scene, "Error", request.ErrorMessage);
                    RemoveFromParent();
                    return;
                }

                GuildInfoReceived(request.Data, size);
            });
        }

        private void GuildInfoReceived(GuildInfo guildInfo, Vector2 size)
        {
            // If the menu is no longer in a GameScene, the result is dropped and the loading dots
            // stay.
            if (!(Scene is GameScene gameScene)) return;
            _dots.RemoveFromParent();
            _guildInfo = guildInfo;
            // The order matters. The founded node reads the title's size, members and rank stack
            // under the nodes before them, and PopulateMembers needs both _scrollPage and _search.
            SetupTitle(size);
            SetupFoundedDate(size);
            SetupMembers(size);
            SetupYourRank(size);
            SetupClose(size);
            SetupScrollPage(size);
            SetupSearch(size);
            PopulateMembers(size);
        }

        /// <summary>
        /// Replaces the data and rebuilds only the rows; the header nodes keep the info they were
        /// built with. This needs Scene set and _scrollPage built, so it must come after the first
        /// info has arrived.
        /// </summary>
        public void ResetInfo(GuildInfo info)
        {
            _guildInfo = info;
            ClearMembers();
            PopulateMembers(Scene.Size);
        }

        private void ClearMembers()
        {
            // The page is reset and the rows are detached, then the draw-only children of
            // _guildMembersLayer are cleared before the list is emptied.
            _scrollPage.Reset();

            foreach (var member in _guildMembers)
            {
                member.RemoveFromParent();
            }

            _guildMembersLayer.RemoveAllDrawOnlyChildren();
            _guildMembers.Clear();
        }

        private void PopulateMembers(Vector2 size)
        {
            float xoffset = size.X * 0.225f * 2f;
            // Only the second value is used: 3 * 0.225 = 0.675 of the width is subtracted. For a
            // width of 1920, each row is 624 wide and 12.5% of the page height tall.
            xoffset = size.X * 0.225f * 3;
            string filterString = _search.Text;
            // The sort is written back into _guildInfo.Members. Online members come first, then
            // higher Rank, then Name in ascending order, so an online member precedes any offline
            // one whatever their rank.
            _guildInfo.Members = _guildInfo.Members.OrderByDescending(s => s.Online).ThenByDescending(s => s.Rank)
                .ThenBy(s => s.Name).ToList();
            for (int i = 0; i < _guildInfo.Members.Count; i++)
            {
                var member = _guildInfo.Members[i];
                // An empty search shows every member. Otherwise the match is a case-insensitive
                // substring test, so "an" matches "Dan" and "ANNA".
                if (!string.IsNullOrEmpty(filterString)
                    && !member.Name.Contains(filterString, StringComparison.OrdinalIgnoreCase)) continue;
                var fsize = new Vector2(size.X - xoffset, _scrollPage.Size.Y * 0.125f);
                var node = new GuildMemberNode(this, member, fsize, _guildMembersLayer);
                _scrollPage.AddChild(node);
                _guildMembers.Add(node);
                node.Origin = new Vector2(0f, 1f);
                node.ParentAnchor = new Vector2(0f, 1f);
            }
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            // The tooltip sits on the scene's tooltip layer rather than under this node, so it has
            // to be removed explicitly.
            _tooltip?.RemoveFromParent();
            scene.MenuCount--;
        }

        private void SetupDots(Vector2 size)
        {
            _dots = new LoadingDots(size);
            AddChild(_dots);
        }

        public void ShowTooltip(GuildMemberInfo info)
        {
            if (!(Scene is GameScene mainScene)) return;
            // Only one tooltip exists at a time: the previous one is removed before the new one is
            // created.
            _tooltip?.RemoveFromParent();
            var scale = mainScene.GameUI.GetUIScale(mainScene.Size.Y) * 1.75f;
            // The cast throws if CreateTooltip returns any other tooltip type.
            _tooltip = (DesktopGuildMemberInfoTooltip)World.Shared.CreateTooltip(info);
            _tooltip.Layer = 1000;
            _tooltip.Origin = new Vector2(0, 1f);
            _tooltip.ParentAnchor = new Vector2(0.02f, 0.7f);
            _tooltip.IgnoreMouse = true;
            _tooltip.Open();
            _tooltip.Scale = scale;
            _tooltip.RemoveLeftClickText();
            _tooltip.Position.X = Prefs.ui_offset_left;
            mainScene.TooltipLayer.AddChild(_tooltip);
        }

        private void SetupClose(Vector2 size)
        {
            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            _close.ScaleTo(size.Y * 0.05f);
            _close.Origin = new Vector2(0, 1f);
            _close.ParentAnchor = new Vector2(0.975f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;
            // Acts only when the third argument is true. The menu removes itself first, then
            // CloseMenu runs.
            _close.OnTouchEnd = (n, t, c) =>
            {
                if (!c) return;
                RemoveFromParent();
                CloseMenu?.Invoke();
            };
            AddChild(_close);
            // Set after AddChild and the text, so ScaledSize includes the text. With origin X at
            // 0, shifting left by the full width puts the label's right edge ui_offset_right
            // inside the anchor.
            _close.Position = new Vector3(-_close.ScaledSize.X - Prefs.ui_offset_right, 0f, 0f);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (!(Scene is GameScene gameScene)) return;
            // Nothing is laid out until the info has arrived. After that, each frame re-stacks the
            // three labels with a 1.1 spacing factor, adds ui_offset_left, and reapplies the
            // current UI scale.
            if (_founded == null || _guildInfo == null) return;
            _founded.Position = new Vector3(-_title.ScaledSize.X * 0.025f + Prefs.ui_offset_left,
                -_title.ScaledSize.Y, 0);
            _founded.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _members.Position = new Vector3(_founded.Position.X,
                _founded.Position.Y - _founded.ScaledSize.Y * 1.1f, 0);
            _members.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _yourRank.Position = new Vector3(_founded.Position.X,
                _members.Position.Y - _members.ScaledSize.Y * 1.1f, 0);
            _yourRank.Scale = gameScene.GameUI.GetUIScale(Scene.Size.Y) * 2;
        }
    }
}
