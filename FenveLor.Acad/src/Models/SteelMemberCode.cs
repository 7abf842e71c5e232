using System;
using System.Security.Cryptography;
using System.Text;

namespace FenveLor
{
    /// <summary>
    /// Machine fingerprint used by the licence check: three plain machine facts joined by the
    /// caller, then hashed by Ceiling. Shared by the AutoCAD and Revit plug-ins, so it uses no host
    /// types.
    /// </summary>
    public static class SteelMemberCode
    {
        /// <summary>
        /// The machine's name.
        /// </summary>
        public static string Concrete()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// The processor identity as the system reports it, with the processor count.
        /// </summary>
        public static string Steel()
        {
            string cpu = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";
            return cpu + Environment.ProcessorCount.ToString();
        }

        /// <summary>
        /// The signed-in user, with the domain when there is one.
        /// </summary>
        public static string Roof()
        {
            return Environment.UserDomainName + "\\" + Environment.UserName;
        }

        /// <summary>
        /// SHA-256 of the joined facts as upper-case hex, so the same machine and user always give
        /// the same code and nothing of the facts can be read back from it.
        /// </summary>
        public static string Ceiling(string facts)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(facts ?? ""));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
