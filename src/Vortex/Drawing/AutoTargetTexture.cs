using System;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Drawing target texture of specific surface format
	/// </summary>
	public class AutoTargetTexture : BaseTargetTexture, IDrawingTarget
	{
		/// <summary>
		/// Creates target texture of the same format as specified in another target
		/// </summary>
		/// <param name="targetToMatch">Drawing target to get format from</param>
		public AutoTargetTexture(IDrawingTarget targetToMatch) : this(targetToMatch, DrawingTargetZUsage.Shared)
		{}

		/// <summary>
		/// Create texture target
		/// </summary>
		/// <param name="targetToMatch">Drawing target to get format from</param>
		/// <param name="usage">Usage of Z-buffer</param>
		public AutoTargetTexture(IDrawingTarget targetToMatch, DrawingTargetZUsage usage)
		{
			if (null == targetToMatch)
			{
				throw new ArgumentNullException("targetToMatch");
			}
			// Matching another AutoTargetTexture is refused, so every auto target follows a target
			// of another kind.
			if (targetToMatch is AutoTargetTexture)
			{
				throw new Exception("AutoTargetTexture can be initialized with another AutoTargetTexture as target");
			}

			_targetToMatch = targetToMatch;
			System.Drawing.Size targetsize = targetToMatch.Size;
			InitializeTargetTexture(targetsize.Width, targetsize.Height, targetToMatch.Format, usage == DrawingTargetZUsage.Own);
			if (usage == DrawingTargetZUsage.Shared)
			{
				this._sharedZBuffer = targetToMatch.TargetData.ZBuffer;
			}

			// subscribe to target events
			_targetToMatch.OnResizeSurface += _onResize = delegate (IDrawingTarget target)
			{
				// On resize the texture is freed and created again with the new size of the
				// matched target, then its own listeners are told about the resize.
				FreeData();
				this.InitializeTargetTexture(target.Size.Width, target.Size.Height, targetToMatch.Format,
					usage == DrawingTargetZUsage.Own);
				InvokeSurfaceResizeEvent();
			};
			_targetToMatch.OnCreateSurface += _onCreate = delegate (IDrawingTarget target)
			{
				// The Z-buffer of the matched target is only borrowed in shared mode; in own mode
				// the texture keeps the Z-buffer it created itself.
				if (usage == DrawingTargetZUsage.Shared)
				{
					this._sharedZBuffer = target.TargetData.ZBuffer;
				}
			};
			_targetToMatch.OnDestroySurface += _onDestroy = delegate (IDrawingTarget target)
			{
				if (usage == DrawingTargetZUsage.Shared)
				{
					// The borrowed Z-buffer is dropped when the target's surface is destroyed so
					// that no stale reference is kept.
					this._sharedZBuffer = null;
				}
			};
		}

		/// <summary>
		/// Stops following the matched target, then frees the texture.
		/// </summary>
		public override void Dispose()
		{
			_targetToMatch.OnResizeSurface -= _onResize;
			_targetToMatch.OnCreateSurface -= _onCreate;
			_targetToMatch.OnDestroySurface -= _onDestroy;
			base.Dispose();
		}

		/// <summary>
		/// Target to match
		/// </summary>
		private IDrawingTarget _targetToMatch;

		/// <summary>
		/// Handlers of the matched target's events
		/// </summary>
		private DrawingTargetEventHandler _onResize, _onCreate, _onDestroy;
	}
}
