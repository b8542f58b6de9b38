using System;

namespace Renbevia.Core
{
    public static class ObjectCheck
    {
        public static void ThrowIfObjectIsNull(this object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
