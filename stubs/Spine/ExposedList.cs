// Stand-in for Spine's ExposedList<T> (spine-csharp): a list whose backing array Items is public.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Items.Length * 2);
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public T Find(Predicate<T> match)
        {
            for (int i = 0; i < Count; i++)
                if (match(Items[i])) return Items[i];
            return default(T);
        }

        public ExposedList<T> FindAll(Predicate<T> match)
        {
            ExposedList<T> found = new ExposedList<T>();
            for (int i = 0; i < Count; i++)
                if (match(Items[i])) found.Add(Items[i]);
            return found;
        }

        public T[] ToArray()
        {
            T[] array = new T[Count];
            Array.Copy(Items, array, Count);
            return array;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
