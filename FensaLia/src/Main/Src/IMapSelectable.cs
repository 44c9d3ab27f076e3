/*
 * Contract for anything selectable on the map: it reports position, name, numeric ids, guild and
 * challenge data and two integer masks, and lets callers toggle locked and muted flags.
 */
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src
{
    public interface IMapSelectable
    {
        bool CanSelect();
        Vector2 GetPosition();
        string GetName();
        short GetCharacterType();
        short GetSkin();
        bool GetIsPlayer();
        int GetId();
        bool GetLocked();
        void ToggleLocked();
        bool GetMuted();
        void ToggleMute();
        GameObjects.Character GetCharacter();
        string GetGuildName();
        byte GetGuildLevel();
        byte GetGuildRank();
        byte GetChallengeLevel();
        int GetMask1();
        int GetMask2();
    }
}
