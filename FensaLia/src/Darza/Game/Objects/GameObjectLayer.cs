/*
 * Draws its children inside the renderer's game-object batch, switching into it from whichever
 * batch is open and back out afterwards. Draw checks GameRenderer.RenderState to decide how to
 * switch. When GrayScale is set and the static GameRenderer.GrayScale flag is off, it draws in a
 * separate batch with that flag raised and then lowered. Around every pass over the children, the
 * shader's Reflecting parameter is raised for layer 1 of a World and cleared again.
 */
using System;
using System.Collections.Generic;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.Objects {
    public class GameObjectLayer : Node {
        public bool GrayScale { get; set; }
        private readonly List<Node> _drawOnly = new List<Node>();

        public GameObjectLayer() {
            SortFunction = SortFunction.YPos;
        }

        public override void Draw(GameRenderer renderer, float alpha) {
            if (Hidden) return;

            // An empty layer returns before ending any batch, so no batch switch happens.
            if (Children.Count == 0 && _drawOnlyChildren.Count == 0)
                return;

            if (GameRenderer.RenderState == RenderState.Normal) {
                // Checking the static flag stops a nested grayscale layer from restarting a batch
                // that its parent has already made grayscale.
                if (GrayScale && !GameRenderer.GrayScale) {
                    renderer.End();
                    GameRenderer.GrayScale = true;
                    renderer.BeginGameObjects();
                    SetReflection();
                    DrawChildren(renderer, alpha * Alpha);
                    DisableReflection();
                    // The grayscale batch ends with an empty string instead of the parent
                    // hierarchy used in the normal path.
                    renderer.EndGameObjects("");
                    GameRenderer.GrayScale = false;
                    renderer.Begin();
                }
                else {
                    renderer.End();

                    renderer.BeginGameObjects();
                    SetReflection();
                    DrawChildren(renderer, alpha * Alpha);
                    DisableReflection();
                    renderer.EndGameObjects(GetParentsHierarchy());

                    renderer.Begin();
                }
            }
            else if (GameRenderer.RenderState == RenderState.BasicCropped) {
                // The cropped state has no grayscale branch, so GrayScale is not applied here.
                renderer.EndCropped();

                renderer.BeginGameObjects();
                SetReflection();
                DrawChildren(renderer, alpha * Alpha);
                DisableReflection();
                renderer.EndGameObjects(GetParentsHierarchy());

                renderer.BeginCropped();
            }
            else if (GameRenderer.RenderState == RenderState.GameObject) {
                // Already inside a game-object batch, the batch is flushed and restarted only when
                // grayscale has to be switched on.
                if (GrayScale && !GameRenderer.GrayScale) {
                    renderer.EndGameObjects("");
                    GameRenderer.GrayScale = true;
                    renderer.BeginGameObjects();
                    SetReflection();
                    DrawChildren(renderer, alpha * Alpha);
                    DisableReflection();
                    renderer.EndGameObjects("");
                    GameRenderer.GrayScale = false;
                    renderer.BeginGameObjects();
                }
                else {
                    SetReflection();
                    DrawChildren(renderer, alpha * Alpha);
                    DisableReflection();
                }
            }
            else
                throw new Exception(
                    $"Invalid render state: {GameRenderer.RenderState} when drawing GameObjectLayer");
        }

        private void SetReflection() {
            // The null-conditional call skips the update when the shader has no Reflecting
            // parameter.
            if (Parent is World && Layer == 1)
                DarzaWindow.GameObjectShader.Parameters["Reflecting"]?.SetValue(true);
        }

        public void DisableReflection() {
            if (Parent is World && Layer == 1)
                DarzaWindow.GameObjectShader.Parameters["Reflecting"]?.SetValue(false);
        }

        protected override void DrawChildren(GameRenderer renderer, float alpha) {
            base.DrawChildren(renderer, alpha);
        }
    }
}
