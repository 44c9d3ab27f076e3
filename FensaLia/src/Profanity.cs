using System;
using System.Collections.Generic;
using System.Text;

namespace FensaLia
{
    /// <summary>
    /// Chat censor: every word (run of letters) that is a listed swear word, or one with a plain
    /// ending (s, es, ed, er, ers, ing), is replaced by as many asterisks. Case is ignored; the
    /// rest of the text is kept as it is.
    /// </summary>
    public static class Profanity
    {
        private static readonly HashSet<string> Words = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "arse", "arsehole", "ass", "asshole", "bastard", "bitch", "bollocks", "bullshit", "cock",
            "crap", "cunt", "damn", "dick", "dickhead", "dildo", "fag", "faggot", "fuck", "motherfucker",
            "nigga", "nigger", "piss", "prick", "pussy", "retard", "shit", "slut", "twat", "wank",
            "wanker", "whore"
        };

        private static readonly string[] Endings = { "s", "es", "ed", "er", "ers", "ing" };

        public static string Censor(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var result = new StringBuilder(text.Length);
            var i = 0;
            while (i < text.Length)
            {
                if (!char.IsLetter(text[i]))
                {
                    result.Append(text[i]);
                    i++;
                    continue;
                }

                var start = i;
                while (i < text.Length && char.IsLetter(text[i]))
                    i++;

                var word = text.Substring(start, i - start);
                if (IsProfane(word))
                    result.Append('*', word.Length);
                else
                    result.Append(word);
            }

            return result.ToString();
        }

        private static bool IsProfane(string word)
        {
            if (Words.Contains(word))
                return true;

            foreach (var ending in Endings)
            {
                if (word.Length > ending.Length &&
                    word.EndsWith(ending, StringComparison.OrdinalIgnoreCase) &&
                    Words.Contains(word.Substring(0, word.Length - ending.Length)))
                    return true;
            }

            return false;
        }
    }
}
