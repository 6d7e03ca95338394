/*
 * Holds a seat id and the facing rotation used at that seat.
 */
using UnityEngine;

namespace Hotfix
{
    public class BuildingSeat
    {
        public uint id;
        public Quaternion correctDirt;
    }
}
