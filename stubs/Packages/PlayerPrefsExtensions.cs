// Working replacement for the Sabresaurus PlayerPrefs extensions (PlayerPrefsUtility and
// SimpleEncryption): every encrypted value and its key are really encrypted, with a reversible
// cipher of our own written as Base64, and kept through PlayerPrefs.
using System;
using System.Globalization;
using System.Text;
using Sabresaurus.PlayerPrefsExtensions;
using UnityEngine;

namespace Sabresaurus.PlayerPrefsExtensions
{
    public static class SimpleEncryption
    {
        static readonly byte[] key = Encoding.UTF8.GetBytes("zm-stand-in-key:refinery/mine/tunnel");

        static byte[] Apply(byte[] data)
        {
            var output = new byte[data.Length];
            byte state = 0x5A;
            for (int i = 0; i < data.Length; i++)
            {
                output[i] = (byte)(data[i] ^ key[i % key.Length] ^ state);
                state = (byte)(state * 31 + i + 7);
            }
            return output;
        }

        public static string EncryptString(string plainText)
        {
            return Convert.ToBase64String(Apply(Encoding.UTF8.GetBytes(plainText ?? "")));
        }

        public static string DecryptString(string encryptedText)
        {
            return Encoding.UTF8.GetString(Apply(Convert.FromBase64String(encryptedText)));
        }
    }
}

public static class PlayerPrefsUtility
{
    const string prefix = "ENC-";

    static string Key(string key) { return prefix + SimpleEncryption.EncryptString(key); }

    static string Read(string key)
    {
        string k = Key(key);
        return PlayerPrefs.HasKey(k) ? SimpleEncryption.DecryptString(PlayerPrefs.GetString(k)) : null;
    }

    static void Write(string key, string value) { PlayerPrefs.SetString(Key(key), SimpleEncryption.EncryptString(value)); }

    public static void SetEncryptedString(string key, string value) { Write(key, value); }
    public static string GetEncryptedString(string key, string defaultValue = "") { return Read(key) ?? defaultValue; }

    public static void SetEncryptedInt(string key, int value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
    public static int GetEncryptedInt(string key, int defaultValue = 0)
    {
        string v = Read(key);
        if (v == null) return defaultValue;
        int i;
        // A value saved as a float reads back as its whole part.
        return int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : (int)float.Parse(v, CultureInfo.InvariantCulture);
    }

    public static void SetEncryptedFloat(string key, float value) { Write(key, value.ToString("R", CultureInfo.InvariantCulture)); }
    public static float GetEncryptedFloat(string key, float defaultValue = 0f)
    {
        string v = Read(key);
        return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
    }

    public static void SetEncryptedBool(string key, bool value) { SetEncryptedInt(key, value ? 1 : 0); }
    public static bool GetEncryptedBool(string key, bool defaultValue = false)
    {
        string v = Read(key);
        return v == null ? defaultValue : v == "1";
    }

    public static void AddEncryptedInt(string key, int amount) { SetEncryptedInt(key, GetEncryptedInt(key) + amount); }

    /// <summary>Takes the amount only when there is enough, and says whether it did.</summary>
    public static bool SubEncryptedInt(string key, int amount)
    {
        int current = GetEncryptedInt(key);
        if (current < amount) return false;
        SetEncryptedInt(key, current - amount);
        return true;
    }

    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultValue; }

    public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
    public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }
}
