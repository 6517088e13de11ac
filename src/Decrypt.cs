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

    public static string Destlit(string decad)
    {
        string encrypted = string.Empty;

        for (int i = 0; i < decad.Length; i++)
            encrypted += (char)(decad[i] ^ encryptedKey[i % encryptedKey.Length]);

        return encrypted;
    }

    public static string Destlit(string decad, string cne)
    {
        string encrypted = string.Empty;

        for (int i = 0; i < decad.Length; i++)
            encrypted += (char)(decad[i] ^ cne[i % cne.Length]);

        return encrypted;
    }

    public static void DecryptKey()
    {
        string decrypted = string.Empty;

        for (int i = 0; i < encryptedKey.Length; i++)
            decrypted += (char)(encryptedKey[i] ^ secondaryKey[i % secondaryKey.Length]);

        encryptedKey = decrypted;
    }
}
