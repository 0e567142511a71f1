/*
 * Pairs a sense type with a float level as serializable data. SenseManager is a component with no
 * members.
 */
using System;
using NTC.Global.Cache;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project.Scripts.Sense
{
    [Serializable]
    public class SenseData
    {
        public SenseType type;
        public float level;
    }
    
    public class SenseManager : MonoBehaviour
    {
        
    }
}
