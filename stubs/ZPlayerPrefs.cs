// Stand-in for the encrypted PlayerPrefs library: each key and value is kept in PlayerPrefs,
// AES-encrypted with a key derived from the password and salt given to Initialize.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static Aes aes;
    // Keys are encrypted with this fixed IV, so the same key always maps to the same stored key.
    static byte[] keyIV;

    public static void Initialize(string password, string salt)
    {
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA256, 48);
        aes = Aes.Create();
        aes.Key = derived[..32];
        keyIV = derived[32..];
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(EncryptKey(key));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(EncryptKey(key));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return HasKey(key) ? int.Parse(GetValue(key), CultureInfo.InvariantCulture) : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetValue(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return HasKey(key) ? float.Parse(GetValue(key), CultureInfo.InvariantCulture) : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        SetValue(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    static string EncryptKey(string key)
    {
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(key), keyIV));
    }

    // A value is stored as its own random IV and its cipher text, both in base 64, joined by ':'.
    static void SetValue(string key, string value)
    {
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv);
        PlayerPrefs.SetString(EncryptKey(key), Convert.ToBase64String(iv) + ":" + Convert.ToBase64String(data));
    }

    static string GetValue(string key)
    {
        string[] parts = PlayerPrefs.GetString(EncryptKey(key)).Split(':');
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0])));
    }
}
