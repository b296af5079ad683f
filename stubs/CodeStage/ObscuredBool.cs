// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredBool (Anti-Cheat Toolkit, not on this machine): a bool kept
// as a keyed number in memory; it converts to and from bool implicitly, so it tests and prints as a bool.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool
    {
        static readonly Random keys = new Random();

        int cryptoKey;
        int hiddenValue;

        ObscuredBool(bool value)
        {
            lock (keys) cryptoKey = keys.Next(1, int.MaxValue);
            hiddenValue = (value ? 1 : 0) ^ cryptoKey;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return (value.hiddenValue ^ value.cryptoKey) == 1;
        }

        public override string ToString()
        {
            return ((bool)this).ToString();
        }
    }
}
