/*
 * Builds one row of the guild member list: a rank icon, the member's character sprite, a tappable
 * name, a run of filler dots and kick, demote and promote buttons. Each is added as a child and
 * also registered with the GameObjectLayer through AddDrawOnly. Layout is chained, so
 * OnAddToScene's call order matters, and the buttons act only when Player.MyGuildRank allows it. A
 * confirmed action sends an Api request, then either shows the returned error or passes the
 * returned GuildInfo to GuildListMenu.ResetInfo.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Networking;
using FensaLia.Nodes;
using JalbeVia.Structures;
using WelleMex.Structures;
using WelleMex.Structures.Guilds;

namespace FensaLia.Darza.Game.UI
{
    public class GuildMemberNode : Node
    {
        ItemObject _rankSprite;
        ItemObject _playerSprite;
        LabelNode _name;
        LabelNode _dots;

        ItemObject _promotionButton;
        ItemObject _demotionButton;
        ItemObject _kickButton;

        /// <summary>
        /// Row's single data source: Rank, Online, Name and Skin decide the icons, the colours and
        /// which buttons get handlers.
        /// </summary>
        GuildMemberInfo _memberInfo;
        private GameObjectLayer _gol;
        /// <summary>
        /// Receives name taps through ShowTooltip and the guild data returned after a successful
        /// rank change or kick.
        /// </summary>
        private GuildListMenu _menu;

        /// <summary>
        /// Only stores its inputs and the row size; children are built later in OnAddToScene and
        /// scaled from the scene size, not from this size.
        /// </summary>
        public GuildMemberNode(GuildListMenu guildListMenu, GuildMemberInfo memberInfo, Vector2 size, GameObjectLayer gol)
        {
            _memberInfo = memberInfo;
            _gol = gol;
            _menu = guildListMenu;
            Size = new Vector2(size.X, size.Y);
        }
        protected override void OnAddToScene(Scene scene)
        {
            // Order is required: the player sprite is placed after _rankSprite's width, the name
            // after the player sprite, demotion reads _kickButton's position, promotion reads
            // _demotionButton's, and SetupDots reads both _name and _promotionButton, so moving a
            // call earlier dereferences a null field.
            SetupRankSprite(scene.Size);
            SetupPlayerSprite(scene.Size);
            SetupName(scene.Size);
            SetupKickButton(scene.Size);
            SetupDemotionButton(scene.Size);
            SetupPromotionButton(scene.Size);

            SetupDots(scene.Size);

        }

        private void SetupRankSprite(Vector2 size)
        {
            // Every element scales by the scene height over 561; with a 1122-high scene the ratio
            // is 2, so this icon is 65 × 2 × 0.522875 ≈ 68 units square.
            var myYRatio = size.Y / 561;

            _rankSprite = new ItemObject(TextureManager.GetGuildRank((int)_memberInfo.Rank));
            _rankSprite.Size = new Vector2(65) * myYRatio * 0.522875f;
            _rankSprite.Origin = new Vector2(0, 0.5f);
            _rankSprite.ParentAnchor = new Vector2(0, 0.5f);

            // Offline members get their rank icon tinted #444444; the player sprite below does the
            // same.
            if (!_memberInfo.Online)
            {
                _rankSprite.Color = ColorUtils.GetColor("#444444");
            }

            AddChild(_rankSprite);

            _gol.AddDrawOnly(_rankSprite);
        }
        private void SetupPlayerSprite(Vector2 size)
        {
            var ratio = size.Y / 561;

            JalbeVia.Data.GameObjectData data = null;
            JalbeVia.Data.GameObjectData objData = null;

            // Skin values -1 and 0 skip the lookup and fall through to the Spirit sprite; any
            // other id is tried as an item first and then as an object.
            if (_memberInfo.Skin != -1 && _memberInfo.Skin != 0)
            {
                if (!JalbeVia.Data.GameData.Shared.Items.TryGetValue(_memberInfo.Skin, out JalbeVia.Data.Items.ItemData itemData))
                {
                    JalbeVia.Data.GameData.Shared.Objects.TryGetValue(_memberInfo.Skin, out objData);
                }
                // When the item lookup failed, itemData is null here, so data becomes objData,
                // which is itself null if the object lookup failed too.
                data = itemData;
                //if not a buyable item try to grab object.
                if (data == null) data = objData;
            }
            //if no item or object data was found, give spirit, for fallback.
            if (data == null)
            {
                data = JalbeVia.Data.GameData.Shared.ObjectsId["Spirit"];
            }

            _playerSprite = new ItemObject(TextureManager.GetCharacterSprite(data.File, data.Index, 0));
            _playerSprite.Mask1 = _memberInfo.Mask1;
            _playerSprite.Mask2 = _memberInfo.Mask2;


            _playerSprite.Size = new Vector2(65) * ratio * 0.522875f;
            _playerSprite.Origin = new Vector2(0, 0.5f);
            _playerSprite.ParentAnchor = new Vector2(0, 0.5f);
            // Sits immediately right of the rank icon, which is why SetupRankSprite must run
            // first.
            _playerSprite.Position = new Vector3(_rankSprite.ScaledSize.X, 0, 0);

            if (!_memberInfo.Online)
            {
                _playerSprite.Color = ColorUtils.GetColor("#444444");
            }
            AddChild(_playerSprite);

            _gol.AddDrawOnly(_playerSprite);
        }
        private void SetupName(Vector2 size)
        {
            var myYRatio = size.Y / 561;
            var maxWidth = 175;

            _name = new LabelNode();
            _name.Font = GameFont.Jaunt32;
            _name.Text = _memberInfo.Name;
            _name.ForceGameObjectDraw = true;
            _name.Origin = new Vector2(0, 0.5f);
            _name.ParentAnchor = new Vector2(0, 0.5f);
            _name.Touchable = true;
            _name.TouchColorShift = true;
            _name.UseHoverCursor = true;
            // Tapping the name asks the menu to show this member's tooltip; a release with c false
            // is ignored.
            _name.OnTouchEnd = (n, t, c) => { if (!c) return; _menu.ShowTooltip(_memberInfo); };
            // The label's natural width is cut to three quarters and capped at 175 before the
            // height ratio is applied; e.g. a 300-wide name at ratio 2 gets width min(225, 175) ×
            // 2 = 350, with height following the aspect.
            _name.ScaleAspectWidth(Math.Min(_name.Size.X * 0.75f, maxWidth) * myYRatio);
            

            // The viewer's own name is checked first, so their row gets Minimap.NpcColor even
            // while online; other online members are lime green and offline ones dim gray.
            if (_memberInfo.Name == Player.MyName)
            {
                _name.Color = Minimap.NpcColor;
            }
            else if (_memberInfo.Online)
            {
                _name.Color = Color.LimeGreen;
            }
            else
            {
                _name.Color = Color.DimGray;
            }

            // Gaps scale with the label's own scale: 6 × scale after the player sprite, and the
            // label is raised by 4 × scale.
            var scale = _name.Scale.X;
            _name.Position = new Vector3(
                _playerSprite.Position.X + _playerSprite.ScaledSize.X + scale * 6f,
                -scale * 4f,
                0);

            AddChild(_name);

            _gol.AddDrawOnly(_name);
        }
        private void SetupDots(Vector2 size)
        {
            _dots = new LabelNode();
            _dots.Font = GameFont.Jaunt32;
            _dots.ForceGameObjectDraw = true;
            _dots.Origin = new Vector2(0, 0.5f);
            _dots.ParentAnchor = new Vector2(0, 0.5f);

            // Starts 18 × the name's scale past the end of the name and sits 4 × scale lower than
            // it.
            _dots.Position = new Vector3(_name.Position.X + _name.ScaledSize.X + _name.Scale.X * 18f,
                _name.Position.Y + _name.Scale.Y * 4f, 0);
            //Scale down in text size, for better finesse.
            _dots.ScaleAspectHeight(size.Y * 0.002f);

            // The single ". " sets the unit width that the count below divides by.
            _dots.Text = ". ";
            AddChild(_dots);
            _gol.AddDrawOnly(_dots);


            var startX = _dots.Position.X;

            // Fills from startX to the promotion button, since this.ScaledSize.X plus the button's
            // negative X is the button's right edge, holding back 7.4 dot widths. E.g. width 400,
            // button X -131, startX 150, dot width 10: (400 - 131 - 150 - 74) / 10 = 4.5, so the
            // loop runs 5 times giving 6 pairs; a negative result adds none.
            var dotsToCreate = ((this.ScaledSize.X + _promotionButton.Position.X - startX) - (_dots.ScaledSize.X * 7.4f)) / _dots.ScaledSize.X;
            for (int i = 0; i < dotsToCreate; i++)
            {
                _dots.Text += ". ";
            }

            

            _dots.Color = ColorUtils.GetColor("#31353f");
            //change the color of the dots, if its the player.

            if (_memberInfo.Name == Player.MyName) 
            {
                _dots.Color = Minimap.NpcColor;
            }
        }
        private void SetupPromotionButton(Vector2 size)
        {
            var myYRatio = size.Y / 561;


            _promotionButton = new ItemObject(TextureManager.GetUIElement(TextureManager.LocalSprites.PromoteMember));

            _promotionButton.Origin = new Vector2(1f, 0.5f);
            _promotionButton.ParentAnchor = new Vector2(1f, 0.5f);

            _promotionButton.Size = new Vector2(30) * myYRatio * 0.522875f;
            _promotionButton.Color = ColorUtils.GetColor("#444444");
            // Only rows for other members become touchable; on the viewer's own row all three
            // buttons stay gray and inert.
            if (_memberInfo.Name != Player.MyName)
            {
                _promotionButton.Touchable = true;
                _promotionButton.TouchColorShift = true;
                _promotionButton.UseHoverCursor = true;
            }

            // Right-anchored, so negative X moves left: this sits 20 units left of the demotion
            // button. At ratio 2, if ScaledSize equals the set Size, kick is at -25, demotion at
            // -25 - 34.5 - 20 = -79.5 and promotion at -79.5 - 31.4 - 20 ≈ -130.9.
            _promotionButton.Position = new Vector3(_demotionButton.Position.X - _demotionButton.ScaledSize.X - 20, 0, 0);

            AddChild(_promotionButton);

            _gol.AddDrawOnly(_promotionButton);

            if (_memberInfo.Name != Player.MyName)
            {
                // Turns white and gets a handler when the target's rank is at or below the
                // viewer's, or the viewer is Founder; otherwise it stays gray with no handler even
                // though it may be touchable.
                if (_memberInfo.Rank <= Player.MyGuildRank || Player.MyGuildRank == GuildRank.Founder)
                {
                    _promotionButton.Color = Color.White;
                    _promotionButton.OnTouchEnd = (n, t, c) =>
                    {
                        if (!c) return;
                        //If it's going from officer to founder, launch this check.
                        if ((byte)(_memberInfo.Rank + 1) == 4)
                        {                      
                            Alert.PresentWithTypeConfirm(Scene, "Transfer Founder",
                            $"Are you sure you want to transfer ownership of your guild?\n\nType <c#e8e881>'TRANSFER'<c/> to confirm.",
                            "TRANSFER",
                            (a) =>
                            {
                                if (a == 0) SendSetRankRequest(_memberInfo.Name, _memberInfo.Rank + 1);
                            }, "Yes", "No");
                            return;
                        }
                        // Interpolating Rank + 1 prints the enum name of the next rank, or its
                        // number if no name is defined; only a result of 0 sends the request.
                        Alert.Present(Scene, "Promote Member",
                            $"Are you sure you want to promote {_memberInfo.Name} to <c#e8e881>{_memberInfo.Rank + 1}<c/>?",
                            (b) => { if (b == 0) SendSetRankRequest(_memberInfo.Name, _memberInfo.Rank + 1); }, "Yes", "No");
                    };
                }
                
            }
        }
        private void SetupDemotionButton(Vector2 size)
        {
            var myYRatio = size.Y / 561;

            _demotionButton = new ItemObject(TextureManager.GetUIElement(TextureManager.LocalSprites.DemoteMember));

            _demotionButton.Origin = new Vector2(1, 0.5f);
            _demotionButton.ParentAnchor = new Vector2(1, 0.5f);

            _demotionButton.Size = new Vector2(30) * myYRatio * 0.522875f;
            _demotionButton.Color = ColorUtils.GetColor("#444444");
            if(_memberInfo.Name != Player.MyName)
            {
                _demotionButton.Touchable = true;
                _demotionButton.TouchColorShift = true;
                _demotionButton.UseHoverCursor = true;
            }


            // Placed 20 units left of the kick button, so SetupKickButton must have run.
            _demotionButton.Position = new Vector3(_kickButton.Position.X - _kickButton.ScaledSize.X - 20, 0, 0);


            AddChild(_demotionButton);

            _gol.AddDrawOnly(_demotionButton);

            // Demotion needs a target ranked strictly below the viewer and not Guest; unlike
            // promotion there is no Founder override.
            if ((_memberInfo.Rank < Player.MyGuildRank) && _memberInfo.Rank != GuildRank.Guest)
            {
                _demotionButton.Color = Color.White;
                _demotionButton.OnTouchEnd = (n, t, c) =>
                {
                    if (!c) return;
                    
                    Alert.Present(Scene, "Demote Member", 
                        $"Are you sure you want to demote {_memberInfo.Name} to <c#e8e881>{_memberInfo.Rank - 1}<c/>?",
                        (a) => { if (a == 0) SendSetRankRequest(_memberInfo.Name, _memberInfo.Rank - 1); }, "Yes", "No");
                };
            }
        }
        private void SetupKickButton(Vector2 size)
        {
            var myYRatio = size.Y / 561;


            _kickButton = new ItemObject(TextureManager.GetUIElement(TextureManager.LocalSprites.KickMember));

            _kickButton.Origin = new Vector2(1, 0.5f);
            _kickButton.ParentAnchor = new Vector2(1, 0.5f);

            _kickButton.Size = new Vector2(33) * myYRatio * 0.522875f;
            _kickButton.Color = ColorUtils.GetColor("#444444");

            if (_memberInfo.Name != Player.MyName)
            {
                _kickButton.Touchable = true;
                _kickButton.TouchColorShift = true;
                _kickButton.UseHoverCursor = true;
            }

            // Fixed 25 units in from the right edge; the other two buttons are positioned from
            // this one.
            _kickButton.Position = new Vector3(-25, 0, 0);

            AddChild(_kickButton);

            _gol.AddDrawOnly(_kickButton);

            // Kick is enabled only for members ranked strictly below the viewer.
            if (_memberInfo.Rank < Player.MyGuildRank)
            {
                _kickButton.Color = Color.White;
                _kickButton.OnTouchEnd = (n,t,c) => {
                    if (!c) return;
                    Alert.Present(Scene, "Kick Member", $"Are you sure you want to kick {_memberInfo.Name} from the guild?", (a) => { if (a == 0) SendKickRequest(_memberInfo.Name); }, "Yes", "No");
                };
            }

        }
        /// <summary>
        /// Awaits the rank change, then on the main thread either shows the returned error message
        /// or passes the returned GuildInfo to _menu.ResetInfo, leaving this row itself unchanged.
        /// </summary>
        private async void SendSetRankRequest(string playerName, GuildRank newRank)
        {
            ApiRequest<GuildInfo> guildInfo = await Api.SetGuildRank(playerName, newRank);
            DarzaWindow.RunOnMainThread(() =>
            {
                if (!guildInfo.Success)
                {
                    Alert.PresentErrorOkay(Scene, "Error", guildInfo.ErrorMessage);
                    return;
                }
                _menu.ResetInfo(guildInfo.Data);
            });
        }
        /// <summary>
        /// Same flow as SendSetRankRequest, for a kick.
        /// </summary>
        private async void SendKickRequest(string playerName)
        {
            ApiRequest<GuildInfo> guildInfo = await Api.GuildKick(playerName);
            DarzaWindow.RunOnMainThread(() =>
            {
                if (!guildInfo.Success)
                {
                    Alert.PresentErrorOkay(Scene, "Error", guildInfo.ErrorMessage);
                    return;
                }
                _menu.ResetInfo(guildInfo.Data);
            });
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
