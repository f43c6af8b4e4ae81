/*
 * Generic helpers over Enum.GetValues, which returns values sorted by underlying value. Next and
 * Previous wrap around at the ends.
 */
using System;
using System.Linq;
using UniRx;
using Connect.Utilities.ExtensionMethods;

namespace Connect.Utilities
{
    public static class EnumUtils
    {
        public static void ForEach<TEnum>(Action<TEnum> action)
        {
            foreach (var enumValue in (TEnum[])Enum.GetValues(typeof(TEnum)))
                action(enumValue);
        }
        
        public static TEnum[] AsArray<TEnum>() =>
            (TEnum[])Enum.GetValues(typeof(TEnum));
        
        public static T Parse<T>(string str) =>
            (T)Enum.Parse(typeof(T), str);
          
        public static string[] Names<T>() =>
            AsArray<T>().Select(x => x.ToString()).ToArray();
        
        public static T Next<T>(T current)
        {
            T[] arr = AsArray<T>();
            // For an enum {A, B, C}, Next(C) gives index 3, which equals Length and wraps to 0, so
            // the result is A.
            int i = arr.FindIndex(current)+1;
            if (i == arr.Length)
                i = 0;
            
            return arr[i];
        }
        
        public static T Previous<T>(T current)
        {
            T[] arr = AsArray<T>();
            int i = arr.FindIndex(current)-1;
            // Previous(A) gives -1, which wraps to the last index, so the result is C.
            if (i == -1)
                i = arr.Length-1;
            
            return arr[i];
        }
    }
}
