/*
 * Defines three attribute types for property grids, deriving from CategoryAttribute,
 * DisplayNameAttribute and DescriptionAttribute. Each passes its argument through a static
 * GetMessageFromResource that returns the id unchanged, so the text shown is exactly the literal
 * written on the property.
 */
using System.ComponentModel;

namespace FenveLor.Models
{
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceId)
            : base(GetMessageFromResource(resourceId))
        {
        }

        /// <summary>
        /// This runs inside the base constructor call, before the instance exists, so any lookup
        /// placed here can use only static data.
        /// </summary>
        private static string GetMessageFromResource(string resourceId)
        {
            return resourceId;
        }
    }

    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceId)
            : base(GetMessageFromResource(resourceId))
        {
        }

        private static string GetMessageFromResource(string resourceId)
        {
            return resourceId;
        }
    }

    public class LocalizedDescriptionNameAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionNameAttribute(string resourceId)
            : base(GetMessageFromResource(resourceId))
        {
        }

        private static string GetMessageFromResource(string resourceId)
        {
            return resourceId;
        }
    }
}
