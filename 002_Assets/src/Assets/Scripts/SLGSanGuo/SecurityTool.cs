namespace GOLib.Tool
{
    // Keeps ints obfuscated in memory (levels, counts) so that a memory scanner does not find their plain
    // values; the key is made anew at each start.
    public static class SecurityTool
    {
        private static readonly int key = new System.Random().Next(1, int.MaxValue);

        private const int SHIFT = 13;

        public static int EncryptInt(int value)
        {
            uint mixed = (uint)(value ^ key);
            return (int)((mixed << SHIFT) | (mixed >> (32 - SHIFT)));
        }

        public static int DecryptInt(int value)
        {
            uint mixed = (uint)value;
            return (int)((mixed >> SHIFT) | (mixed << (32 - SHIFT))) ^ key;
        }
    }
}
