/*
 * Loads per-level numbers for each status effect from a JSON resource embedded in the running
 * assembly, then answers lookups by effect and level. Init fills a static table keyed by effect;
 * each key holds a list, because several JSON entries may name the same effect. GetValue searches
 * the player-side Data lists and GetValueEnemy the EnemyData lists. Init must run before any
 * lookup with a nonzero level, and calling it again appends a second copy of every entry.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleMex {
    public class StatusEffectValues {
        private static readonly Dictionary<StatusEffect, List<StatusEffectData>> Data = new Dictionary<StatusEffect, List<StatusEffectData>>();

        public class StatusEffectData {
            public StatusEffect Effect { get; set; }
            public List<EffectData> Data { get; set; }
            public List<EffectData> EnemyData { get; set; }
        }

        public class EffectData {
            public byte Level { get; set; }
            public float Value { get; set; }
        }

        public static void Init() {
            Logger.Log("StatusEffectValues", "Parsing values...", ConsoleColor.Gray);
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the assembly name followed by .StatusEffects.json.
            string resourceName = assembly.GetName().Name + ".StatusEffects.json";

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream)) {

                var list = JsonConvert.DeserializeObject<List<StatusEffectData>>(reader.ReadToEnd());
                if (list == null) throw new Exception("Failed to parse Status Effect Values.");

                foreach (var item in list) {
                    if (item.Data == null) throw new Exception("Failed to parse Status Effect Values.");
                    // An entry with no enemy values reuses its player values, in a new list that
                    // holds the same EffectData objects.
                    if (item.EnemyData == null) item.EnemyData = new List<EffectData>(item.Data);

                    if (!Data.TryGetValue(item.Effect, out List<StatusEffectData> l))
                        l = new List<StatusEffectData>();

                    l.Add(item);
                    Data[item.Effect] = l;
                }
                Logger.Log("StatusEffectValues", "Parsed successfully.", ConsoleColor.Gray);
            }
        }

        public static float GetValue(StatusEffect effect, byte level) {
            // Level 0 returns 0 without any lookup, even for an effect missing from the table.
            if (level == 0) return 0;
            if (!Data.ContainsKey(effect))
                throw new Exception("Tried to retrieve data for Status Effect that doesn't exist.");

            var values = Data[effect];
            EffectData value = null;

            // The break leaves only the inner loop. When several entries for the effect define the
            // same level, the last one wins.
            foreach (var element in values) {
                foreach (var x in element.Data) {
                    if (x.Level == level) {
                        value = x;
                        break;
                    }
                }
            }

            // A level that no entry for the effect defines throws; there is no fallback value.
            if (value == null)
                throw new Exception($"{effect} does not support values for Level: {level}");

            return value.Value;
        }

        /// <summary>
        /// Performs the same search as GetValue, over EnemyData, which Init fills whenever the JSON
        /// leaves it out.
        /// </summary>
        public static float GetValueEnemy(StatusEffect effect, byte level) {
            if (level == 0) return 0;
            if (!Data.ContainsKey(effect))
                throw new Exception("Tried to retrieve data for Status Effect that doesn't exist.");

            var values = Data[effect];
            EffectData value = null;

            foreach (var element in values) {
                foreach (var x in element.EnemyData) {
                    if (x.Level == level) {
                        value = x;
                        break;
                    }
                }
            }

            if (value == null)
                throw new Exception($"{effect} does not support values for Level: {level}");

            return value.Value;
        }
    }
}
