/*
 * Describes a map for the client: its name, size, player id, UI and display flags, music, text,
 * difficulty, image, lighting, space flag, game time and day-night flag.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmMapInfo : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.MapInfo; } }

        public string Name;
        public int Width, Height;
        public int PlayerId;
        public bool CanTeleport;
        public bool ShowUI;
        public string Music;
        public bool ShowWorldDisplay;
        public string Levels;
        public string Quote;
        public byte Difficulty;
        public string Image;
        public int AmbientLight;
        public bool Space;
        public float ForceAngle, LightInfluence;
        public float GameTime;
        public bool DayNightCycle;

        /// <summary>
        /// The wire order differs from the declaration order. Levels and Quote come before
        /// ShowWorldDisplay, and GameTime and DayNightCycle come before ForceAngle and
        /// LightInfluence. Read mirrors this exact order.
        /// </summary>
        public override void Write(ByteWriter w)
        {
            w.WriteString8(Name);
            // Width, Height, PlayerId and AmbientLight are varints, Difficulty is one raw byte,
            // and the trailing values are fixed floats.
            w.WriteVarint(Width);
            w.WriteVarint(Height);
            w.WriteVarint(PlayerId);
            w.Write(CanTeleport);
            w.Write(ShowUI);
            w.WriteString8(Music);
            w.WriteString8(Levels);
            w.WriteString8(Quote);
            w.Write(ShowWorldDisplay);
            w.Write(Difficulty);
            w.WriteString8(Image);
            w.WriteVarint(AmbientLight);
            w.Write(Space);
            w.Write(GameTime);
            w.Write(DayNightCycle);
            w.Write(ForceAngle);
            w.Write(LightInfluence);
        }

        /// <summary>
        /// Every field here must be read at the same position Write emits it. Reordering either
        /// method alone shifts all later fields.
        /// </summary>
        public override void Read(ByteReader r)
        {
            Name = r.ReadString8();
            Width = r.ReadVarint();
            Height = r.ReadVarint();
            PlayerId = r.ReadVarint();
            CanTeleport = r.ReadBool();
            ShowUI = r.ReadBool();
            Music = r.ReadString8();
            Levels = r.ReadString8();
            Quote = r.ReadString8();
            ShowWorldDisplay = r.ReadBool();
            Difficulty = r.ReadByte();
            Image = r.ReadString8();
            AmbientLight = r.ReadVarint();
            Space = r.ReadBool();
            GameTime = r.ReadFloat();
            DayNightCycle = r.ReadBool();
            ForceAngle = r.ReadFloat();
            LightInfluence = r.ReadFloat();
        }
    }
}
