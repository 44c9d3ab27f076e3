/*
 * Builds a column of tab buttons at the right edge, one each for the inventory, stats, players and
 * map tabs, and keeps at most one tab open. Opening slides the pressed button left by the tab's
 * width, fades the other buttons out, closes any open tab, then adds the new tab and runs its
 * enter animation; closing reverses this. The _moving flag blocks new requests while either
 * animation runs. Once the controller is registered with its scene, the open tab is updated every
 * step.
 */
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.Menus.Tabs;
using Microsoft.Xna.Framework;

using System.Collections.Generic;

namespace FensaLia.Main.Src.Menus {
    public class TabController : Node {
        /// <summary>
        /// Maps each button node to its tab; each tab also holds its button in btn so closeTab can
        /// slide it back.
        /// </summary>
        private Dictionary<SpriteNode, Tab> buttons;
        private Tab currentTab;
        public bool tabOpen {
            get { return currentTab != null; }
        }
        /// <summary>
        /// Set from the start of an enter or exit animation until that animation's callback runs.
        /// </summary>
        private bool _moving = false;

        public TabController(Vector2 size) {
            this.position = new Vector2(size.X, size.Y / 2f);

            buttons = new Dictionary<SpriteNode, Tab>();

            var tabs = new List<Tab>();

            var inventory = new InventoryTab(new Vector2(size.X, size.Y));
            tabs.Add(inventory);

            var stats = new StatsTab(new Vector2(size.X * 0.37f, size.Y));
            tabs.Add(stats);

            var players = new PlayersTab(new Vector2(size.X * 0.4f, size.Y));
            tabs.Add(players);

            var map = new MapTab(size);
            tabs.Add(map);

            for (int i = 0; i < tabs.Count; i++) {
                var btn = new SpriteNode(tabs[i].button);
                // Scales each button to 8% of the given height and stacks them downward, their
                // tops 1.2 button heights apart.
                btn.scale = new Vector2(size.Y * 0.08f / btn.texture.Height);
                btn.position = new Vector2(-btn.size.X * 0.8f, -size.Y / 2 + btn.size.Y + (btn.size.Y * 1.2f * i));
                btn.touchable = true;
                btn.layer = 1;
                // btn is declared inside the loop, so each handler passes its own button.
                btn.onTouchBegan = (Node n, Microsoft.Xna.Framework.Input.Touch.TouchLocation t) => { buttonPressed(btn); };
                addChild(btn);
                tabs[i].btn = btn;
                this.buttons.Add(btn, tabs[i]);
            }

        }

        public override void dispose() {
            base.dispose();
        }

        public override void onAdd() {
            base.onAdd();
            scene.registerForUpdate(this);
        }

        public override void stepActions(float step) {
            if (currentTab != null) { currentTab.update(); }
            base.stepActions(step);
        }

        public void buttonPressed(SpriteNode button) {
            // Buttons faded out by an open tab are ignored; while a tab is open, any visible
            // button closes it instead of opening another.
            if (button.alpha <= 0) { return; }
            if (_moving) { return; }
            if (currentTab != null) {
                closeTab(() => {});
            } else {
                openTab(button);
            }
        }

        public void fadeOutButtons(SpriteNode ignore) {
            foreach (var n in buttons.Keys) {
                if (n != ignore) {
                    n.removeAllActions();
                    n.touchable = false;
                    n.run(GAction.fadeOut(0.2f, StepType.easeOutSin));
                }
            }
        }

        public void fadeInButtons(SpriteNode ignore) {
            foreach (var n in buttons.Keys) {
                if (n != ignore) {
                    n.removeAllActions();
                    n.touchable = true;
                    n.run(GAction.fadeIn(0.2f, StepType.easeInSin));
                }
            }
        }

        public void openTab(SpriteNode button) {
            if (!buttons[button].canOpen(this.scene)) {
                return;
            }
            // Puts the button just left of the opening tab, but not past min, which is the scene
            // width back from the controller's origin plus 0.8 of the button width. Example: scene
            // 1000 wide, tab 1000, button 50: destination -1050 is below min -960, so it becomes
            // -960.
            var destination = -buttons[button].size.X - button.size.X;
            var min = -scene.size.X + (button.size.X * 0.8f);
            if (destination < min) { destination = min; }

            button.run(GAction.moveToX(destination, 0.2f, StepType.easeInSin));
            button.alpha = 1f;

            // The new tab is attached only in the close callback, after any previous tab has
            // finished exiting; if a transition is already running, closeTab returns without
            // calling it.
            closeTab(() => {
                _moving = true;
                currentTab = buttons[button];
                addChild(currentTab);

                currentTab.onEnter(() => {
                    _moving = false;
                });
            });

            fadeOutButtons(button);
        }

        public void closeTab(Callback call) {
            // A close requested during an animation is dropped, and its callback is not run.
            if (_moving) {
                return;
            }

            if (currentTab != null) {
                _moving = true;
                fadeInButtons(currentTab.btn);
                // Slides the tab's button back to the resting x it was given in the constructor.
                currentTab.btn.run(GAction.moveToX(-currentTab.btn.size.X * 0.8f, 0.2f, StepType.easeInSin));

                currentTab.onExit(() => {
                    currentTab.removeFromParent();
                    currentTab = null;
                    _moving = false;
                    call?.Invoke();
                });
            } else { call?.Invoke(); }
        }
    }
}
