using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    /// <summary>
    /// Layout piece of EssenceReward: the essence cost shown under the reward item.
    /// </summary>
    public partial class EssenceReward
    {
        private EssenceNode _cost;

        /// <summary>
        /// Adds the cost (the reward's essence icon with "xN") centred under the item. The count is
        /// red when the held essence is below the cost, the same case in which a tap does nothing.
        /// </summary>
        private void Initialize(GameScene scene)
        {
            SampleState = SampleStates.Point;

            if (item is TextileData textile)
            {
                Mask1 = textile.Textile;
                Mask2 = textile.Textile;
            }

            var cost = new Essence() { EssenceType = item.Reward.EssenceType, Amount = item.Reward.Cost };
            _cost = new EssenceNode(cost, false, essence.Amount >= item.Reward.Cost);
            _cost.Scale = new Vector3(0.5f);
            _cost.Origin = new Vector2(0.5f, 0f);
            _cost.ParentAnchor = new Vector2(0.5f, 1f);
            AddChild(_cost);
        }
    }
}
