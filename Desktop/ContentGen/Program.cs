/*
 * Reads Placeholders.txt line by line and turns each keyword line into generated content under the
 * output folder. Sounds and songs are written as soon as their line is read. An effect and the
 * atlas are built up over several lines and written later: an effect when the next effect line
 * starts or the file ends, and the atlas only after the last line, so it packs every font it was
 * given. A line that cannot be read, or that needs a missing earlier line, stops the run with an
 * error.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentGen
{
    /// <summary>
    /// Writes the desktop start's placeholder content that mgcb can't build here, as listed in
    /// Placeholders.txt: effects (GLSL kept in Shaders/), the UI atlas with the two bitmap fonts,
    /// silent sound effects and silent songs.
    /// Usage: ContentGen SOURCE_DIR OUTPUT_DIR FONT_DIR
    /// </summary>
    public static class Program
    {
        private const int SoundSampleRate = 22050;
        private const int SoundMilliseconds = 100;

        public static int Main(string[] args)
        {
            // Exit codes are 2 for wrong usage, 1 for a reported I/O or data error and 0 on
            // success.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: ContentGen SOURCE_DIR OUTPUT_DIR FONT_DIR");
                return 2;
            }

            var sourceDir = args[0];
            var outputDir = args[1];
            var fontDir = args[2];

            try
            {
                Generate(sourceDir, outputDir, fontDir);
                return 0;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                // Only I/O, data and access errors become a message; any other exception
                // propagates out of Main.
                Console.Error.WriteLine($"ContentGen: error: {e.Message}");
                return 1;
            }
        }

        private static void Generate(string sourceDir, string outputDir, string fontDir)
        {
            var shaderDir = Path.Combine(sourceDir, "Shaders");
            // Parser state is the latest atlas, the effect being built, the pass list of the
            // latest technique, and the song file and length from the last songfile line.
            FontAtlas atlas = null;
            EffectDesc effect = null;
            List<(string, string, string)> passes = null;
            string songFile = null;
            var songMilliseconds = 0;

            void FinishEffect()
            {
                // Writes the effect being built, if there is one, and clears it so a second call
                // does nothing. It runs before each new effect and once after the last line.
                if (effect != null)
                    EffectWriter.Write(effect, shaderDir, Path.Combine(outputDir, effect.Asset + ".xnb"));
                effect = null;
            }

            var lineNumber = 0;
            foreach (var rawLine in File.ReadAllLines(Path.Combine(sourceDir, "Placeholders.txt")))
            {
                lineNumber++;
                var line = rawLine;
                // Text after '#' is a comment. Splitting with a null separator breaks on any
                // whitespace and drops empty words, so blank and comment-only lines are skipped.
                var comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                // Keyword and word count are matched together, so a known keyword with the wrong
                // number of words falls to the error below. For example, "sound Sounds/Click"
                // writes Sounds/Click.xnb, but a bare "sound" is rejected.
                switch (words[0], words.Length)
                {
                    case ("atlas", 4):
                        // A later atlas line replaces the earlier one, and only the last atlas is
                        // written.
                        atlas = new FontAtlas(words[1], int.Parse(words[2]), int.Parse(words[3]));
                        break;
                    case ("white", 5):
                        Need(atlas, lineNumber).AddWhite(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4]));
                        break;
                    case ("font", 4):
                        // Font files are looked up by name in the font folder, and a missing one
                        // stops the run.
                        var fontFile = Path.Combine(fontDir, words[2]);
                        if (!File.Exists(fontFile))
                            throw new IOException($"{fontFile} is missing (Debian package fonts-dejavu-core).");
                        Need(atlas, lineNumber).AddFont(words[1], fontFile, int.Parse(words[3]));
                        break;
                    case ("sound", 2):
                        WriteSilentSound(Path.Combine(outputDir, words[1] + ".xnb"));
                        break;
                    case ("songfile", 3):
                        // Applies to every song line after it, until the next songfile line.
                        songFile = words[1];
                        songMilliseconds = int.Parse(words[2]);
                        break;
                    case ("song", 2):
                        WriteSong(sourceDir, outputDir, words[1], Need(songFile, lineNumber), songMilliseconds);
                        break;
                    case ("effect", 2):
                        FinishEffect();
                        effect = new EffectDesc { Asset = words[1] };
                        break;
                    case ("param", 3):
                        Need(effect, lineNumber).Parameters.Add((words[1], words[2]));
                        break;
                    case ("technique", 2):
                        // Pass lines are added to this list, that is, to the most recent
                        // technique.
                        passes = new List<(string, string, string)>();
                        Need(effect, lineNumber).Techniques.Add((words[1], passes));
                        break;
                    case ("pass", 4):
                        Need(passes, lineNumber).Add((words[1], words[2], words[3]));
                        break;
                    default:
                        throw new InvalidDataException($"Placeholders.txt line {lineNumber}: cannot read \"{rawLine.Trim()}\".");
                }
            }

            FinishEffect();
            // Written last, after every font and white line has been added.
            atlas?.Write(outputDir);
        }

        private static T Need<T>(T value, int lineNumber) where T : class
        {
            // Null means the line came before the atlas, effect, technique or songfile line it
            // belongs to.
            return value ?? throw new InvalidDataException($"Placeholders.txt line {lineNumber}: needs an earlier line it belongs to.");
        }

        /// <summary>
        /// 16-bit mono PCM silence: the WAVEFORMATEX header, the samples, the loop (whole sound)
        /// and the duration in milliseconds.
        /// </summary>
        private static void WriteSilentSound(string path)
        {
            // 22050 samples per second for 100 ms gives 2205 samples, which is 4410 bytes of
            // zeros.
            var samples = SoundSampleRate * SoundMilliseconds / 1000;
            Xnb.Write(path, new[] { Xnb.SoundEffectReader }, w =>
            {
                // 18 is the header size. After it come PCM tag 1, one channel, the rate, 44100
                // bytes per second, 2-byte blocks, 16 bits and no extra bytes.
                w.Write(18);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(SoundSampleRate);
                w.Write(SoundSampleRate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write((short)0);
                w.Write(samples * 2);
                w.Write(new byte[samples * 2]);
                // The loop starts at sample 0 and spans all 2205 samples.
                w.Write(0);
                w.Write(samples);
                w.Write(SoundMilliseconds);
            });
        }

        /// <summary>
        /// A song XNB names its Ogg Vorbis file relative to itself; every song shares one silent
        /// file, copied next to them.
        /// </summary>
        private static void WriteSong(string sourceDir, string outputDir, string asset, string songFile, int milliseconds)
        {
            var songDir = Path.GetDirectoryName(asset) ?? "";
            // The song file goes into the asset's own folder, so the bare file name written in the
            // XNB resolves next to it; an existing copy is overwritten.
            var target = Path.Combine(outputDir, songDir, Path.GetFileName(songFile));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(Path.Combine(sourceDir, songFile), target, true);

            Xnb.Write(Path.Combine(outputDir, asset + ".xnb"), new[] { Xnb.SongReader, Xnb.Int32Reader }, w =>
            {
                w.Write(Path.GetFileName(songFile));
                // 2 is Int32Reader's index in the reader list (1) plus one, which marks the nested
                // duration value that follows.
                w.Write7BitEncodedInt(2);
                w.Write(milliseconds);
            });
        }
    }
}
