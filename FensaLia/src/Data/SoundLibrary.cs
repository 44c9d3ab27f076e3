/*
 * Loads a sound effect from the "Sound/" content folder the first time its name is requested and
 * caches it, so later requests return the same SoundEffect.
 */
using System.Collections.Generic;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FensaLia.Data
{
    public class SoundLibrary
    {
        static Dictionary<string, SoundEffect> _effects = new Dictionary<string, SoundEffect>();

        public static SoundEffect effect(string name)
        {
            SoundEffect a = null;
            if (_effects.ContainsKey(name))
            {
                a = _effects[name];
            }
            else
            {
                    // If Load throws, the name is not cached.
                    a = TextureLibrary.Content.Load<SoundEffect>("Sound/" + name);
                    _effects.Add(name, a);
            }
            return a;
        }
    }
}
