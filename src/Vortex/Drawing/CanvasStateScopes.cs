/*
 * Each nested scope swaps one piece of canvas state for the lifetime of the scope. The constructor
 * reads the current value from ReferredCanvas, which comes from the StateScope base built from the
 * given scope, keeps it in a field and installs the new value. CloseScope writes the kept value
 * back and then runs the base close. Because each scope restores exactly what it saw on entry,
 * scopes must close in reverse order of opening, as nested using blocks do. Closing an outer scope
 * before an inner one would let the inner scope later restore the outer scope's value instead of
 * the original.
 */
using System.Xml.Serialization;

namespace Vortex.Drawing
{
    /// <summary>
    /// Collection of scope classes, that is used for convenient canvas states management.
    /// </summary>
    internal static class CanvasStateScopes
    {
        public class VertexShaderScope : StateScope
        {
            private VertexShader _state;

            public VertexShaderScope(StateScope scope,
                VertexShader state)
                : base(scope)
            {
                // The old shader is read before the assignment. Swapping these two steps would
                // save the new value and make closing the scope change nothing.
                var canvas = ReferredCanvas;
                _state = canvas.VertexShader;
                canvas.VertexShader = state;
            }

            protected override void CloseScope()
            {
                // The saved value is written back before the base close runs.
                ReferredCanvas.VertexShader = _state;
                base.CloseScope();
            }
        }

        public class PixelShaderScope : StateScope
        {
            private PixelShader _state;

            public PixelShaderScope(StateScope scope,
                PixelShader state)
                : base(scope)
            {
                // This follows the same save-then-replace order as the vertex shader scope, so
                // CloseScope can put the previous pixel shader back.
                var canvas = ReferredCanvas;
                _state = canvas.PixelShader;
                canvas.PixelShader = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.PixelShader = _state;
                base.CloseScope();
            }
        }

        public class CanvasBrushScope : StateScope
        {
            private CanvasBrush _state;

            public CanvasBrushScope(StateScope scope,
                CanvasBrush state)
                : base(scope)
            {
                // The previous brush is captured first so that closing restores it even if nested
                // scopes changed the brush in between.
                var canvas = ReferredCanvas;
                _state = canvas.Brush;
                canvas.Brush = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.Brush = _state;
                base.CloseScope();
            }
        }

        public class BlendingScope : StateScope
        {
            private Blending _state;

            public BlendingScope(StateScope scope,
                Blending state)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                _state = canvas.Blending;
                canvas.Blending = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.Blending = _state;
                base.CloseScope();
            }
        }

        public class ClippingScope : StateScope
        {
            private Clipping _state;

            public ClippingScope(StateScope scope, Clipping state)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                _state = canvas.Clipping;
                canvas.Clipping = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.Clipping = _state;
                base.CloseScope();
            }
        }

        public class TextureIndexScope : StateScope
        {
            /// <summary>
            /// Both the stage index and the previous texture are kept. The stage to restore is
            /// known only from the TextureIndex argument, which is not retained.
            /// </summary>
            private int _index;
            private BaseTexture _texture;

            public TextureIndexScope(StateScope scope, TextureIndex state)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                // This reads whatever texture currently occupies the same stage before overwriting
                // it. TextureIndex has already limited the index to 0 through MAX_TEXTURE_COUNT
                // minus 1.
                _texture = canvas[state.Index];
                _index = state.Index;
                canvas[state.Index] = state.Texture;
            }

            protected override void CloseScope()
            {
                ReferredCanvas[_index] = _texture;
                base.CloseScope();
            }
        }

        public class AlphaTestScope : StateScope
        {
            private AlphaTest _state;

            public AlphaTestScope(StateScope scope, AlphaTest state)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                _state = canvas.AlphaTest;
                canvas.AlphaTest = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.AlphaTest = _state;
                base.CloseScope();
            }
        }

        public class ZEffectScope : StateScope
        {
            private ZEffect _state;

            public ZEffectScope(StateScope scope, ZEffect state)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                _state = canvas.ZEffect;
                canvas.ZEffect = state;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.ZEffect = _state;
                base.CloseScope();
            }
        }

        public class TransformScope : StateScope
        {
            /// <summary>
            /// No field is stored here. The previous transform lives on the canvas's own transform
            /// stack. When overrideTransform is true the given transform replaces the current one;
            /// otherwise ApplyTransformBefore combines it with the current one.
            /// </summary>
            public TransformScope(StateScope scope, ref Transform2D transform, bool overrideTransform)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                canvas.PushTransform();
                
                if (overrideTransform)
                {
                    canvas.SetTransform(ref transform);
                }
                else
                {
                    canvas.ApplyTransformBefore(ref transform);
                }
            }

            protected override void CloseScope()
            {
                // This pops the entry pushed in the constructor. Each TransformScope must close
                // exactly once, in stack order, or a transform belonging to another scope is
                // popped.
                ReferredCanvas.PopTransform();
                base.CloseScope();
            }
        }

        public class ZValueScope : StateScope
        {
            private float _zValue;

            public ZValueScope(StateScope scope, float value)
                : base(scope)
            {
                var canvas = ReferredCanvas;
                // The current Z is saved as a plain float so that closing returns the canvas to
                // the exact depth in use before the scope.
                _zValue = canvas.Z;
                canvas.Z = value;
            }

            protected override void CloseScope()
            {
                ReferredCanvas.Z = _zValue;
                base.CloseScope();
            }
        }
    }
}
