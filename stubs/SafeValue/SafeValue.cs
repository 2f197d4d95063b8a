// Stand-in for the Med.SafeValue anti-cheat values: the number is kept XOR'd with a random key (default = 0).
using System;

namespace Med.SafeValue
{
    public struct SafeInt
    {
        private int key;
        private int hidden;

        public SafeInt(int value) : this() { Value = value; }

        public int Value
        {
            get { return hidden ^ key; }
            set
            {
                key = Random.Shared.Next(1, int.MaxValue);
                hidden = value ^ key;
            }
        }

        public static SafeInt operator ++(SafeInt a) { return new SafeInt(a.Value + 1); }
        public override string ToString() { return Value.ToString(); }
    }

    public struct SafeFloat
    {
        private int key;
        private int hidden;

        public SafeFloat(float value) : this() { Value = value; }

        public float Value
        {
            get { return BitConverter.Int32BitsToSingle(hidden ^ key); }
            set
            {
                key = Random.Shared.Next(1, int.MaxValue);
                hidden = BitConverter.SingleToInt32Bits(value) ^ key;
            }
        }

        public override string ToString() { return Value.ToString(); }
    }
}

namespace Med.Primitive { }
