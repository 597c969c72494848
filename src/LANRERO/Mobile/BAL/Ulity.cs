/*
 * Holds a standalone copy of the same null-and-DBNull-to-default conversion that
 * DataLayer.GetValue performs.
 */
using System;

namespace LANRERO.Mobile.BAL
{
    public class Ulity
    {
        public static T GetValue<T>(object newValue)
        {
             T returnValue = default(T);
             if (newValue != null && newValue != DBNull.Value)
                 returnValue = (T)newValue;
            return returnValue;
        }
    }
}
