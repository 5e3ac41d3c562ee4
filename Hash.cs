using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace LANREVO
{
    public class Hash
    {
        /// <summary>
        /// Returns uppercase hex pairs joined by dashes, which is 47 characters for MD5's 16 bytes.
        /// That is not the same form as getMd5Hash output, so the two don't compare equal.
        /// </summary>
        public static string hashFile(string filename)
        {
            try
            {
                // Set up objects for hashing
                MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
                FileStream MyFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);

                // Hash! (MD5)
                byte[] HashBytes = MD5.ComputeHash(MyFileStream);
                MyFileStream.Close();
                // Show the hash as a base-16 string
                return BitConverter.ToString(HashBytes);
            }
            catch (Exception ex)
            {
                // Any failure prints this, not only a bad path, and the exception is then rethrown
                // to the caller.
                Console.WriteLine("Wrong filepath");
                throw ex;
            }
        }

        /// <summary>
        /// Encoding.Default is the machine's ANSI code page, so the same string can hash
        /// differently on another system. The result is 32 lowercase hex digits.
        /// </summary>
        public static string getMd5Hash(string input)
        {

            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public static bool verifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = getMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The compare ignores case, so an uppercase digest without dashes also matches.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
