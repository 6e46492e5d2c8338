/*
 * Assigns a list item at any non-negative index, growing the list with default values first when
 * needed.
 */
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class ListExtensions
    {
        public static void SetItemAt < T > ( this List< T > coll , int index , T item )
        {
            // For example, index 5 on a 3-item list adds defaults at 3, 4 and 5, then overwrites
            // 5.
            while ( coll.Count <= index )
                coll.Add ( default ( T ) );
            coll [ index ] = item;
        }
    }
}
