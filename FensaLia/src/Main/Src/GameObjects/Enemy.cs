/*
 * Enemy whose animations come from its EnemyStruct textures. Each texture becomes a pair of
 * animations, facing right and mirrored, both removed when they finish. The server's Texture stat
 * selects the pair through currentAni. setAni runs on that stat and on each direction change: it
 * picks the pair member by facing, or always the unflipped one under NoFlip, and carries over the
 * frame and speed of the previous animation. After firing, shootProjectile reapplies the selected
 * animation, and the selection members return neutral values with CanSelect false.
 */
#region

using System;
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;

#endregion

namespace FensaLia.Main.Src.GameObjects
{
    public class Enemy : Entity, IMapSelectable
    {
        public int currentAni;
        public Animation[] animations;

        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);

            EnemyStruct e = desc as EnemyStruct;
            // Texture i is stored at slot 2i unflipped and at slot 2i+1 mirrored, so currentAni 2
            // uses slots 4 and 5.
            animations = new Animation[e.Textures.Length*2];

            for (int i = 0; i < e.Textures.Length; i++)
            {
                animations[i*2] = new Animation(e.File, false, e.Textures[i].Indexes)
                {
                    removeOnFinish = true
                };
                animations[i*2 + 1] = new Animation(e.File, true, e.Textures[i].Indexes)
                {
                    removeOnFinish = true
                };
            }
        }

        public override void shootProjectile(ProjData data, Vector2 offset)
        {
            base.shootProjectile(data, offset);
            // An enemy without textures keeps whatever animation it has.
            if (animations.Length != 0)
            {
                if (((EnemyStruct) desc).NoFlip)
                {
                    animation = animations[currentAni*2];
                }
                else
                {
                    animation = (this.direction == EntityDirection.Right)
                        ? animations[currentAni*2]
                        : animations[currentAni*2 + 1];
                }
            }
        }

        public override void setDirection(Vector2 change)
        {
            EntityDirection old = this.direction;

            base.setDirection(change);

            // The animation is reset only when the facing actually changes, so frame progress is
            // kept otherwise.
            if (old != direction)
            {
                setAni();
            }
        }

        public void setAni()
        {
            if (animations.Length != 0)
            {
                // A frame of -1 means there was no previous animation to continue, so updateSet is
                // called instead of set.
                int frame = -1, speed = 0;

                if (animation != null)
                {
                    animation.get(out frame, out speed);
                }

                if (((EnemyStruct) desc).NoFlip)
                {
                    animation = animations[currentAni*2];
                }
                else
                {
                    if (direction == EntityDirection.Right)
                        animation = animations[currentAni*2];
                    else
                        animation = animations[currentAni*2 + 1];
                }

                if (frame != -1)
                {
                    animation.set(frame, speed);
                }
                else animation.updateSet(1, 0, this);
            }
        }

        public override void processStat(Stat stat, bool first)
        {
            base.processStat(stat, first);

            switch ((StatsType) stat.type)
            {
                case StatsType.Texture:
                    currentAni = stat.value;
                    setAni();
                    break;
            }
        }

        public Vector2 GetPosition()
        {
            return position;
        }

        public string GetName()
        {
            return "";
        }

        public short GetCharacterType()
        {
            return this.desc.Type;
        }

        public short GetSkin()
        {
            return -1;
        }

        public bool GetIsPlayer()
        {
            return false;
        }

        public int GetId()
        {
            return this.gameId;
        }

        public bool GetLocked()
        {
            return false;
        }

        public void ToggleLocked()
        {
        }

        public bool GetMuted()
        {
            return false;
        }

        public void ToggleMute()
        {
        }

        /// <summary>
        /// Enemies have no Character, so null is returned; callers can check GetIsPlayer first.
        /// </summary>
        public Character GetCharacter()
        {
            return null;
        }

        public string GetGuildName()
        {
            return "";
        }

        public byte GetGuildLevel()
        {
            return 0;
        }

        public byte GetGuildRank()
        {
            return 0;
        }

        public byte GetChallengeLevel()
        {
            return 0;
        }

        public int GetMask1()
        {
            return 0;
        }

        public int GetMask2()
        {
            return 0;
        }

        /// <summary>
        /// Enemies cannot be selected on the map.
        /// </summary>
        public bool CanSelect()
        {
            return false;
        }
    }
}
