/*
 * Supplies text for shader include directives. System includes are redirected into a fixed
 * resource namespace; both kinds are then read as text through ResourceFileInfo.
 */
using Vortex.Interop.Direct3D;
using Vortex.IO;

namespace Vortex.Drawing
{
    internal class ShaderIncludeProcessor : D3DXShaderInclude
    {
        private static readonly string SYSTEM_INCLUDE_PREFIX = "Vortex.Drawing.Files.";

        public override string GetFileContent(ShaderIncludeType includeType, string fileName)
        {
            if (includeType == ShaderIncludeType.System)
            {
                // For example, a system include of "common.fx" becomes
                // "Vortex.Drawing.Files.common.fx".
                fileName = SYSTEM_INCLUDE_PREFIX + fileName;
            }

            ResourceFileInfo info = new ResourceFileInfo(fileName);
            return info.GetContentAsText();
        }
    }
}
