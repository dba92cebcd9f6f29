namespace Vortex.Drawing
{
    /// <summary>
    /// Couples texture stage index and texture instance together.
    /// </summary>
    public class TextureIndex
    {
        private int _index;
        private BaseTexture _texture;

        /// <summary>
        /// Creates new instance of TextureIndex class.
        /// </summary>
        /// <param name="index">Texture stage index.</param>
        /// <param name="texture">Texture instance.</param>
        public TextureIndex(int index, BaseTexture texture)
        {
            // Valid stages are 0 to 7 inclusive.
            if (index < 0 || index >= CanvasStates.MAX_TEXTURE_COUNT)
            {
                throw new System.ArgumentException("Texture index should be integer in range 0.." + CanvasStates.MAX_TEXTURE_COUNT, "index");
            }
            
            _index = index;
            // The texture is not checked, so null is stored as given.
            _texture = texture;
        }

        /// <summary>
        /// Gets texture stage index.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Gets texture instance.
        /// </summary>
        public BaseTexture Texture
        {
            get { return _texture; }
        }
    }
}
