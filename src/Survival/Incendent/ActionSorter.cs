/*
 * Orders actions so that those with Check false come before those with Check true; two actions
 * with the same Check value compare as equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using frame8.Logic.Misc.Other.Extensions;
using UnityEngine;

namespace Survival.Incendent
{
    public class ActionSorter : IComparer<Action>
    {
        public int Compare(Action x, Action y)
        {

            if (x.Check && !y.Check)
            {
                return 1;
            }

            if (!x.Check && y.Check)
            {
                return -1;
            }
            return 0;
        }

    }
}
