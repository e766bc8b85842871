/*
 * Holds two integer bounds; nothing here keeps min below max.
 */
using System;

namespace GOLib.ExtendType
{
    [Serializable]
    public struct IntRange
    {
        public int min;
        public int max;
    }
}
