/*
 * Switches every enabled outlineFXComponent into its outline state and back by walking the static
 * COMPLIST set. outlineFX calls convert_outline and convert_restore as a pair around its outline
 * render. The set must not change during either loop, because a HashSet throws when it is modified
 * while being enumerated.
 */
using UnityEngine;

namespace talnorio.graphic.posteffect
{
    /// <summary>
    /// 用来控制选中状态下的shader转换
    /// </summary>
    
    public class controller_layer
    {
        public controller_layer()
        {

            findall();
        }
        
        private void findall()
        {
        }
        public void convert_outline()
        {
            
            foreach (var item in outlineFXComponent.COMPLIST)
            {
                item.convert_to_outline();
            }
        }
        public void convert_restore()
        {
            foreach (var item in outlineFXComponent.COMPLIST)
            {
                item.convert_to_restore();
            }
        }
    }

}
