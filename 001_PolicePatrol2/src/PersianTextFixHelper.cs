/*
 * Prepares Persian text for display by converting it with Collections.Fa.faConvert, splitting on
 * whitespace and emitting words in rows of at most wordsNumInRow words, joined by newlines.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class PersianTextFixHelper
{
    /// <summary>
    /// Fix Persian Text for show word from right to left.
    /// </summary>
    public static string GetStringFixed(string str, int wordsNumInRow = 5)
    {
        string retstr = "";
        str = str.Replace('ي', 'ی');   // fixing Arabi Codes
        string[] s = Regex.Split(Collections.Fa.faConvert(str), @"[\s]");
        List<string> lst = new List<string>(), st = new List<string>();
        int i = 0;
        // Walks the words from last to first and reverses each full chunk back. For w0..w4 with a
        // row size of 2, this gives "w3 w4 ", "w1 w2 ", "w0 ": rows begin with the end of the
        // text, while words inside a row keep their order.
        for (int j = s.Length - 1; j >= 0; j--)
        {
            // Each word keeps a trailing space, including the last word of each row.
            lst.Add(s[j] + " ");
            i++;
            if (lst.Count == wordsNumInRow)
            {
                i = 0;
                for (int k = (lst.Count - 1); k >= 0; k--)
                {
                    retstr += lst[k];
                }
                lst.Clear();
                st.Add(retstr);
                retstr = "";
            }
        }

        // Flushes the last, shorter row, which holds the first words of the input.
        if (lst.Count != 0)
        {
            for (int k = (lst.Count - 1); k >= 0; k--)
            {
                retstr += lst[k];
            }
            lst.Clear();
            st.Add(retstr);
            retstr = "";
        }

        while (st.Count > 0)
        {
            // Adds a newline only between rows, so the result does not end with one.
            retstr += st[0] + ((st.Count > 1) ? System.Environment.NewLine : "");
            st.RemoveAt(0);
        }
        return retstr;
    }

    /// <summary>
    /// Extension method.
    /// Fix Persian Text for show word from right to left.
    /// </summary>
    public static string ToPersian(this string str, int wordsNumInRow = 50)
    {
        return GetStringFixed(str, wordsNumInRow);
    }
}
