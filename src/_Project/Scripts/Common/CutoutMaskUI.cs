using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Common
{
    public class CutoutMaskUI: Image
    {
        /// <summary>
        /// Draws only where the stencil differs from the mask's value, which cuts a hole through
        /// the mask.
        /// </summary>
        public override Material materialForRendering
        {
            get
            {
                Material output = new(base.materialForRendering);
                output.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
                return output;
            }
        }
    }
}
