/*
 * Keeps named gauges in a dictionary, adds each as a child and stacks them upward in Sort order
 * whenever the set changes. Adding inserts into both the dictionary and the children. Removal
 * drops the dictionary entry at once but keeps the child until a half-second fade ends, while
 * clearing removes everything immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using JalbeVia.Structures;
using FensaLia.Data;
using static FensaLia.Data.TextureManager;

namespace FensaLia.Darza.Game.UI
{
    public class InstanceGaugesManager : Node
    {
        public Dictionary<string, InstanceGaugesNode> Gauges = new Dictionary<string, InstanceGaugesNode>();
        public InstanceGaugesManager()
        { }

        public bool ContainsGauge(string name)
        {
            return Gauges.ContainsKey(name);
        }
        public InstanceGaugesNode GetGauge(string name)
        {
            // Returns null for an unknown name rather than throwing.
            return Gauges.ContainsKey(name) ? Gauges[name] : null;
        }
        /// <summary>
        /// A duplicate name returns false, and the gauge is neither added as a child nor laid out.
        /// </summary>
        public bool TryAddGauge(string name, InstanceGaugesNode gauge)
        {
            var result = Gauges.TryAdd(name, gauge);
            if (result)
            {
                AddChild(gauge);
                OrganizeGauges();
            }
            return result;
        }
        public bool TryRemoveGauge(string name)
        {
            if (!Gauges.ContainsKey(name))
                return false;

            var gauge = Gauges[name];
            // The entry goes first, so a layout run during the fade skips this gauge and it fades
            // where it stood; the child is removed and the rest re-stacked only after the fade
            // finishes.
            var result = Gauges.Remove(name);
            if (result)
            {
                gauge.RunAction(NodeAction.Sequence(
                    NodeAction.FadeOut(0.5f),
                    NodeAction.RunAction(() =>
                    {
                        RemoveChild(gauge);
                        OrganizeGauges();
                    })    
                ));
            }
            return result;
        }
        public void ClearGauges()
        {
            foreach (var gauge in Gauges.Values)
            {
                RemoveChild(gauge);
            }
            Gauges.Clear();

            OrganizeGauges();
        }

        public void OrganizeGauges()
        {
            // Nothing to lay out when empty, which also keeps First() from throwing.
            if (!Gauges.Any())
                return;

            // One gauge's Size sets the step for all: bottom-anchored and 1.5 heights apart, so
            // with height 20 the gauges sit at Y 0, -30, -60 in ascending Sort order.
            var spriteSize = Gauges.Values.First().Size;
            var infoList = Gauges.Values.ToList();
            infoList = infoList.OrderBy(n => n.Sort).ToList();
            for (int i = 0; i < infoList.Count; i++)
            {
                var gauge = infoList[i];
                gauge.Origin = new Vector2(0, 1);
                gauge.Position = new Vector3(0, -spriteSize.Y * 1.5f * i, 0);
            }
        }
    }
}
