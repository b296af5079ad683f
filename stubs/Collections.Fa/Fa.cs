// Stand-in for the outside Persian shaping library `Collections.Fa` used by PersianTextFixHelper (not
// available here): joins letters into presentation forms and reverses for left-to-right display.
//
// faConvert takes Persian/Arabic text in logical (typed) order and gives it back the way the game's own
// pre-shaped string literals are stored: every letter replaced by its isolated/final/initial/medial
// presentation form (Arabic Presentation Forms-B, and Forms-A for پ چ ژ گ ک ی ۀ), lam + alef as one
// ligature, and each line reversed as a whole, words included, so that a left-to-right text box shows
// it right. Runs of Latin letters and numbers keep their inner order (e.g. "ماشین ۱۲" gives
// "۱۲ ﻦﯿﺷﺎﻣ"), brackets outside such runs are mirrored, and lines keep their order.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Collections
{
    public static class Fa
    {
        /// <summary>
        /// Shapes Persian/Arabic text and reverses each line into visual (left-to-right) order.
        /// </summary>
        public static string faConvert(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            string[] lines = s.Split('\n');
            StringBuilder result = new StringBuilder(s.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    result.Append('\n');
                }

                string line = lines[i];
                bool carriageReturn = line.EndsWith("\r");
                if (carriageReturn)
                {
                    line = line.Substring(0, line.Length - 1);
                }

                result.Append(ToVisualOrder(Shape(line)));
                if (carriageReturn)
                {
                    result.Append('\r');
                }
            }
            return result.ToString();
        }

        // ------------------------------------------------------------------------------------------
        // Letter forms
        // ------------------------------------------------------------------------------------------

        private enum Joining
        {
            None,        // joins neither side (hamza, spaces, digits, Latin, punctuation, ZWNJ ...)
            Right,       // joins only to the letter before it (ا د ذ ر ز ژ و آ ...)
            Dual,        // joins both sides
            Causing,     // tatweel and ZWJ: make their neighbours join, have no forms themselves
            Transparent  // diacritics: skipped when looking for neighbours
        }

        private const int Isolated = 0;
        private const int Final = 1;
        private const int Initial = 2;
        private const int Medial = 3;

        // Letter -> { isolated, final, initial, medial }; 0 where the letter has no such form.
        private static readonly Dictionary<char, char[]> Forms = new Dictionary<char, char[]>
        {
            { '\u0621', new[] { '\uFE80', '\0', '\0', '\0' } },             // ء
            { '\u0622', new[] { '\uFE81', '\uFE82', '\0', '\0' } },         // آ
            { '\u0623', new[] { '\uFE83', '\uFE84', '\0', '\0' } },         // أ
            { '\u0624', new[] { '\uFE85', '\uFE86', '\0', '\0' } },         // ؤ
            { '\u0625', new[] { '\uFE87', '\uFE88', '\0', '\0' } },         // إ
            { '\u0626', new[] { '\uFE89', '\uFE8A', '\uFE8B', '\uFE8C' } }, // ئ
            { '\u0627', new[] { '\uFE8D', '\uFE8E', '\0', '\0' } },         // ا
            { '\u0628', new[] { '\uFE8F', '\uFE90', '\uFE91', '\uFE92' } }, // ب
            { '\u0629', new[] { '\uFE93', '\uFE94', '\0', '\0' } },         // ة
            { '\u062A', new[] { '\uFE95', '\uFE96', '\uFE97', '\uFE98' } }, // ت
            { '\u062B', new[] { '\uFE99', '\uFE9A', '\uFE9B', '\uFE9C' } }, // ث
            { '\u062C', new[] { '\uFE9D', '\uFE9E', '\uFE9F', '\uFEA0' } }, // ج
            { '\u062D', new[] { '\uFEA1', '\uFEA2', '\uFEA3', '\uFEA4' } }, // ح
            { '\u062E', new[] { '\uFEA5', '\uFEA6', '\uFEA7', '\uFEA8' } }, // خ
            { '\u062F', new[] { '\uFEA9', '\uFEAA', '\0', '\0' } },         // د
            { '\u0630', new[] { '\uFEAB', '\uFEAC', '\0', '\0' } },         // ذ
            { '\u0631', new[] { '\uFEAD', '\uFEAE', '\0', '\0' } },         // ر
            { '\u0632', new[] { '\uFEAF', '\uFEB0', '\0', '\0' } },         // ز
            { '\u0633', new[] { '\uFEB1', '\uFEB2', '\uFEB3', '\uFEB4' } }, // س
            { '\u0634', new[] { '\uFEB5', '\uFEB6', '\uFEB7', '\uFEB8' } }, // ش
            { '\u0635', new[] { '\uFEB9', '\uFEBA', '\uFEBB', '\uFEBC' } }, // ص
            { '\u0636', new[] { '\uFEBD', '\uFEBE', '\uFEBF', '\uFEC0' } }, // ض
            { '\u0637', new[] { '\uFEC1', '\uFEC2', '\uFEC3', '\uFEC4' } }, // ط
            { '\u0638', new[] { '\uFEC5', '\uFEC6', '\uFEC7', '\uFEC8' } }, // ظ
            { '\u0639', new[] { '\uFEC9', '\uFECA', '\uFECB', '\uFECC' } }, // ع
            { '\u063A', new[] { '\uFECD', '\uFECE', '\uFECF', '\uFED0' } }, // غ
            { '\u0641', new[] { '\uFED1', '\uFED2', '\uFED3', '\uFED4' } }, // ف
            { '\u0642', new[] { '\uFED5', '\uFED6', '\uFED7', '\uFED8' } }, // ق
            { '\u0643', new[] { '\uFED9', '\uFEDA', '\uFEDB', '\uFEDC' } }, // ك (Arabic kaf)
            { '\u0644', new[] { '\uFEDD', '\uFEDE', '\uFEDF', '\uFEE0' } }, // ل
            { '\u0645', new[] { '\uFEE1', '\uFEE2', '\uFEE3', '\uFEE4' } }, // م
            { '\u0646', new[] { '\uFEE5', '\uFEE6', '\uFEE7', '\uFEE8' } }, // ن
            { '\u0647', new[] { '\uFEE9', '\uFEEA', '\uFEEB', '\uFEEC' } }, // ه
            { '\u0648', new[] { '\uFEED', '\uFEEE', '\0', '\0' } },         // و
            { '\u0649', new[] { '\uFEEF', '\uFEF0', '\0', '\0' } },         // ى
            { '\u064A', new[] { '\uFEF1', '\uFEF2', '\uFEF3', '\uFEF4' } }, // ي (Arabic yeh)
            { '\u0671', new[] { '\uFB50', '\uFB51', '\0', '\0' } },         // ٱ
            { '\u067E', new[] { '\uFB56', '\uFB57', '\uFB58', '\uFB59' } }, // پ
            { '\u0686', new[] { '\uFB7A', '\uFB7B', '\uFB7C', '\uFB7D' } }, // چ
            { '\u0698', new[] { '\uFB8A', '\uFB8B', '\0', '\0' } },         // ژ
            { '\u06A9', new[] { '\uFB8E', '\uFB8F', '\uFB90', '\uFB91' } }, // ک (Persian keheh)
            { '\u06AF', new[] { '\uFB92', '\uFB93', '\uFB94', '\uFB95' } }, // گ
            { '\u06BE', new[] { '\uFBAA', '\uFBAB', '\uFBAC', '\uFBAD' } }, // ھ
            { '\u06C0', new[] { '\uFBA4', '\uFBA5', '\0', '\0' } },         // ۀ
            { '\u06CC', new[] { '\uFBFC', '\uFBFD', '\uFBFE', '\uFBFF' } }, // ی (Persian yeh)
        };

        // Alef that follows a lam -> { isolated, final } lam-alef ligature.
        private static readonly Dictionary<char, char[]> LamAlef = new Dictionary<char, char[]>
        {
            { '\u0622', new[] { '\uFEF5', '\uFEF6' } }, // لآ
            { '\u0623', new[] { '\uFEF7', '\uFEF8' } }, // لأ
            { '\u0625', new[] { '\uFEF9', '\uFEFA' } }, // لإ
            { '\u0627', new[] { '\uFEFB', '\uFEFC' } }, // لا
        };

        private const char Lam = '\u0644';

        private static Joining JoiningOf(char c)
        {
            char[] forms;
            if (Forms.TryGetValue(c, out forms))
            {
                if (forms[Initial] != '\0')
                {
                    return Joining.Dual;
                }
                return forms[Final] != '\0' ? Joining.Right : Joining.None;
            }
            if (c == '\u0640' || c == '\u200D')
            {
                return Joining.Causing;
            }
            if (IsArabicMark(c))
            {
                return Joining.Transparent;
            }
            return Joining.None;
        }

        private static bool IsArabicMark(char c)
        {
            return (c >= '\u0610' && c <= '\u061A')
                || (c >= '\u064B' && c <= '\u065F')
                || c == '\u0670'
                || (c >= '\u06D6' && c <= '\u06DC')
                || (c >= '\u06DF' && c <= '\u06E4')
                || c == '\u06E7' || c == '\u06E8'
                || (c >= '\u06EA' && c <= '\u06ED');
        }

        private static bool JoinsOnLeft(Joining j)
        {
            return j == Joining.Dual || j == Joining.Causing;
        }

        private static bool JoinsOnRight(Joining j)
        {
            return j == Joining.Dual || j == Joining.Right || j == Joining.Causing;
        }

        // Index of the nearest non-diacritic character before/after i, or -1.
        private static int Neighbour(string s, int i, int step)
        {
            for (int k = i + step; k >= 0 && k < s.Length; k += step)
            {
                if (JoiningOf(s[k]) != Joining.Transparent)
                {
                    return k;
                }
            }
            return -1;
        }

        // Replaces letters (still in logical order) by their contextual presentation forms.
        private static string Shape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                char[] forms;
                if (!Forms.TryGetValue(c, out forms))
                {
                    sb.Append(c);
                    continue;
                }

                Joining own = JoiningOf(c);
                int prev = Neighbour(s, i, -1);
                bool joinsPrev = own != Joining.None && prev >= 0 && JoinsOnLeft(JoiningOf(s[prev]));
                int next = Neighbour(s, i, +1);

                char[] ligature;
                if (c == Lam && next >= 0 && LamAlef.TryGetValue(s[next], out ligature))
                {
                    sb.Append(joinsPrev ? ligature[1] : ligature[0]);
                    // Diacritics written between the lam and the alef stay with the ligature.
                    sb.Append(s, i + 1, next - i - 1);
                    i = next;
                    continue;
                }

                bool joinsNext = own == Joining.Dual && next >= 0 && JoinsOnRight(JoiningOf(s[next]));
                int form;
                if (joinsPrev && joinsNext)
                {
                    form = Medial;
                }
                else if (joinsPrev)
                {
                    form = Final;
                }
                else if (joinsNext)
                {
                    form = Initial;
                }
                else
                {
                    form = Isolated;
                }
                sb.Append(forms[form] != '\0' ? forms[form] : forms[Isolated]);
            }
            return sb.ToString();
        }

        // ------------------------------------------------------------------------------------------
        // Visual order
        // ------------------------------------------------------------------------------------------

        // A simplified take on the Unicode bidi rules for one right-to-left line.
        private enum Direction
        {
            RightToLeft,  // Arabic/Persian letters (base or presentation forms), Hebrew
            LeftToRight,  // Latin and other letters
            Number,       // ASCII, Arabic-Indic and Persian digits
            Separator,    // . , : / + - and the Arabic decimal/thousands separators, between digits
            Terminator,   // % and ٪ next to a number
            Neutral       // spaces and other punctuation
        }

        // One character with the combining marks that follow it (or a surrogate pair).
        private struct Cluster
        {
            public string Text;
            public Direction Type;
        }

        private static Direction DirectionOf(string text)
        {
            char c = text[0];
            if ((c >= '\u0590' && c <= '\u05FF') || (c >= '\u0600' && c <= '\u08FF')
                || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFC'))
            {
                if ((c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9'))
                {
                    return Direction.Number;
                }
                if (c == '\u066B' || c == '\u066C' || c == '\u060C')
                {
                    return c == '\u060C' ? Direction.Neutral : Direction.Separator;
                }
                if (c == '\u066A')
                {
                    return Direction.Terminator;
                }
                if (c == '\u061F' || c == '\u061B' || c == '\u06D4')
                {
                    return Direction.Neutral;
                }
                return Direction.RightToLeft;
            }
            if (c >= '0' && c <= '9')
            {
                return Direction.Number;
            }
            if (c == '.' || c == ',' || c == ':' || c == '/' || c == '+' || c == '-')
            {
                return Direction.Separator;
            }
            if (c == '%')
            {
                return Direction.Terminator;
            }
            if (char.IsLetter(text, 0))
            {
                return Direction.LeftToRight;
            }
            return Direction.Neutral;
        }

        private static bool IsCombining(char c)
        {
            UnicodeCategory cat = CharUnicodeInfo.GetUnicodeCategory(c);
            return cat == UnicodeCategory.NonSpacingMark
                || cat == UnicodeCategory.SpacingCombiningMark
                || cat == UnicodeCategory.EnclosingMark;
        }

        private static List<Cluster> SplitClusters(string s)
        {
            List<Cluster> clusters = new List<Cluster>();
            int i = 0;
            while (i < s.Length)
            {
                int start = i;
                i += (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) ? 2 : 1;
                while (i < s.Length && IsCombining(s[i]))
                {
                    i++;
                }
                string text = s.Substring(start, i - start);
                Cluster cluster = new Cluster();
                cluster.Text = text;
                cluster.Type = IsCombining(text[0]) ? Direction.Neutral : DirectionOf(text);
                clusters.Add(cluster);
            }
            return clusters;
        }

        private static void ResolveNumbers(List<Cluster> c)
        {
            // A single separator between two digits belongs to the number (12:30, 3.5, 1,000).
            for (int i = 1; i + 1 < c.Count; i++)
            {
                if (c[i].Type == Direction.Separator && c[i - 1].Type == Direction.Number
                    && c[i + 1].Type == Direction.Number)
                {
                    SetType(c, i, Direction.Number);
                }
            }

            // Percent signs next to a number belong to it.
            for (int i = 0; i < c.Count; i++)
            {
                if (c[i].Type != Direction.Terminator)
                {
                    continue;
                }
                int end = i;
                while (end < c.Count && c[end].Type == Direction.Terminator)
                {
                    end++;
                }
                bool nearNumber = (i > 0 && c[i - 1].Type == Direction.Number)
                    || (end < c.Count && c[end].Type == Direction.Number);
                for (int k = i; k < end; k++)
                {
                    SetType(c, k, nearNumber ? Direction.Number : Direction.Neutral);
                }
                i = end - 1;
            }

            // Separators that were not inside a number are plain punctuation.
            for (int i = 0; i < c.Count; i++)
            {
                if (c[i].Type == Direction.Separator)
                {
                    SetType(c, i, Direction.Neutral);
                }
            }

            // A number that follows Latin text is part of that Latin text ("Level 2").
            Direction lastStrong = Direction.RightToLeft;
            for (int i = 0; i < c.Count; i++)
            {
                if (c[i].Type == Direction.RightToLeft || c[i].Type == Direction.LeftToRight)
                {
                    lastStrong = c[i].Type;
                }
                else if (c[i].Type == Direction.Number && lastStrong == Direction.LeftToRight)
                {
                    SetType(c, i, Direction.LeftToRight);
                }
            }
        }

        private static void SetType(List<Cluster> c, int i, Direction type)
        {
            Cluster cluster = c[i];
            cluster.Type = type;
            c[i] = cluster;
        }

        // True for clusters that keep their left-to-right order inside the reversed line.
        private static bool[] ResolveLevels(List<Cluster> c)
        {
            bool[] ltr = new bool[c.Count];
            for (int i = 0; i < c.Count; i++)
            {
                ltr[i] = c[i].Type == Direction.LeftToRight || c[i].Type == Direction.Number;
            }

            // Neutrals take the direction of their surroundings only when Latin text is on both
            // sides; otherwise (line ends, Persian or numbers around) they go with the line, right to left.
            int j = 0;
            while (j < c.Count)
            {
                if (c[j].Type != Direction.Neutral)
                {
                    j++;
                    continue;
                }
                int end = j;
                while (end < c.Count && c[end].Type == Direction.Neutral)
                {
                    end++;
                }
                bool latinBefore = j > 0 && c[j - 1].Type == Direction.LeftToRight;
                bool latinAfter = end < c.Count && c[end].Type == Direction.LeftToRight;
                if (latinBefore && latinAfter)
                {
                    for (int k = j; k < end; k++)
                    {
                        ltr[k] = true;
                    }
                }
                j = end;
            }
            return ltr;
        }

        private static string Mirror(string text)
        {
            if (text.Length != 1)
            {
                return text;
            }
            switch (text[0])
            {
                case '(': return ")";
                case ')': return "(";
                case '[': return "]";
                case ']': return "[";
                case '{': return "}";
                case '}': return "{";
                case '<': return ">";
                case '>': return "<";
                case '\u00AB': return "\u00BB";
                case '\u00BB': return "\u00AB";
                default: return text;
            }
        }

        // Reverses one shaped line; left-to-right runs keep their inner order.
        private static string ToVisualOrder(string line)
        {
            List<Cluster> clusters = SplitClusters(line);
            ResolveNumbers(clusters);
            bool[] ltr = ResolveLevels(clusters);

            StringBuilder sb = new StringBuilder(line.Length);
            int i = clusters.Count - 1;
            while (i >= 0)
            {
                if (!ltr[i])
                {
                    sb.Append(Mirror(clusters[i].Text));
                    i--;
                    continue;
                }
                int start = i;
                while (start > 0 && ltr[start - 1])
                {
                    start--;
                }
                for (int k = start; k <= i; k++)
                {
                    sb.Append(clusters[k].Text);
                }
                i = start - 1;
            }
            return sb.ToString();
        }
    }
}
