/*
 * Exception type carrying only a text message, passed to its constructor.
 */
using System;

namespace Brabenex.View.Map.Rendering 
{
    class ClipperException : Exception
    {
        public ClipperException(string description) : base(description) { }
    }
}
