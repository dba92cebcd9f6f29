/*
 * Canvas state is pushed as a chain of scopes: each <= or < operator wraps the scope on its left
 * in a new derived scope holding one state value, and that new scope becomes the chain's head.
 * ReferredCanvas and CloseScope forward by default to the previous scope, so they walk back down
 * the chain to a scope that overrides them. Disposing the head runs CloseScope, which is why a
 * chain is meant to sit in a using block. The >= and > operators exist only to pair with <= and <
 * and throw NotSupportedException.
 */
using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// A base class for the canvas state scopes.
	/// </summary>
	public abstract class StateScope : IDisposable
	{
		/// <summary>
		/// The reference to the previous scope this scope is over.
		/// </summary>
		protected StateScope _prevScope;

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected StateScope() { }

		/// <summary>
		/// Construct this instance with the given previous scope.
		/// </summary>
		/// <param name="prevScope"></param>
		protected StateScope(StateScope prevScope)
		{
			// A scope built with a null previous scope must override both ReferredCanvas and
			// CloseScope, because the default versions dereference _prevScope and would throw
			// NullReferenceException.
			_prevScope = prevScope;
		}

		/// <summary>
		/// Get a reference to the canvas this scope is refer to.
		/// </summary>
		protected virtual Canvas2D ReferredCanvas { get { return _prevScope.ReferredCanvas; } }

		/// <summary>
		/// Close this scope.
		/// </summary>
		protected virtual void CloseScope()
		{
			// Because of this forwarding, closing the head of a chain reaches each older scope in
			// turn, from newest to oldest, as long as overriding scopes also pass the call down.
			_prevScope.CloseScope();
		}

		/**
		 * define the scope operators.
		 */
		public static StateScope operator <=(StateScope scope, VertexShader state)
		{
			// These operators associate left, so scope <= shader <= brush first wraps scope in a
			// VertexShaderScope and then wraps that in a CanvasBrushScope, and disposing the
			// result starts at the brush scope.
			return new CanvasStateScopes.VertexShaderScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, PixelShader state)
		{
			return new CanvasStateScopes.PixelShaderScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, CanvasBrush state)
		{
			return new CanvasStateScopes.CanvasBrushScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, AlphaTest state)
		{
			return new CanvasStateScopes.AlphaTestScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, ZEffect state)
		{
			return new CanvasStateScopes.ZEffectScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, Blending state)
		{
			return new CanvasStateScopes.BlendingScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, Clipping state)
		{
			return new CanvasStateScopes.ClippingScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, TextureIndex state)
		{
			return new CanvasStateScopes.TextureIndexScope(scope, state);
		}

		public static StateScope operator <=(StateScope scope, Transform2D transform)
		{
			// The <= form passes false for TransformScope's third argument, and the < form below
			// differs only by passing true.
			return new CanvasStateScopes.TransformScope(scope, ref transform, false);
		}

		public static StateScope operator <(StateScope scope, Transform2D transform)
		{
			return new CanvasStateScopes.TransformScope(scope, ref transform, true);
		}

		public static StateScope operator <=(StateScope scope, ITransform transform)
		{
			// The null check is needed because GetTransform is called on the argument at once. The
			// result is copied into the local t because TransformScope takes the transform by ref.
			if (null == transform) throw new ArgumentNullException("transform");
			Transform2D t; transform.GetTransform(out t);
			return new CanvasStateScopes.TransformScope(scope, ref t, false);
		}

		public static StateScope operator <(StateScope scope, ITransform transform)
		{
			if (null == transform) throw new ArgumentNullException("transform");
			Transform2D t; transform.GetTransform(out t);
			return new CanvasStateScopes.TransformScope(scope, ref t, true);
		}

		public static StateScope operator <=(StateScope scope, float zValue)
		{
			// A bare float on the right-hand side selects this overload and builds a ZValueScope.
			return new CanvasStateScopes.ZValueScope(scope, zValue);
		}

		public static StateScope operator >=(StateScope scope, VertexShader state)
		{
			// C# requires >= whenever <= is declared for the same operand types. These overloads
			// satisfy that rule and reject any use at run time.
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, PixelShader state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, CanvasBrush state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, AlphaTest state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, ZEffect state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, Blending state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, Clipping state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, TextureIndex state)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, Transform2D transform)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This overload and the ITransform &gt; overload below exist because C# requires &gt; to
		/// pair with &lt;, and they fail in the same way.
		/// </summary>
		public static StateScope operator >(StateScope scope, Transform2D transform)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, ITransform transform)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >(StateScope scope, ITransform transform)
		{
			throw new NotSupportedException();
		}

		public static StateScope operator >=(StateScope scope, float zValue)
		{
			throw new NotSupportedException();
		}

		#region IDisposable メンバ

		/// <summary>
		/// dispose the state scope.
		/// </summary>
		public void Dispose()
		{
			// Calling this on the head of a chain runs that scope's CloseScope, which forwards
			// down the chain to the older scopes.
			CloseScope();
		}

		#endregion
	}
}
