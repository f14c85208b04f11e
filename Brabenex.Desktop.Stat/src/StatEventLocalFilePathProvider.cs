/*
 * Builds the per-user event file path. It hashes the user id with MD5, keeps the first 8 hex
 * digits, and puts "stat{digits}.dat" in the directory of the first command-line argument.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Brabenex.Desktop.Stat
{
    public class StatEventLocalFilePathProvider: IStatEventLocalFilePathProvider
    {
        private Guid userId;

        public StatEventLocalFilePathProvider(IDesktopUserIdProvider userIdProvider)
        {
            userId = userIdProvider.UserId;
        }

        public string GetFilePath()
        {
            string userHash = GetHashString(userId.ToString());
            // ToString("X2") gives two uppercase hex digits per byte, 32 in all, so the name
            // always has 8 digits; a hash starting 1A2B3C4D gives stat1A2B3C4D.dat.
            var filename = string.Format("stat{0}.dat", userHash.Substring(0,8));
            var dir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
            return Path.Combine(dir, filename);
        }

        public static byte[] GetHash(string inputString)
        {
            using (HashAlgorithm algorithm = MD5.Create())
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static string GetHashString(string inputString)
        {
            var sb = new StringBuilder();
            foreach (byte b in GetHash(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }
    }
}
