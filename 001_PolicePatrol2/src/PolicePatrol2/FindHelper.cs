/*
 * Searches the hierarchy below a Transform, depth first, for a child with a given name or for
 * components of type T. Each method tests a child and then searches that child's subtree before
 * moving to the next sibling, so the first hit is the one met earliest in that order. The starting
 * Transform itself is never tested.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2
{
    public static class FindHelper
    {
        /// <summary>
        /// Returns the first descendant whose name equals targetName exactly, or null if none
        /// matches; with children A (holding A1) and B, A1 is tested before B.
        /// </summary>
        public static Transform FindChild(Transform t, string targetName)
        {
            for (int i = 0; i < t.childCount; ++i)
            {
                Transform child = t.GetChild(i);

                if (child.name == targetName)
                {
                    return child;
                }
                else
                {
                    if (child.childCount > 0)
                    {
                        // The subtree result replaces child, so a null here means the loop moves
                        // on to the remaining siblings.
                        child = FindChild(child, targetName);
                    
                        if(child)
                        {
                            return child;   
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns default(T), which is null for reference types, when no descendant has a T.
        /// </summary>
        public static T FindChild<T>(Transform t)
        {
            for (int i = 0; i < t.childCount; ++i)
            {
                Transform child = t.GetChild(i);

                var result = t.GetChild(i).GetComponent<T>();
                
                if(result != null)
                {
                    return result;
                }
                else
                {
                    if (child.childCount > 0)
                    {
                        result = FindChild<T>(child);
                    
                        if(result != null)
                        {
                            return result;   
                        }
                    }
                }
            }

            return default(T);
        }

        public static T[] FindChilds<T>(Transform t)
        {
            List<T> list = new List<T>();
            
            // A Transform with no children gives null rather than an empty array, while a parent
            // whose subtree has no T gives an empty array.
            if (t.childCount == 0)
                return null;
            
            for (int i = 0; i < t.childCount; ++i)
            {
                Transform child = t.GetChild(i);

                // GetComponent takes at most one T from each child.
                var result = t.GetChild(i).GetComponent<T>();
                
                if(result != null)
                {
                    list.Add(result);
                }
                
                 if (child.childCount > 0)
                    {
                        var nestedResults = FindChilds<T>(child);

                        if (nestedResults != null && nestedResults.Length > 0)
                        {
                            for (int j = 0; j < nestedResults.Length; j++)
                            {
                                list.Add(nestedResults[j]);
                            }
                        }
                    }
            }
            
            return list.ToArray();
        }
    }
}
