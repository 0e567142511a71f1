using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Common
{
    public class CutoutMaskUI: Image
    {
        private Material _output;

        /// <summary>
        /// Draws only where the stencil differs from the mask's value, which cuts a hole through
        /// the mask. The copy made by the previous call is destroyed.
        /// </summary>
        public override Material materialForRendering
        {
            get
            {
                if (_output != null) Destroy(_output);
                Material output = new(base.materialForRendering);
                output.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
                return _output = output;
            }
        }
    }
}
