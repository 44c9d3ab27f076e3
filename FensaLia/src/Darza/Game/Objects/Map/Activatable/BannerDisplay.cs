/*
 * A banner whose sprites are replaced each time the server sends a FilePath stat, and which always
 * offers one shared "Take" button.
 */
namespace FensaLia.Darza.Game.Objects.Map.Activatable
{
    using JalbeVia.Data;
    using WelleMex.Packets;
    using WelleMex.Packets.Stats;
    using FensaLia.Data;
    using static FensaLia.Darza.Game.UI.ObjectActivator;

    public class BannerDisplay : ActivatableObject
    {
        public BannerDisplay(GameObjectData data) : base(data)
        {
        }

        private static readonly Button[] _portalButtons = {
            new Button("Take", null, 0)
        };

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);

            if (stat.Type != StatsType.FilePath)
                return;

            // The stat value, cast to short, keys the object data table, and the sprites are
            // reloaded from that entry.
            this.LoadSprites(DataManager.Data.Objects[(short)stat.Value]);
        }

        public override Button[] GetButtons()
        {
            return _portalButtons;
        }
    }
}
