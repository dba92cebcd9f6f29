/*
 * Exposes a drawing device whose rendering goes through one primary drawing context inherited from
 * DrawingDevice. The four constructors only forward to the base constructor, which fills an
 * omitted buffer size with zeros and omitted fullscreen and vertical sync flags with false.
 */
using System;
using System.Windows.Forms;
using Vortex.Debugging;
using Vortex.Interop;

namespace Vortex.Drawing
{
    /// <summary>
    /// Device that uses single drawing context for all rendering operations.
    /// </summary>
    public class SingleContextDevice : DrawingDevice
    {
        public SingleContextDevice(IntPtr targetWindow)
            : base(targetWindow, 0, 0, false, false)
        {
        }

        public SingleContextDevice(IntPtr targetWindow, int bufferWidth, int bufferHeight)
            : base(targetWindow, bufferWidth, bufferHeight, false, false)
        {
        }

        public SingleContextDevice(IntPtr targetWindow, bool fullscreen, bool verticalSync)
            : base(targetWindow, 0, 0, fullscreen, verticalSync)
        {
        }

        public SingleContextDevice(IntPtr targetWindow, int bufferWidth, int bufferHeight, bool fullscreen, bool verticalSync)
            : base(targetWindow, bufferWidth, bufferHeight, fullscreen, verticalSync)
        {
        }

        /// <summary>
        /// Returns the inherited _primaryDrawingContext field as is, so every call yields the same
        /// object and nothing is created here.
        /// </summary>
        public PrimaryDrawingContext Context
        {
            get
            {
                return _primaryDrawingContext;
            }
        }
    }
}
