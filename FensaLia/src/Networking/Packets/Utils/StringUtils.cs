/*
 * Holds an RC4 key wrapper, a string assembler and an RC4 stream cipher. RC4Key turns strings into
 * UTF-8 bytes, which RC4 expands into its cipher state on every Process call.
 */
namespace FensaLia.Networking.Packets.Utils
{
  using FensaLia.Data;

  public struct RC4Key
  {
    public byte[] Bytes;

    public RC4Key(byte[] Bytes)
    {
      this.Bytes = Bytes;
    }

    public RC4Key(string Key)
    {
      Bytes = System.Text.Encoding.UTF8.GetBytes(Key);
    }

    public static implicit operator RC4Key(string Key)
    {
      return new RC4Key(Key);
    }
  }

  public class StringUtils
  {
    public static string Unify(string[] S, int[] O, string[] R)
    {
      string[] o = new string[S.Length];
      for (int i = 0; i < S.Length; i++)
        o[O[i]] = S[i]; // O[i] = order of S[i]

      string str = Utils.stringFromComponents(o, "");

      // R holds pairs applied in order: each R[i] is replaced by R[i + 1].
      for (int i = 0; i < R.Length; i += 2)
        str = str.Replace(R[i], R[i + 1]);

      return str;
    }
  }

  public class RC4
  {
    private readonly byte[] Key;

    public RC4(RC4Key Key)
    {
      this.Key = Key.Bytes;
    }

    public void Process(byte[] Buffer, int Offset, int Length)
    {
      // An Offset past the end, or an empty range after clamping, returns without touching Buffer.
      if (Offset > Buffer.Length)
        return;

      if (Buffer.Length - Offset < Length)
        Length = Buffer.Length - Offset;

      if (Length == 0)
        return;

      int a, i, j, k, t;
      int[] key = new int[256], box = new int[256];

      // Repeats the key to fill 256 slots, so key {1,2,3} gives 1,2,3,1,2,...; an empty key
      // divides by zero.
      for (a = 0; a < 256; a++)
      {
        key[a] = Key[a % Key.Length];
        box[a] = a;
      }

      // Key scheduling permutes box using the key; it runs on every call, so no keystream state
      // carries between calls.
      for (j = a = 0; a < 256; a++)
      {
        j = (j + box[a] + key[a]) % 256;
        t = box[a];
        box[a] = box[j];
        box[j] = t;
      }
      // Keystream generation starts at buffer index 0, so each byte's key value depends on its
      // absolute position; XOR with the same key applied twice restores the data.
      for (a = j = i = 0; a < Buffer.Length; a++)
      {
        i++;
        i %= 256;
        j += box[i];
        j %= 256;

        k = box[i];
        box[i] = box[j];
        box[j] = k;

        t = box[(box[i] + box[j]) % 256];

        if (a > Offset)
          Buffer[a] = (byte)(Buffer[a] ^ t);
      }
    }
  }
}
