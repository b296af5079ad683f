// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredInt (Anti-Cheat Toolkit, not on this machine): an int kept
// XOR-ed with a per-value key in memory; it converts to and from int implicitly, so it reads and counts as an int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        static readonly Random keys = new Random();

        int cryptoKey;
        int hiddenValue;

        ObscuredInt(int value)
        {
            lock (keys) cryptoKey = keys.Next();
            hiddenValue = value ^ cryptoKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.hiddenValue ^ value.cryptoKey;
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }
}
