/*
 * Turns text into other text by XOR-ing each character with a key character, cycling through the
 * key. The one-argument Text uses the stored key, which DecryptKey replaces in place by XOR-ing it
 * with the secondary key.
 */
using UnityEngine;

public static class Decrypt
{
    //ENCRYPT/DECRYPT
    private static string encryptedKey = string.Empty;

    private static void Awake()
    {
        DecryptKey();
    }

    private static string secondaryKey = string.Empty;

    public static string Text(string encrypted)
    {
        string decrypted = string.Empty;

        for (int i = 0; i < encrypted.Length; i++)
            decrypted += (char)(encrypted[i] ^ encryptedKey[i % encryptedKey.Length]);

        return decrypted;
    }

    public static string Text(string encrypted, string key)
    {
        string decrypted = string.Empty;

        for (int i = 0; i < encrypted.Length; i++)
            decrypted += (char)(encrypted[i] ^ key[i % key.Length]);

        return decrypted;
    }

    /// <summary>
    /// XOR undoes itself: 'A' (65) XOR 3 gives 'B' (66), and XOR 3 again gives 'A', so a second
    /// call restores the stored key.
    /// </summary>
    public static void DecryptKey()
    {
        string decrypted = string.Empty;

        for (int i = 0; i < encryptedKey.Length; i++)
            decrypted += (char)(encryptedKey[i] ^ secondaryKey[i % secondaryKey.Length]);

        encryptedKey = decrypted;
    }
}
