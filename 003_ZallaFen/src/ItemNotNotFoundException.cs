/*
 * An exception type with no members of its own; each constructor passes its arguments unchanged to
 * Exception.
 */
using System;

namespace ZallaFen
{
    public class ItemNotNotFoundException : Exception
    {
        public ItemNotNotFoundException() : base() { }
        public ItemNotNotFoundException(string message) : base(message) { }
        public ItemNotNotFoundException(string message, Exception inner) : base(message, inner) { }
    }
}
