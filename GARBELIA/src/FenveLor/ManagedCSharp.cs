using System;
using System.Globalization;

namespace FenveLor
{
    /// <summary>
    /// The managed helpers the native layer calls back into: a distance as text and a new GUID.
    /// </summary>
    internal static class ManagedCSharp
    {
        public static string ConvertUnit(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string CreateGUID()
        {
            return Guid.NewGuid().ToString().ToUpperInvariant();
        }
    }
}
