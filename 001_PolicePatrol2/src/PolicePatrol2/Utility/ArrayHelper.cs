/*
 * Static array helpers: a random reordering of an array, plus extension methods that resize,
 * append to or filter an array. Each builds and returns a new array instead of altering the one
 * passed in, so callers must keep the return value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using PolicePatrol2;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static UnityEngine.UI.Image;
using UnityEngine.UI;
using static UnityEngine.ParticleSystem;

namespace PolicePatrol2.Utility
{
    public static class ArrayHelper
    {
        /// <summary>
        /// Fills each output slot by drawing random indices and retrying until it finds one not yet
        /// used, so every element appears exactly once. Retries grow as the array fills, and empty
        /// input yields an empty array.
        /// </summary>
        public static T[] GetUnSortArray<T>(T[] myArray)
        {

            T[] shuffled = new T[myArray.Length];
            int rIndex = -1;
            bool[] used = new bool[myArray.Length];

            for (int i = 0; i < myArray.Length; i++)
            {

                rIndex = -1;

                while (rIndex == -1)
                {

                    // The integer overload excludes the upper bound, so indices fall in
                    // 0..Length-1.
                    rIndex = UnityEngine.Random.Range(0, myArray.Length);

                    if (used[rIndex])
                    {

                        rIndex = -1;
                    }
                }

                used[rIndex] = true;
                shuffled[i] = myArray[rIndex];

            }
            return shuffled;
        }

        /// <summary>
        /// Null or empty input gives a fresh array of newLength default values.
        /// </summary>
        public static T[] GetChangeSizeArray<T>(this T[] myArray, int newLength)
        {

            if (myArray == null)
            {

                myArray = new T[newLength];
                return myArray;
            }
            else if (myArray.Length == 0)
            {

                myArray = new T[newLength];
                return myArray;
            }

            List<T> valueList = new List<T>();

            for (int i = 0; i < myArray.Length; i++)
            {

                valueList.Add(myArray[i]);
            }

            myArray = new T[newLength];

            // Only the shorter length is copied: 5 elements resized to 3 keeps the first three,
            // while 3 resized to 5 leaves slots 3 and 4 at default.
            if (myArray.Length < valueList.Count)
            {

                for (int i = 0; i < myArray.Length; i++)
                {

                    myArray[i] = valueList[i];
                }

            }
            else
            {

                for (int i = 0; i < valueList.Count; i++)
                {

                    myArray[i] = valueList[i];
                }
            }

            return myArray;
        }

        /// <summary>
        /// Appends at the end; null or empty input becomes a one-element array.
        /// </summary>
        public static T[] AddItem<T>(this T[] myArray, T newItem)
        {

            if (myArray == null)
            {

                myArray = new T[1];
                myArray[0] = newItem;
                return myArray;

            }
            else if (myArray.Length == 0)
            {

                myArray = new T[1];
                myArray[0] = newItem;
                return myArray;
            }

            List<T> itemList = new List<T>();

            for (int i = 0; i < myArray.Length; i++)
            {

                itemList.Add(myArray[i]);
            }

            itemList.Add(newItem);

            return itemList.ToArray() ;
        }

        /// <summary>
        /// Null or empty input is returned as is, the same instance, not a copy.
        /// </summary>
        public static T[] RemoveItem<T>(this T[] myArray, T item)
            where T : class
        {

            if (myArray == null)
            {

                return myArray;

            }
            else if (myArray.Length == 0)
            {

                return myArray;
            }

            List<T> valueList = new List<T>();

            for (int i = 0; i < myArray.Length; i++)
            {

                // With T limited to classes, != compares references, so every slot holding that
                // exact instance is dropped, not merely equal values.
                if (myArray[i] != item)
                {

                    valueList.Add(myArray[i]);
                }
            }

            return valueList.ToArray();
        }

    }
}
