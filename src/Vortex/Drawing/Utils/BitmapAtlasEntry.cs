using System;
using System.Drawing;

namespace Vortex.Drawing.Utils
{
	/// <summary>
	/// An bitmap atlas entry which uses a bitmap as a source of data.
	/// </summary>
	class BitmapAtlasEntry : BitmapAtlas.AtlasEntry
	{
		/// <summary>
		/// The bitmap as a data source.
		/// </summary>
		protected Bitmap _bitmap;

		/// <summary>
		/// Constructs the atlas entry and use the given bitmap as a data source.
		/// </summary>
		/// <param name="bitmap"></param>
		public BitmapAtlasEntry(Bitmap bitmap)
		{
			// The bitmap is held by reference, not copied, so its size and pixels are read at the
			// time of each call.
			_bitmap = bitmap;
		}

		/// <summary>
		/// the size of image in pixels determined by the attached bitmap.
		/// </summary>
		public Size ImageSize { get { return _bitmap.Size; } }

		/// <summary>
		/// Load the bitmap data on the specified region of the given surface.
		/// </summary>
		/// <param name="surface"></param>
		/// <param name="region"></param>
		public void LoadOnSurface(Surface surface, Rectangle region)
		{
			// A null surface is rejected here so the failure names the argument instead of
			// surfacing as a null dereference.
			if(null == surface) throw new ArgumentNullException("surface");
			// The region is passed through unchanged; fitting the bitmap within it is left to the
			// surface.
			surface.SetBitmapData(region, _bitmap);
		}
	}

	/// <summary>
	/// A BitmapAtlasEntry but the attached bitmap has been loaded internally 
	/// and will be automatically disposed when it is no longer needed.
	/// </summary>
	class LoadedBitmapAtlasEntry : BitmapAtlasEntry, IDisposable
	{
		/// <summary>
		/// constructs the entry which uses the given bitmap.
		/// it is assumed that the bitmap was loaded internally so it will 
		/// be disposed when the instance of this entry is no longer needed.
		/// </summary>
		/// <param name="bitmap">the internally loaded bitmap.</param>
		public LoadedBitmapAtlasEntry(Bitmap bitmap)
			: base(bitmap)
		{}

		/// <summary>
		/// release the internally loaded bitmap.
		/// </summary>
		public void Dispose()
		{
			// This releases the bitmap shared with the base class, so ImageSize and LoadOnSurface
			// must not be called on this entry afterwards.
			_bitmap.Dispose();
		}
	}
}
