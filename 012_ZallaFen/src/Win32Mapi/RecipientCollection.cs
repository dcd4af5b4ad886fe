/*
 * Holds the recipients of a MAPI mail message and converts them into one unmanaged array of
 * MapiRecipDesc structures for native calls. Every Add overload wraps its arguments in a Recipient
 * and stores it in the CollectionBase list. GetInteropRepresentation returns an
 * InteropRecipientCollection whose Handle points at that array. The caller must Dispose it
 * afterwards to release the marshaled field data and the memory block.
 */
namespace Win32Mapi
{
    using System;
    using System.Collections;

    public class RecipientCollection : CollectionBase
    {
        public void Add(Recipient value)
        {
            this.List.Add(value);
        }

        public void Add(string address)
        {
            this.Add(new Recipient(address));
        }

        public void Add(string address, string displayName)
        {
            this.Add(new Recipient(address, displayName));
        }

        public void Add(string address, MapiMailMessage.RecipientType recipientType)
        {
            this.Add(new Recipient(address, recipientType));
        }

        public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            this.Add(new Recipient(address, displayName, recipientType));
        }

        public Recipient this[int index]
        {
            get
            {
                return (Recipient)this.List[index];
            }
        }

        internal InteropRecipientCollection GetInteropRepresentation()
        {
            return new InteropRecipientCollection(this);
        }

        /// <summary>
        /// Being a struct, every copy holds the same handle. Disposing one copy clears only that
        /// copy's handle, so only one copy may be disposed.
        /// </summary>
        internal struct InteropRecipientCollection : IDisposable
        {
            private IntPtr _handle;
            private int _count;

            public InteropRecipientCollection(RecipientCollection outer)
            {
                // The count is taken once, here. Recipients added later are not in the array, and
                // Dispose destroys exactly this many structures.
                this._count = outer.Count;
                if (this._count == 0)
                {
                    // An empty collection allocates nothing and passes a zero handle, which
                    // Dispose then skips.
                    this._handle = IntPtr.Zero;
                    return;
                }

                // note that MapiMailMessage.MAPIHelperInterop.MapiRecipDesc has a default constructor
                int structSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
                // One contiguous block. For example, three recipients with a struct size of S
                // bytes take 3*S bytes, and recipient i starts at Handle + i*S.
                this._handle = System.Runtime.InteropServices.Marshal.AllocHGlobal(this._count * structSize);

                // now copy the struct's contents into this block
                long pointer = (long)this._handle;
                foreach (Recipient ob in outer)
                {
                    MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interopRep = ob.GetInteropRepresentation();
                    // fDeleteOld is false because the newly allocated block holds no earlier
                    // structure that would need freeing.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(interopRep, (IntPtr)pointer, false);

                    // increment the pointer via the size of the interop struct
                    pointer += structSize;
                }
            }

            public IntPtr Handle
            {
                get
                {
                    return this._handle;
                }
            }

            public void Dispose()
            {
                if (this._handle != IntPtr.Zero)
                {
                    // destroy all the structures in the array
                    Type structType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
                    int structSize = System.Runtime.InteropServices.Marshal.SizeOf(structType);
                    long pointer = (long)this._handle;
                    for (int i = 0; i < this._count; i++)
                    {
                        // DestroyStructure frees the unmanaged data that StructureToPtr allocated
                        // for each struct's fields, such as strings, before the block itself is
                        // released.
                        System.Runtime.InteropServices.Marshal.DestroyStructure((IntPtr)pointer, structType);
                        pointer += structSize;
                    }

                    // free the hglobal
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(this._handle);
                    // Zeroing the handle makes a second Dispose on this copy do nothing.
                    this._handle = IntPtr.Zero;
                    this._count = 0;
                }
            }
        }
    }
}
