/*
 * Holds two values of any two types, in public fields.
 */
using System;

namespace GOLib.ExtendType
{
    [Serializable]
    public class Pair<T1, T2>
    {
        public T1 d1;
        public T2 d2;

        /// <summary>
        /// Leaves both fields at their type defaults.
        /// </summary>
        public Pair()
        {
        }

        public Pair(T1 d1, T2 d2)
        {
            this.d1 = d1;
            this.d2 = d2;
        }
    }
}
