/*
 * Serializable market description kept in Unity-serialized internal fields and read through
 * getters. When unset, id is 0, isDefined is false and name is empty.
 */
using System;
using UnityEngine;

namespace Sysavan.Services.Infrastructure
{
    [Serializable]
    public class MarketModule
    {
        [SerializeField]
        internal int id;
        [SerializeField]
        internal bool isDefined;
        [SerializeField]
        internal string name = "";

        public int GetId() => id;
        public string GetName() => name;
        public bool IsDefined() => isDefined;
    }
}
