using System;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// Text conversion, and arithmetic on durations held as DateTime values counted from
    /// DateTime.MinValue (a span of 90 minutes is 0001-01-01 01:30:00).
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// Fields are written without padding, in the order year, month, day, hour, minute, second,
        /// e.g. 2024-03-05 07:08:09 gives "2024|3|5|7|8|9".
        /// </summary>
        public static string GetString(DateTime time)
        {
            return time.Year + "|" + time.Month + "|" + time.Day + "|" + time.Hour + "|" + time.Minute + "|" +
                   time.Second;
        }

        /// <summary>
        /// Expects exactly the GetString layout; any of the first five separators missing makes the
        /// index negative and Substring throws.
        /// </summary>
        public static DateTime Parse(string time)
        {
            int left = 0;
            int right = 0;

            Debug.Log("Time : " + time);
            
            right = time.IndexOf('|', left);
            Debug.Log(time.Substring(left, right - left));
            int year = int.Parse(time.Substring(left, right - left));

            left = right + 1;
            right = time.IndexOf('|', left);
            Debug.Log(time.Substring(left, right - left));
            int month = int.Parse(time.Substring(left, right - left));

            left = right + 1;
            right = time.IndexOf('|', left);
            Debug.Log(time.Substring(left, right - left));
            int day = int.Parse(time.Substring(left, right - left));

            left = right + 1;
            right = time.IndexOf('|', left);
            Debug.Log(time.Substring(left, right - left));
            int hour = int.Parse(time.Substring(left, right - left));

            left = right + 1;
            right = time.IndexOf('|', left);
            Debug.Log(time.Substring(left, right - left));
            int minute = int.Parse(time.Substring(left, right - left));
            
            left = right + 1;
            right = time.IndexOf('|', left);
            // The last field has no trailing separator, so it runs to the end of the string.
            if (right < 0)
                right = time.Length;
            Debug.Log(time.Substring(left, right - left));
            int second = int.Parse(time.Substring(left, right - left));

            left = right;

            return new DateTime(year, month, day, hour, minute, second);
        }

        public static DateTime Span(DateTime a, DateTime b)
        {
            // Works on ticks, so the fields carry; a negative result (Mines with a later b) or one
            // past year 9999 makes the DateTime constructor throw, here and in the methods below.
            return new DateTime(Math.Abs(a.Ticks - b.Ticks));
        }
        
        public static DateTime Mines(DateTime a, DateTime b)
        {
            return new DateTime(a.Ticks - b.Ticks);
        }
        
        public static DateTime Plus(DateTime a, DateTime b)
        {
            return new DateTime(a.Ticks + b.Ticks);
        }
        
        public static DateTime Multiply(DateTime a, int multiply)
        {
            return new DateTime(a.Ticks*multiply);
        }

        public static DateTime Devide(DateTime a, int divisor)
        {
            // A divisor of zero throws a division error before any DateTime is built.
            return new DateTime(a.Ticks/divisor);
        }

        
    }
}
