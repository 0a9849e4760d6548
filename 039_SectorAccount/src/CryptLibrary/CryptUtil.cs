/*
 * Applies an RC4-style keystream to inp in place by XOR, so running it again with the same key
 * restores the data.
 */
namespace CryptLibrary
{
	class CryptUtil
	{
		internal static void Crypt(byte[] inp, byte[] key)
		{
			byte[] rc4seed = new byte[257];
			byte[] seed = new byte[257];
			uint i = 0, j = 0, k = 0;

			i = j = k = 0;
			byte temp;
			byte a;
			byte b=0;

			uint x;
			for (x = 0; x < 256; x++)
				seed[x] = (byte) x;
			// The key repeats to fill 256 bytes; an empty key makes key[0] throw.
			for (x = i = 0; x < 256; x++)
			{
				if (i == key.Length)
					i = 0;
				rc4seed[x] = key[i++];
			}
			for (x = i = 0; x < 256; x++)
			{
				i = (i + seed[x] + rc4seed[x])%256;
				temp = seed[x];
				seed[x] = seed[i];
				seed[i] = temp;
			}

			x = i = j = k = 0;
			uint i1;
			for (i1 = 0; i1 < inp.Length; i1++)
			{
				i = (i + 1)%256;
				j = (j + seed[i])%256;
				temp = seed[i];
				seed[i] = seed[j];
				seed[j] = temp;
				k = (uint)(seed[i] + seed[j]) %256;
				b = seed[k];
				inp[i1] = (byte)(((inp[i1]) ^ b));
			}
		}
	}
}
