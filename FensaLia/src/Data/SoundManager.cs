/*
 * Loads music and sound effects through the content manager and plays them, keeping all state in
 * static fields. Init must run first: it fills the song table and the effect categories, then
 * applies the saved mute and volume options. Play parses a song list and either starts it at once
 * or queues it. Update runs every frame with the elapsed seconds and does four jobs: it fades the
 * music out to switch or stop lists, fades it back in, and repeats or advances tracks when one
 * ends. It also expires the playback countdowns that limit how many copies of a named effect may
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace FensaLia.Data {
    public class SoundManager {
        /// <summary>
        /// Name of the song most recently handed to MediaPlayer; it is updated wherever a track
        /// starts.
        /// </summary>
        public static string CurrentSong = "";

        private static readonly Dictionary<string, SoundEffect> _sfx =
            new Dictionary<string, SoundEffect>();

        /// <summary>
        /// Keyed by the loaded effect instance; the name-based PlaySfx checks these nodes and
        /// Update drains them.
        /// </summary>
        private static readonly Dictionary<SoundEffect, SFXTimerNode> _sfxTimers =
            new Dictionary<SoundEffect, SFXTimerNode>();

        private static readonly Dictionary<string, Song> _music = new Dictionary<string, Song>();

        /// <summary>
        /// Asset names that loaded for each category; the category-based PlaySfx picks one of them
        /// at random.
        /// </summary>
        private static readonly Dictionary<SoundEffects, List<string>> _soundEffects =
            new Dictionary<SoundEffects, List<string>>();

        /// <summary>
        /// Names whose ":l" suffix marked them to replay instead of advancing to the next track.
        /// </summary>
        private static readonly List<string> SongsThatLoop = new List<string>();
        private const float PitchVarience = 0.06f;
        private static Song[] _currentSongList;
        /// <summary>
        /// A list queued by Play while another is playing; Update swaps it in once the volume has
        /// faded to zero.
        /// </summary>
        private static Song[] _nextSongList;
        private static int _currentSongIndex;
        /// <summary>
        /// Set by Stop and cleared by Play; while it is set, Update only fades the music out and
        /// halts the player.
        /// </summary>
        private static bool _stopped;
        private static bool _muted;
        /// <summary>
        /// The music volume chosen by the player, as distinct from the level MediaPlayer holds
        /// during fades.
        /// </summary>
        private static float _volume = 0.5f;
        public static float SFXVolume { get; set; } = 0.5f;
        public static float WeaponSFXVolume { get; set; } = 0.25f;

        public static float InventoryVolume => 1f;
        /// <summary>
        /// These pitch offsets are in hundredths and are drawn afresh on every read.
        /// </summary>
        public static float InventoryPitch => dRandom.Next(-15, 5) * 0.01f;
        public static float BagDropPitch => dRandom.Next(20, 40) * 0.01f;
        public static float MenuClickPitch => dRandom.Next(-40, 0) * 0.01f;

        /* Get Music Volume */
        public static float Volume {
            get => _volume;
            set {
                _volume = value;
                InternalVolume = value;
            }
        }

        public static bool Muted {
            get => _muted;
            set {
                // The assignment happens before the flag changes. Muting therefore still reaches
                // the setter and silences the player, while unmuting makes the setter return early
                // and leaves Update's fade-in to bring the music back.
                if (value) InternalVolume = 0f;
                else InternalVolume = _volume;
                _muted = value;
            }
        }

        private static float InternalVolume {
            // The getter inverts the setter's curve: 0.5 is stored as (0.5 × 0.8)² = 0.16, and
            // √0.16 × 1.25 reads back as 0.5.
            get => _muted ? 0f : (float) Math.Sqrt(MediaPlayer.Volume) * 1.25f;

            set {
                if (_muted)
                    return;
                value *= 0.8f;
                MediaPlayer.Volume = value * value;
            }
        }

        public static void Init(ContentManager content) {
            _music["Death"] = content.Load<Song>("Music/Death");
            _music["Nexus"] = content.Load<Song>("Music/Nexus");
            _music["Overworld"] = content.Load<Song>("Music/Overworld");
            _music["Overworld-2"] = content.Load<Song>("Music/Overworld2");
            _music["Overworld-3"] = content.Load<Song>("Music/Overworld3");
            _music["SnowTavern"] = content.Load<Song>("Music/SnowTavern");
            _music["Danger"] = content.Load<Song>("Music/Danger");
            _music["Village"] = content.Load<Song>("Music/Village");
            _music["Menu"] = content.Load<Song>("Music/Menu");
            _music["DeckTheDominion"] = content.Load<Song>("Music/DeckTheDominion");
            _music["LacunaCombat"] = content.Load<Song>("Music/LacunaCombat");
            _music["FrigidHollow"] = content.Load<Song>("Music/FrigidHollow");
            _music["InitialContact"] = content.Load<Song>("Music/InitialContact");

            LoadSfx(SoundEffects.uiClick, "Sfx/uiClick");
            LoadSfx(SoundEffects.uiDungeonComplete, "Sfx/uiDungeonComplete");
            LoadSfx(SoundEffects.uiError, "Sfx/uiError");
            LoadSfx(SoundEffects.uiInventory, "Sfx/uiInventory");
            LoadSfx(SoundEffects.uiLevelUp, "Sfx/uiLevelUp");
            LoadSfx(SoundEffects.uiSplash, "Sfx/uiSplash");

            LoadSfx(SoundEffects.playerHit, "Sfx/playerHit");
            LoadSfx(SoundEffects.playerDeath, "Sfx/playerDeath");

            LoadSfx(SoundEffects.shootAxe, "Sfx/shootAxe");
            LoadSfx(SoundEffects.shootBow, "Sfx/shootBow");
            LoadSfx(SoundEffects.shootDagger, "Sfx/shootDagger");
            LoadSfx(SoundEffects.shootElement, "Sfx/shootElement");

            LoadSfx(SoundEffects.consumeGem, "Sfx/consumeGem");
            LoadSfx(SoundEffects.consumePotion, "Sfx/consumePotion");

            LoadSfx(SoundEffects.lootGeneric, "Sfx/lootGeneric");
            LoadSfx(SoundEffects.lootSoulbound, "Sfx/lootSoulbound");
            LoadSfx(SoundEffects.lootValuable, "Sfx/lootValuable");
            LoadSfx(SoundEffects.lootRare, "Sfx/lootRare");
            LoadSfx(SoundEffects.lootUnique, "Sfx/lootUnique");
            LoadSfx(SoundEffects.lootRelic, "Sfx/lootRelic");

            LoadSfx(SoundEffects.hitArachnid1, "Sfx/hitArachnid1");
            LoadSfx(SoundEffects.hitBeast1, "Sfx/hitBeast1");
            LoadSfx(SoundEffects.hitBird1, "Sfx/hitBird1");
            LoadSfx(SoundEffects.hitBlob1, "Sfx/hitBlob1");
            LoadSfx(SoundEffects.hitBush1, "Sfx/hitBush1");
            LoadSfx(SoundEffects.hitCrystal1, "Sfx/hitCrystal1");
            LoadSfx(SoundEffects.hitDragon1, "Sfx/hitDragon1");
            LoadSfx(SoundEffects.hitGoblin1, "Sfx/hitGoblin1");
            LoadSfx(SoundEffects.hitGremlin1, "Sfx/hitGremlin1");
            LoadSfx(SoundEffects.hitInsect1, "Sfx/hitInsect1");
            LoadSfx(SoundEffects.hitRock1, "Sfx/hitRock1");
            LoadSfx(SoundEffects.hitRodent1, "Sfx/hitRodent1");
            LoadSfx(SoundEffects.hitSlime1, "Sfx/hitSlime1");
            LoadSfx(SoundEffects.hitTree1, "Sfx/hitTree1");

            LoadSfx(SoundEffects.deathArachnid1, "Sfx/deathArachnid1");
            LoadSfx(SoundEffects.deathBeast1, "Sfx/deathBeast1");
            LoadSfx(SoundEffects.deathBird1, "Sfx/deathBird1");
            LoadSfx(SoundEffects.deathBlob1, "Sfx/deathBlob1");
            LoadSfx(SoundEffects.deathBush1, "Sfx/deathBush1");
            LoadSfx(SoundEffects.deathCrystal1, "Sfx/deathCrystal1");
            LoadSfx(SoundEffects.deathDragon1, "Sfx/deathDragon1");
            LoadSfx(SoundEffects.deathGoblin1, "Sfx/deathGoblin1");
            LoadSfx(SoundEffects.deathGremlin1, "Sfx/deathGremlin1");
            LoadSfx(SoundEffects.deathInsect1, "Sfx/deathInsect1");
            LoadSfx(SoundEffects.deathRock1, "Sfx/deathRock1");
            LoadSfx(SoundEffects.deathRodent1, "Sfx/deathRodent1");
            LoadSfx(SoundEffects.deathSlime1, "Sfx/deathSlime1");
            LoadSfx(SoundEffects.deathTree1, "Sfx/deathTree1");

            LoadSfx(SoundEffects.sfxEnchanted, "Sfx/sfxEnchanted");
            LoadSfx(SoundEffects.sfxEnchantedUnsheathed, "Sfx/sfxEnchantedUnsheathed");
            LoadSfx(SoundEffects.sfxFireSwoosh1, "Sfx/sfxFireSwoosh1");
            LoadSfx(SoundEffects.sfxFireSwoosh2, "Sfx/sfxFireSwoosh2");
            LoadSfx(SoundEffects.sfxFireSwoosh3, "Sfx/sfxFireSwoosh3");
            LoadSfx(SoundEffects.sfxFireSwoosh4, "Sfx/sfxFireSwoosh4");
            LoadSfx(SoundEffects.sfxFireSwoosh5, "Sfx/sfxFireSwoosh5");
            LoadSfx(SoundEffects.sfxFireSwoosh6, "Sfx/sfxFireSwoosh6");
            LoadSfx(SoundEffects.sfxFireSwoosh7, "Sfx/sfxFireSwoosh7");
            LoadSfx(SoundEffects.sfxHolySlash, "Sfx/sfxHolySlash");
            LoadSfx(SoundEffects.sfxUnsheathed, "Sfx/sfxUnsheathed");


            // Mute is applied before Volume, so a muted start only records the chosen volume and
            // leaves the player silent.
            Muted = Prefs.sound_mute;
            Volume = Prefs.LoadOption(Options.MusicVolume).GetValue<float>();
            SFXVolume = Prefs.LoadOption(Options.SFXVolume).GetValue<float>();
            WeaponSFXVolume = Prefs.LoadOption(Options.WeaponSFXVolume).GetValue<float>();
        }

        /// <summary>
        /// Already-loaded names are skipped, and maxCount caps how many copies may overlap. A
        /// failed load is logged and leaves the name absent, so PlaySfx ignores it.
        /// </summary>
        private static void LoadSfx(string name, int maxCount = 10) {
            if (_sfx.ContainsKey(name)) return;

            try {
                _sfx[name] = DarzaWindow.Content.Load<SoundEffect>(name);
                _sfxTimers[_sfx[name]] = new SFXTimerNode(maxCount);
            } catch {
                Logger.Log("SoundManager", "Failed to load sfx: " + name, ConsoleColor.Gray);
            }
        }

        /// <summary>
        /// Each asset is loaded and filed under the category with a cap of 20 overlapping copies.
        /// </summary>
        private static void LoadSfx(SoundEffects sfx, params string[] names) {
            foreach (var name in names) {
                if (_sfx.ContainsKey(name)) return;

                try {
                    // The category is recorded only after the asset loads, so a failed load leaves
                    // its name unlisted.
                    _sfx[name] = DarzaWindow.Content.Load<SoundEffect>(name);
                    _sfxTimers[_sfx[name]] = new SFXTimerNode(20);
                    if (_soundEffects.TryGetValue(sfx, out var sounds)) sounds.Add(name);
                    else sounds = new List<string> {name};
                    // The write-back is needed for a category's first name, whose new list
                    // otherwise exists only in the local variable.
                    _soundEffects[sfx] = sounds;
                } catch {
                    Logger.Log("SoundManager", "Failed to load sfx: " + name,
                        ConsoleColor.Gray);
                }
            }
        }

        /// <summary>
        /// Volume is scaled by SFXVolume, and the pitch argument is multiplied by a random offset.
        /// The call returns silently when muted or when no asset of the category loaded.
        /// </summary>
        public static void PlaySfx(SoundEffects sfx, float volumeMult = 1f, float pitch = 0f) {
            if (Muted) return;
            if (!_soundEffects.TryGetValue(sfx, out var sounds)) return;

            var pitchVarience = GetRandomPitch();
            var name = sounds[dRandom.Next(sounds.Count)];
            _sfx[name].Play(SFXVolume * volumeMult, pitch * pitchVarience, 0f);
        }

        /// <summary>
        /// The caller's volume is used unscaled, and a random offset is added to the pitch. The
        /// request is dropped while Max copies of this effect are still counting down.
        /// </summary>
        public static void PlaySfx(string name, float volume, float pitch = 0f) {
            if (!_sfx.TryGetValue(name, out var sfx)) return;

            var timer = _sfxTimers[sfx];
            if (timer.Timers.Count >= timer.Max)
                return;

            var pitchVarience = GetRandomPitch();
            sfx.Play(volume, pitch + pitchVarience, 0f);
            // The countdown lasts the effect's full duration, so the slot frees only when that
            // copy would have finished.
            _sfxTimers[sfx].Timers.Add(new SFXTimer((float) sfx.Duration.TotalSeconds));
        }

        private static void LoadObjectSfx(GameObjectData data) {
            foreach (var effect in data.SoundEffects)
            foreach (var sfx in effect.Effects)
                LoadSfx(sfx);
        }

        /// <summary>
        /// Loads every effect named by game objects, and by items whose Type is not -1, each with
        /// the default cap of 10.
        /// </summary>
        public static void LoadSfx(GameData data) {
            foreach (var obj in data.Objects.Values)
                LoadObjectSfx(obj);

            foreach (var obj in data.Items.Values)
                if (obj.Type != -1)
                    LoadObjectSfx(obj);

            Logger.Log("Sound Manager", $"Loaded {_sfx.Count} sfx", ConsoleColor.Gray);
        }

        /// <summary>
        /// The asset string is split on "|", and a trailing ":l" marks a looping song. For example,
        /// "Overworld:l | Danger" yields both songs and records "Overworld" as looping. Names
        /// missing from the song table are dropped, so an all-unknown list comes back empty.
        /// </summary>
        private static Song[] LoadSongs(string asset) {
            var songNames = asset.Split('|').Select(a => a.Trim());
            var songs = new List<Song>();
            foreach (var s in songNames) {
                var name = s;
                if (name.EndsWith(":l")) {
                    name = name[..^2];
                    SongsThatLoop.Add(name);
                }

                if (_music.TryGetValue(name, out var song))
                    songs.Add(song);
            }

            return songs.ToArray();
        }

        /// <summary>
        /// Lists compare element by element by reference, and lists of different lengths are
        /// unequal.
        /// </summary>
        private static bool SongListEquals(Song[] a, Song[] b) {
            if (a == null || b == null) if (a != null || b != null) return false;

            if (a.Length != b.Length) return false;

            for (var i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;

            return true;
        }

        public static void Play(string asset, bool fromMapInfo = true) {
            Logger.Log("Sound Manager", $"Now playing: {asset}, From Map Info: {fromMapInfo}", ConsoleColor.Gray);
            _stopped = false;
            var newList = LoadSongs(asset);
            if (newList.Length == 0) return;
            // Nothing changes when this list is already playing with no other list pending, or
            // when it is already the pending list.
            if (SongListEquals(_currentSongList, newList) && !SongListEquals(_nextSongList, newList) ||
                SongListEquals(_nextSongList, newList))
                return;

            // With music active, the new list is only queued; Update fades the current music out
            // before switching.
            if (_currentSongList != null) {
                _nextSongList = newList;
                return;
            }

            _currentSongList = newList;
            _currentSongIndex = 0;
            // Playback starts silent so that Update's fade-in raises it toward the chosen volume.
            InternalVolume = 0f;
            CurrentSong = newList[0].Name;
            MediaPlayer.Play(newList[0]);
        }

        public static void Stop() {
            Logger.Log("Sound Manager", "Music Player Stopped!", ConsoleColor.Gray);
            // The music is not halted here; Update fades it to zero first and then stops the
            // player.
            _stopped = true;
        }

        public static void Update(float elapsed) {
            foreach (var node in _sfxTimers.Values)
                for (var i = 0; i < node.Timers.Count; i++) {
                    var timer = node.Timers[i];
                    timer.LeftPlaying -= elapsed;
                    if (!(timer.LeftPlaying <= 0f)) continue;

                    node.Timers.Remove(timer);
                    i--;
                }

            var volume = InternalVolume;
            if (_stopped) {
                volume -= elapsed;
                // This test holds only once the volume reaches zero or below. At 0.3 it compares
                // 0.3 with 0.285 and fails; at -0.02 it compares -0.02 with -0.019 and passes.
                if (volume <= volume * 0.95) {
                    volume = 0f;
                    // After a stop, any queued list becomes current; with none queued the current
                    // list is null, so the end-of-track step later does nothing.
                    _currentSongList = _nextSongList;
                    _nextSongList = null;
                    _currentSongIndex = 0;
                    MediaPlayer.Stop();
                }

                InternalVolume = volume;
                return;
            }

            if (_nextSongList != null) {
                volume -= elapsed;
                // When the fade-out reaches zero, the queued list takes over from its first track.
                if (volume <= volume * 0.95) {
                    volume = 0f;
                    _currentSongList = _nextSongList;
                    _nextSongList = null;
                    _currentSongIndex = 0;
                    CurrentSong = _currentSongList[0].Name;
                    MediaPlayer.Play(_currentSongList[0]);
                }

                InternalVolume = volume;
            } else {
                if (volume < _volume) {
                    // The volume rises by a quarter unit per second of elapsed time. At 60 frames
                    // per second, each frame adds about 0.004.
                    volume = Math.Min(volume + elapsed / 4f, 1f);
                    InternalVolume = volume;
                }
            }

            // This is reached only when the music is not stopped. When the track ends, a looping
            // track replays; otherwise the index moves on and wraps, so index 2 of 3 becomes 0.
            if (MediaPlayer.State != MediaState.Stopped) return;

            if (_currentSongList != null) {
                if (!SongsThatLoop.Contains(_currentSongList[_currentSongIndex].Name))
                    _currentSongIndex = (_currentSongIndex + 1) % _currentSongList.Length;
                CurrentSong = _currentSongList[_currentSongIndex].Name;
                MediaPlayer.Play(_currentSongList[_currentSongIndex]);
            }
        }

        public static float GetRandomPitch() {
            // The random value is scaled by 0.06 and then 0.03 is subtracted, so a draw of 0.5
            // gives an offset of 0.
            return (float) (dRandom.NextDouble() * PitchVarience - PitchVarience / 2f);
        }

        /// <summary>
        /// Holds the overlap limit for one effect and the countdowns of copies started through the
        /// name-based PlaySfx.
        /// </summary>
        private class SFXTimerNode {
            public readonly int Max;
            public readonly List<SFXTimer> Timers;

            public SFXTimerNode(int max) {
                Timers = new List<SFXTimer>();
                Max = max;
            }
        }

        /// <summary>
        /// Holds the seconds left until one played copy ends. It is a class so that Update's
        /// decrement through a local variable changes the object stored in the list, not a copy.
        /// </summary>
        private class SFXTimer {
            public float LeftPlaying;

            public SFXTimer(float leftPlaying) {
                LeftPlaying = leftPlaying;
            }
        }
    }
}
