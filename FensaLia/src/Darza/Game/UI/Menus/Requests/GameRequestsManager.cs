/*
 * Holds the active request popups in a list and stacks them vertically, with the newest at the top
 * position. On each LateUpdate it eases every popup toward its slot. New requests slide in from
 * one request-width to the left, and removing one lets the rest glide into their new slots. The
 * node's scale keeps one request's height at 14% of the window height, and it is recomputed on
 * resize.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace FensaLia.Darza.Game.UI.Menus.Requests
{
    public class GameRequestsManager : Node
    {
        public Vector2 RequestSize;
        private readonly List<GameRequest> _requests = new List<GameRequest>();

        public GameRequestsManager() : base()
        {
            RequestSize = new Vector2(4f, 2f);
            UpdateScale();
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            UpdateScale();
        }

        private void UpdateScale()
        {
            // With RequestSize.Y = 2 and a 1000-high window, scale = 140 / 2 = 70.
            float scale = (DarzaWindow.Height * 0.14f) / RequestSize.Y;
            Scale = new Vector3(scale);
        }

        public void AddRequest(GameRequest request)
        {
            // When the preference is off, every kind of request is dropped here, not only trade
            // requests, and it is never parented.
            if (!Prefs.show_trade_requests)
                return;

            _requests.Add(request);
            request.Position = new Vector3(-RequestSize.X, 0, 0);
            AddChild(request);
        }

        public void RemoveRequest(GameRequest request)
        {
            _requests.Remove(request);
            request.RemoveFromParent();
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            float speed = 2f;

            for (int i = 0; i < _requests.Count; i++)
            {
                // The last request in the list sits at Y 0, and each earlier one is one height
                // further down. With three requests, the slots are -4, -2 and 0.
                Vector3 destination = new Vector3(0, -RequestSize.Y * (_requests.Count - i - 1), 0);
                GameRequest r = _requests[i];

                if (r.Position.X != destination.X)
                {
                    float xDistance = destination.X - r.Position.X;
                    // Moves a share of the remaining distance each frame (distance × dt × 2). For
                    // example, -4 with dt 0.016 moves -0.128. It snaps to the slot only when a
                    // step would overshoot, which takes dt over 0.5 s.
                    float xDelta = xDistance * time.ElapsedSec * speed;

                    if (Math.Abs(xDistance) < 0 || Math.Abs(xDelta) > Math.Abs(xDistance))
                    {
                        r.Position.X = destination.X;
                    }
                    else
                    {
                        r.Position.X += xDelta;
                    }
                }

                if (r.Position.Y != destination.Y)
                {
                    float yDistance = destination.Y - r.Position.Y;
                    float yDelta = yDistance * time.ElapsedSec * speed;

                    if (Math.Abs(yDistance) < 0 || Math.Abs(yDelta) > Math.Abs(yDistance))
                    {
                        r.Position.Y = destination.Y;
                    }
                    else
                    {
                        r.Position.Y += yDelta;
                    }
                }


            }
        }
    }
}
