/*
 * Lists today's easy, medium and hard daily-gold attainments as a one-column scroll list inside a
 * page. Each entry is an AttainmentDisplayNode that is given two shared overlay layers as well as
 * its row. Init builds the entries and ClearAttainments tears them down. While the page is in a
 * GameScene, two packet handlers are registered. The UpdateDailyGold packet refreshes the three
 * existing entries in place. The DailyGold packet clears them and rebuilds them from
 * Player.CurrentDailyGold.
 */
using System.Collections.Generic;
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
using Microsoft.Xna.Framework;
using static WelleMex.Packets.GmPacketType;
using Node = FensaLia.Nodes.Node;
using Scene = FensaLia.Nodes.Scene;

namespace FensaLia.Darza.Game.UI.Attainments {
    public class AttainmentsDailyGoldPage : Node {
        /// <summary>
        /// The scroll list and the two layers below get the same size, anchor and origin, so all
        /// three cover the same rectangle.
        /// </summary>
        ScrollPage _scrollPage;
        GameObjectLayer _gol;
        CroppedObjectLayer _cropped;
        
        /// <summary>
        /// Handed to every AttainmentDisplayNode. The scene passed to Init is only used to compute
        /// the UI scale.
        /// </summary>
        private GameScene _gs;
        
        /// <summary>
        /// Kept in insertion order (easy, medium, hard). The packet handler addresses entries by
        /// index 0–2 on that basis.
        /// </summary>
        private List<AttainmentDisplayNode> _attainmentNodes;
        
        public AttainmentsDailyGoldPage(Vector2 size, GameScene gs) {
            Size = size;
            
            _gs = gs;

            // Each of the three children is 70% of the page height, with its (0,1) origin placed
            // at 70% of the page height. For an 800x600 page, each is 800x420.
            _scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
            _scrollPage.ParentAnchor = new Vector2(0f, 0.7f);
            _scrollPage.Origin = new Vector2(0f, 1f);
            _scrollPage.XOffset = 0.4f;
            _scrollPage.Columns = 1;
            _scrollPage.XOffsetMobile = 0.42f;
            _scrollPage.ElementXSizeMobile = 2f;
            _scrollPage.ElementYSizeMobile = 0.45f;
            AddChild(_scrollPage);
            
            _cropped = new CroppedObjectLayer();
            _cropped.Size = new Vector2(size.X, size.Y * 0.7f);
            _cropped.ParentAnchor = new Vector2(0f, 0.7f);
            _cropped.Origin = new Vector2(0f, 1f);
            // SortFunction.None leaves the cropped layer's draw order unsorted, unlike the default
            // used by _gol.
            _cropped.SortFunction = SortFunction.None;
            AddChild(_cropped);

            _gol = new GameObjectLayer();
            _gol.Size = new Vector2(size.X, size.Y * 0.7f);
            _gol.ParentAnchor = new Vector2(0f, 0.7f);
            _gol.Origin = new Vector2(0f, 1f);
            AddChild(_gol);
            
            // The attainments and saveDatas lists are matched by position: attainments[i] is drawn
            // with saveDatas[i].
            var attainments = new List<Attainment>() {
                Player.CurrentDailyGold.EasyAttainment,
                Player.CurrentDailyGold.MediumAttainment,
                Player.CurrentDailyGold.HardAttainment,
            };
            
            var saveDatas = new List<AttainmentSaveData>() {
                Player.DailyGoldSaveData.DailyData1,
                Player.DailyGoldSaveData.DailyData2,
                Player.DailyGoldSaveData.DailyData3,
            };
            
            // The loop bound of 1 means Init runs exactly once here.
            for (var i = 0; i < 1; i++) {
                Init(attainments, saveDatas, gs);
            }
            
        }
        
        private void AddToPage(Node node) {
            _scrollPage.AddChild(node);
        }
        
        private void RemoveFromPage(Node node) {
            _scrollPage.RemoveChild(node);
        }
        
        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);

            // Handlers are only registered in a GameScene. Removal below unregisters them in any
            // scene.
            if ( scene is not GameScene gs )
                return;
            
            Client.AddHandler(GmPacketType.UpdateDailyGold, OnUpdateAttainments);
            Client.AddHandler(GmPacketType.DailyGold, RecreateAttainments);
        }

        protected override void OnRemoveFromScene(Scene scene) {
            base.OnRemoveFromScene(scene);
            
            Client.RemoveHandler(GmPacketType.UpdateDailyGold, OnUpdateAttainments);
            Client.RemoveHandler(GmPacketType.DailyGold, RecreateAttainments);
        }

        /// <summary>
        /// Marshals the UI work onto the main thread through DarzaWindow.RunOnMainThread. It reuses
        /// the existing entries, so it needs Init to have produced at least three nodes.
        /// </summary>
        private bool OnUpdateAttainments(GmPacket packet) {
            DarzaWindow.RunOnMainThread(() => {
                var up = (GmUpdateDailyGold)packet;
                // DailyData1 to DailyData3 map to entries 0 to 2, matching the easy, medium and
                // hard order used to build them.
                _attainmentNodes[0].UpdateDisplay(up.DailyGold.DailyData1);
                _attainmentNodes[1].UpdateDisplay(up.DailyGold.DailyData2);
                _attainmentNodes[2].UpdateDisplay(up.DailyGold.DailyData3);
            });

            return false;
        }
        
        /// <summary>
        /// Rebuilds all entries from scratch. The save data comes from
        /// AttainmentSaveData.FromAttainment on the player's current attainments, not from the
        /// stored DailyGoldSaveData that the constructor uses.
        /// </summary>
        private bool RecreateAttainments(GmPacket packet) {
            DarzaWindow.RunOnMainThread(() => {
                // The lambda runs later, so the page may have left the scene by then. In that case
                // nothing is rebuilt.
                if ( Scene is not GameScene gs )
                    return;
                
                var up = (GmDailyGold)packet;
                
                var attainments = new List<Attainment>() {
                    Player.CurrentDailyGold.EasyAttainment,
                    Player.CurrentDailyGold.MediumAttainment,
                    Player.CurrentDailyGold.HardAttainment,
                };
                
                var saveDatas = new List<AttainmentSaveData>() {
                    AttainmentSaveData.FromAttainment(attainments[0]),
                    AttainmentSaveData.FromAttainment(attainments[1]),
                    AttainmentSaveData.FromAttainment(attainments[2]),
                };
                
                // Clearing must come before Init. Init replaces _attainmentNodes, and the old
                // nodes would otherwise stay in the scroll page and on the layers.
                ClearAttainments();
                Init(attainments, saveDatas, gs);
            });
            return false;
        }
        
        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);
        }

        /// <summary>
        /// Undoes Init. It resets the scroll page, detaches each entry, and empties whatever was
        /// registered as draw-only on both shared layers. It then empties the list that Init will
        /// replace.
        /// </summary>
        private void ClearAttainments() {
            _scrollPage.Reset();
            
            foreach ( var node in _attainmentNodes )
                node.RemoveFromParent();
            
            // Entries are given these layers in Init, so anything they registered as draw-only
            // must be removed here too, or it would keep drawing.
            _gol.RemoveAllDrawOnlyChildren();
            _cropped.RemoveAllDrawOnlyChildren();

            _attainmentNodes.Clear();
        }

        /// <summary>
        /// Builds one display node per attainment. saveDatas must be at least as long as
        /// attainments, or indexing saveDatas[i] throws.
        /// </summary>
        private void Init(List<Attainment> attainments, List<AttainmentSaveData> saveDatas, GameScene gs) {
            _attainmentNodes = new List<AttainmentDisplayNode>();
            
            for ( var i = 0; i < attainments.Count; i++ ) {
                var attainment = attainments[i];
                var saveData = saveDatas[i];

                var at = new AttainmentDisplayNode(_gs, attainment, saveData, _gol, _cropped, true);
                // The scale is recomputed from the scene height, so every entry shares the current
                // UI scale.
                at.Scale = gs.GameUI.GetUIScale(gs.Size.Y);

                // For ForceNewLine entries, the scroll page first advances to a fresh row (using
                // the node height) before the node is added.
                if ( attainment.ForceNewLine )
                    _scrollPage.IncreaseOptionCountUntilNewLine(at.Size.Y);
                
                AddToPage(at);
                _attainmentNodes.Add(at);
            }
        }
    }
}
