/*
 * Wraps UnityEngine.Random.Range. The int overloads exclude the upper bound, so IntRange passes
 * max + 1 to include it: IntRange(1, 6) draws from 1 to 6.
 */
namespace GOLib.Tool
{
    public static class RandomTool
    {
        // 0 <= result < max
        public static int Int(int max)
        {
            return UnityEngine.Random.Range(0, max);
        }

        // min <= result < max
        public static int Int(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        // min <= result <= max
        public static int IntRange(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        // 0 <= result < 1
        public static float Float()
        {
            return UnityEngine.Random.Range(0f, 1f);
        }
    }
}
