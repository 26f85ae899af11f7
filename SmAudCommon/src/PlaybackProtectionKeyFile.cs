/*
 * Maps byte-sized enum codes for a symmetric cipher and cipher mode onto .NET cryptography
 * objects. CreateAlgorithm is the entry point. It builds AES directly, and for any other code it
 * uses GetAlgorithmName to get a name for SymmetricAlgorithm.Create. GetCipherMode turns a mode
 * code into the CipherMode the caller sets on the algorithm.
 */
using System.Security.Cryptography;

namespace SmAudCommon
{
	public class PlaybackProtectionKeyFile
	{
        public enum SymmetricCipherAlgorithm : byte
        {
            Rijndael = 0,
            DES = 1,
            TripleDES = 2,
            RC2 = 3,
            AES = 4
        }

        public enum SymmetricCipherMode : byte
        {
            CBC = 0,
        }


        public const byte FileVersion = 2;
        public const byte DefaultFlags = 0;

        public static string GetAlgorithmName(SymmetricCipherAlgorithm alg)
        {
            // A code with no case below leaves the name empty, and CreateAlgorithm treats an empty
            // name as "no algorithm".
            string algorithmName = string.Empty;
            switch (alg)
            {
                case SymmetricCipherAlgorithm.Rijndael:
                    algorithmName = "Rijndael";
                    break;
                case SymmetricCipherAlgorithm.DES:
                    algorithmName = "DES";
                    break;
                case SymmetricCipherAlgorithm.TripleDES:
                    algorithmName = "TripleDES";
                    break;
                case SymmetricCipherAlgorithm.RC2:
                    algorithmName = "RC2";
                    break;
                case SymmetricCipherAlgorithm.AES:
                    algorithmName = "AES";
                    break;
            }
            return algorithmName;
        }

        public static CipherMode GetCipherMode(SymmetricCipherMode mode)
        {
            CipherMode cipherMode = CipherMode.CBC;
            switch (mode)
            {
                case SymmetricCipherMode.CBC:
                // Every value, including one cast from a byte outside the enum, maps to CBC.
                default:
                    cipherMode = CipherMode.CBC;
                    break;
            }
            return cipherMode;
        }

        public static SymmetricAlgorithm CreateAlgorithm(SymmetricCipherAlgorithm alg)
        {
            SymmetricAlgorithm symAlg = null;
            // AES is constructed directly and is not looked up by name.
            if (alg == SymmetricCipherAlgorithm.AES)
            {
                symAlg = new AesCryptoServiceProvider();
            }
            else
            {
                string algorithmName = PlaybackProtectionKeyFile.GetAlgorithmName(alg);
                // An empty name means the code was not recognised, and the method returns null.
                // SymmetricAlgorithm.Create also returns null for a name it does not know, so
                // callers must check for null.
                if (string.Compare(algorithmName, string.Empty) != 0)
                {
                    symAlg = SymmetricAlgorithm.Create(algorithmName);
                }
            }
            return symAlg;
        }
    }
}
