/*
 * Tests NodeAction: a scale action must reach its target on every node it was added to, EaseInOut
 * must rise over the step, and an animated value must be eased only once.
 */
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class NodeActionTests
    {
        [Fact]
        public void AnActionScalesEachOfItsNodesAndEasesFromStartToEnd()
        {
            var action = NodeAction.ScaleBy(2, StepModifier.Linear, 1);
            var first = new Node();
            var second = new Node();
            action.AddToNode(first);
            action.AddToNode(second);
            action.Update(0.5f);
            // The two updates of 0.5 add up to the 1 passed when the action was made, so the
            // action reaches its end.
            action.Update(0.5f);

            Assert.Equal(new Vector3(2), first.Scale);
            Assert.Equal(new Vector3(2), second.Scale);
            Assert.True(NodeAction.ModifyStep(0.25f, StepModifier.EaseInOut) < NodeAction.ModifyStep(0.75f, StepModifier.EaseInOut));
        }

        [Fact]
        public void AnimatedValueIsEasedOnce()
        {
            var value = 0f;
            // Halfway through 0 to 8, EaseSquared gives 0.5² × 8 = 2. Easing the value twice would
            // give 0.5⁴ × 8 = 0.5 instead.
            var action = NodeAction.AnimateValue(0, 8, StepModifier.EaseSquared, 1, v => value = v);
            action.AddToNode(new Node());
            action.Update(0.5f);

            Assert.Equal(2f, value);
        }
    }
}
