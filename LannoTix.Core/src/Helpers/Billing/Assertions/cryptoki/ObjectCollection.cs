/*
 * Holds CryptokiObject items in a private list and exposes them through a custom enumerator and a
 * Count. The enumerator walks the list by index, using a cursor that starts before the first item
 * and that Reset moves back there.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    public sealed class ObjectCollection : IEnumerable<CryptokiObject>
    {
        private List<CryptokiObject> items;

        public ObjectCollection()
        {
            items = new List<CryptokiObject>();
        }

        public IEnumerator<CryptokiObject> GetEnumerator()
        {
            return new ObjectEnum(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        private sealed class ObjectEnum : IEnumerator<CryptokiObject>
        {
            private readonly ObjectCollection objects;

            /// <summary>
            /// -1 means the cursor sits before the first item, so the first MoveNext lands on index
            /// 0.
            /// </summary>
            private int position = -1;

            public ObjectEnum(ObjectCollection objects)
            {
                if (objects == null)
                {
                    throw new ArgumentNullException("objects");
                }

                this.objects = objects;
            }

            public CryptokiObject Current
            {
                get
                {
                    try
                    {
                        return objects.items[position];
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                // Advances only while another item remains; with 3 items, calls move the cursor to
                // 0, 1 and 2, and the fourth call returns false with the cursor still at 2.
                if (position < objects.items.Count - 1)
                {
                    position++;
                    return true;
                }

                return false;
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
