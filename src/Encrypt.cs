using System.Text;

/// <summary>
/// The cipher of the game-server protocol: an RC4 keystream over the UTF-8 bytes, so encrypting
/// and decrypting are the same operation. NetworkManager sends EncryptStringToBytes(Base64(gzip))
/// and reads DecryptStringFromBytes(FromBase64(reply)); the server does the mirror steps.
/// </summary>
public static class Encrypt
{
    private static readonly byte[] KEY = Encoding.UTF8.GetBytes("CALVINEX-MR-Protocol");

    public static byte[] EncryptStringToBytes(string plainText)
    {
        return Crypt(Encoding.UTF8.GetBytes(plainText));
    }

    public static string DecryptStringFromBytes(byte[] cipherText)
    {
        return Encoding.UTF8.GetString(Crypt(cipherText));
    }

    private static byte[] Crypt(byte[] data)
    {
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            s[i] = (byte)i;
        }
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + KEY[i % KEY.Length]) & 255;
            Swap(s, i, j);
        }
        byte[] result = new byte[data.Length];
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;
            Swap(s, i, j);
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
        }
        return result;
    }

    private static void Swap(byte[] s, int i, int j)
    {
        byte t = s[i];
        s[i] = s[j];
        s[j] = t;
    }
}
