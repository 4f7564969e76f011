namespace Core
{
    using System;

    /// <summary>
    /// A pool of reusable objects. The first ValidCount slots are in use; New hands out the next
    /// slot, creating its object only the first time, and CleanUp moves every object that no
    /// longer passes stillValid behind the used slots so that it can be handed out again.
    /// </summary>
    public sealed class Pool<T> where T : class, new()
    {
        private T[] items;
        private readonly Func<T, bool> stillValid;

        public int ValidCount { get; private set; }

        public Pool(int capacity, Func<T, bool> stillValid)
        {
            this.items = new T[Math.Max(capacity, 1)];
            this.stillValid = stillValid;
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public T New()
        {
            // Grows when every slot is in use.
            if (ValidCount == items.Length)
                Array.Resize(ref items, items.Length * 2);

            if (items[ValidCount] == null)
                items[ValidCount] = new T();

            return items[ValidCount++];
        }

        public void CleanUp()
        {
            int i = 0;
            while (i < ValidCount)
            {
                if (stillValid(items[i]))
                {
                    i++;
                }
                else
                {
                    // Swap with the last used slot; the swapped-in object is checked next.
                    ValidCount--;
                    T spent = items[i];
                    items[i] = items[ValidCount];
                    items[ValidCount] = spent;
                }
            }
        }
    }
}
