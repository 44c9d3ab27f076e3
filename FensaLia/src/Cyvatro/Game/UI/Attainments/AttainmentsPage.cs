/*
 * Builds the scrolling attainment list for one category. A scroll page, a cropped layer and an
 * object layer all cover the lower 70% of the page, with a title, info button and search field
 * above. Init creates one AttainmentDisplayNode per attainment, sorted and optionally filtered by
 * the search text, and records each in AttainmentClasses by attainment type. Every search change
 * clears the list and runs Init again. While the page is in a game scene, save-data update packets
 * are routed on the main thread to the display node with the matching type.
 */
using JalbeVia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Data;
using Microsoft.Xna.Framework;
using FensaLia.Graphics.Data;
using DarzaInternalNet.Attainments;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Attainments;

namespace FensaLia.Cyvatro.Game.UI.Attainments
{
    public class AttainmentsPage : Node
    {
        public AttainmentCategory Category;
        private ScrollPage _scrollPage;
        private GameObjectLayer _titleGol;
        private GameObjectLayer _gol;
        private CroppedObjectLayer _cropped;
        
        /// <summary>
        /// Maps attainment type to the node now shown for it. Only attainments that passed the last
        /// filter are present, so updates for any others are dropped.
        /// </summary>
        public Dictionary<short, AttainmentDisplayNode> AttainmentClasses = new ();
        private List<AttainmentDisplayNode> _attainmentsDisplayed = new();

        private LabelNode _title;
        private TextFieldNode _search;
        private GameScene _gs;
        public AttainmentsPage(Vector2 size, AttainmentCategory category, GameScene gs)
        {
            Size = size;
            Category = category;
            _gs = gs;
            
            // The scroll page and both layers share size, anchor and origin so that bars and
            // rewards drawn through the layers line up with the scrolled content.
            _scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
            _scrollPage.ParentAnchor = new Vector2(0, 0.7f);
            _scrollPage.Origin = new Vector2(0, 1);
            _scrollPage.XOffset = 0.4f;
            _scrollPage.XOffsetMobile = 0.42f;
            _scrollPage.ElementXSizeMobile = 2f;
            _scrollPage.ElementYSizeMobile = 0.45f;
            _scrollPage.MobileColumns = 2;
            AddChild(_scrollPage);
            
            _cropped = new CroppedObjectLayer();
            _cropped.SortFunction = SortFunction.None;
            _cropped.Size = new Vector2(size.X, size.Y * 0.7f);
            _cropped.ParentAnchor = new Vector2(0, 0.7f);
            _cropped.Origin = new Vector2(0, 1);
            AddChild(_cropped);
            
            _gol = new GameObjectLayer();
            _gol.SortFunction = SortFunction.None;
            _gol.Size = new Vector2(size.X, size.Y * 0.7f);
            _gol.ParentAnchor = new Vector2(0, 0.7f);
            _gol.Origin = new Vector2(0, 1);
            AddChild(_gol);
            
            // If the player has no list for this category, the page stays empty. The title, search
            // field and info button are then never created, and _search stays null.
            if(!Player.CategorizedAttainments.ContainsKey(Category))
                return;
            
            List<Attainment> attainments = Player.CategorizedAttainments[Category];
            // The loop body runs once, so Init is called a single time here.
            for(int i = 0; i < 1; i++)
            {
                Init(attainments, gs);
            }
            
            // The title layer must exist before SetupTitle. SetupInfoButton must come after
            // SetupTitle because it places the button using the title's scaled width.
            _titleGol = new GameObjectLayer();
            _titleGol.Size = Size;
            AddChild(_titleGol);
            
            SetupTitle(size);
            SetupSearch(size);
            SetupInfoButton(size);
        }

        private void SetupInfoButton(Vector2 size)
        {
            // Categories not handled by the switch leave the tooltip null, and that null is passed
            // to InfoButton.
            object tooltip = null;
            switch (Category)
            {
                case AttainmentCategory.Account:
                    tooltip =
                        $"[c#0xffff77]Account Attainments[c/] focus on account-based activities, including logging in, completing Daily Attainments, and discovering tiles.";
                    break;
                case AttainmentCategory.Gem:
                    tooltip = $"[c#0xffff77]Gems Attainments[c/] focus on consuming and looting gems while maximizing stats.";
                    break;
                case AttainmentCategory.Enemy:
                    tooltip = $"[c#0xffff77]Enemy Attainments[c/] focus on killing as many enemies in the Dominion as you can find.";
                    break;
                case AttainmentCategory.Item:
                    tooltip = $"[c#0xffff77]Item Attainments[c/] focus on looting all tiered equipment and consumables, as well as special items that are secret or hidden.";
                    break;
                case AttainmentCategory.Unique:
                    tooltip = $"[c#0xffff77]Unique Attainments[c/] focus on collecting all the various Unique tier items in the Dominion.";
                    break;
                case AttainmentCategory.Relic:
                    tooltip = $"[c#0xffff77]Relic Attainments[c/] focus on collecting all the various Relic tier items and fragments in the Dominion.";
                    break;
                case AttainmentCategory.Dungeon:
                    tooltip =
                        $"[c#0xffff77]Dungeon Attainments[c/] focus on killing the Reaper, completing dungeons, eliminating their minions (which will reward you with the most score), and collecting dungeon-specific items.";
                    break;
                case AttainmentCategory.Glory:
                    tooltip = $"[c#0xffff77]Glory Attainments[c/] focus on gaining, losing, and spending Glory.";
                    break;
                case AttainmentCategory.Crafting:
                    tooltip =
                        $"[c#0xffff77]Crafting Attainments[c/] focus on crafting consumables, including dusts and crates, collecting and exchanging essences, and crafting special items.";
                    break;
                case AttainmentCategory.Shield:
                    tooltip =
                        $"[c#0xffff77]Shield Attainments[c/] have a wide variety of tasks that reward gold and increase your shield tier.";
                    break;
                case AttainmentCategory.Event:
                    tooltip =
                        $"[c#0xffff77]Event Attainments[c/] are themed after a specific event. All rewards are one-time unless specified below. When the event is over, the attainments will be retired and any progress will be visible and saved.[c/]";
                    break;
            }
            
            InfoButton button = new InfoButton(tooltip);
            button.ParentAnchor = new Vector2(0.02f, 0.975f);
            button.Origin = new Vector2(0, 1);
            // Places the button just right of the title text and raises it by 4 times the title's
            // horizontal scale.
            button.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
            button.Size = new Vector2(size.Y * 0.05f);
            _titleGol.AddChild(button);
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            _title.ScaleTo(size.Y * 0.08f);
            _title.Origin = new Vector2(0, 1);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Alignment = Alignment.Left;
            _title.Text = Category.GetDeclaredName();
            _title.SampleState = SampleStates.Point;
            _title.ForceGameObjectDraw = true;
            _titleGol.AddChild(_title);
        }

        private void SetupSearch(Vector2 size)
        {
            // Height and text size scale with page height, and the field is 22.5% of page width.
            // width is 95% of that and shifts the field left from the right edge; for example,
            // page width 1000 gives a 225-wide field shifted by 213.75.
            float scale = size.Y * 0.06f;
            float width = size.X * 0.225f * 0.95f;
            _search = TextFieldNode.CreateOption(size.X * 0.225f, scale, scale * 0.75f, "", TextInputFlags.All);
            _search.Placeholder = $"Search {Category.GetDeclaredName()} Attainments";
            _search.OnEnter = () =>
            {
                // Pressing enter refocuses the search field.
                Scene.Focus(_search);
            };
            _search.Position = new Vector3(-width, size.Y * 0.88f, 0);
            _search.ParentAnchor = new Vector2(1, 0);
            _search.Origin = new Vector2(1, 0);
            // Every change to the text rebuilds the whole list.
            _search.OnValueChanged = FilterAttainments;
            AddChild(_search);
        }

        /// <summary>
        /// The argument is not used, because Init reads the filter text from _search itself. The
        /// scene is cast to GameScene because Init needs it for the UI scale.
        /// </summary>
        private void FilterAttainments(string obj)
        {
            ClearAttainments();
            
            List<Attainment> attainments = Player.CategorizedAttainments[Category];
            Init(attainments, Scene as GameScene);
        }

        /// <summary>
        /// Resets the scroll page, detaches the shown nodes and empties both layers' draw-only
        /// entries so the removed nodes' bars and rewards stop drawing. It then clears the
        /// bookkeeping so AttainmentClasses holds no stale nodes.
        /// </summary>
        private void ClearAttainments()
        {
            _scrollPage.Reset();
            foreach (AttainmentDisplayNode attainment in _attainmentsDisplayed)
            {
                attainment.RemoveFromParent();
            }
            _gol.RemoveAllDrawOnlyChildren();
            _cropped.RemoveAllDrawOnlyChildren();
            _attainmentsDisplayed.Clear();
            AttainmentClasses.Clear();
        }

        private void AddToPage(Node node)
        {
            _scrollPage.AddChild(node);
        }
        
        private void RemoveFromPage(Node node)
        {
            _scrollPage.RemoveChild(node);
        }
        
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            
            // The update handler is added only in a game scene, but it is removed on leaving any
            // scene.
            if(scene is not GameScene)
                return;
            
            Client.AddHandler(GmPacketType.GmUpdateAttainmentSaveData, OnUpdateAttainments);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            
            Client.RemoveHandler(GmPacketType.GmUpdateAttainmentSaveData, OnUpdateAttainments);
        }
        
        private bool OnUpdateAttainments(GmPacket packet)
        {
            // The cast, lookup and display update run through DarzaWindow.RunOnMainThread; packets
            // for types not on this page are ignored.
            DarzaWindow.RunOnMainThread(() =>
            {
                GmUpdateAttainmentSaveData pk = (GmUpdateAttainmentSaveData)packet;
                if(!AttainmentClasses.TryGetValue(pk.Data.Type, out AttainmentDisplayNode node))
                    return;
                
                node.UpdateDisplay(pk.Data);
            });
            
            return false;
        }
        
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }


        private void Init(List<Attainment> attainments, GameScene gs)
        {
            // Non-retired attainments come first because false sorts before true; each group is
            // then ordered by ParseIndex.
            attainments = attainments.OrderBy(attainment => attainment.Retired).ThenBy(attainment => attainment.ParseIndex).ToList();
            // _search is still null during the constructor's Init call, so the text is empty then
            // and nothing is filtered.
            string text = _search?.Text ?? "";
            foreach (var attainment in attainments)
            {
                // A non-empty search keeps an attainment when any class's Name, Description, Info,
                // Kind or Color contains the text, ignoring case; for example, "gem" matches a
                // name "Gem Collector". Null or empty fields are skipped.
                if (!string.IsNullOrEmpty(text))
                {
                    List<string> strings = new();
                    foreach (AttainmentClass attainmentClass in attainment.Classes)
                    {
                        strings.Add(attainmentClass.Name);
                        strings.Add(attainmentClass.Description);
                        strings.Add(attainmentClass.Info);
                        strings.Add(attainmentClass.Kind);
                        strings.Add(attainmentClass.Color);
                    }

                    bool found = false;
                    foreach (var str in strings)
                    {
                        if (string.IsNullOrEmpty(str))
                            continue;
                        
                        if (!str.Contains(text, StringComparison.OrdinalIgnoreCase))
                            continue;

                        found = true;
                        break;
                    }

                    if (!found)
                        continue;
                }
                
                // Save data is looked up by the attainment's type for each attainment that is
                // shown.
                AttainmentSaveData saveData = Player.AttainmentsSaveData[attainment.Type];
                AttainmentDisplayNode attainmentNode = new AttainmentDisplayNode(_gs, attainment, saveData, _gol, _cropped, false);
                // Scale comes from the game UI for the scene's height.
                attainmentNode.Scale = gs.GameUI.GetUIScale(gs.Size.Y);
                // Forced line breaks apply only to the unfiltered list, so search results are
                // never pushed onto new lines.
                if (string.IsNullOrEmpty(text) && attainment.ForceNewLine)
                {
                    _scrollPage.IncreaseOptionCountUntilNewLine(attainmentNode.Size.Y);
                }
                AddToPage(attainmentNode);
                // A later attainment with the same type replaces the earlier entry.
                AttainmentClasses[attainment.Type] = attainmentNode;
            }
        }
    }
}
