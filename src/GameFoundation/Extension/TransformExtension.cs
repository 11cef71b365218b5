/*
 * Transform helpers. LastChild needs at least one child. NextSibling returns null for the last
 * child and needs a parent. DestroyChildren destroys every child GameObject.
 */
using UnityEngine;

namespace GameFoundation.Extension
{
    public static class TransformExtension
    {
        public static Transform LastChild(this Transform trans)
        {
            return trans.GetChild(trans.childCount - 1);
        }

        public static Transform NextSibling(this Transform trans)
        {
            var siblingIndex = trans.GetSiblingIndex() + 1;
            return siblingIndex >= trans.parent.childCount ? null : trans.parent.GetChild(siblingIndex);
        }

        public static void DestroyChildren(this Transform trans)
        {
            foreach (Transform t in trans)
            {
                // Object.Destroy runs at the end of the frame, so removing children while the loop
                // walks them does not change the loop.
                Object.Destroy(t.gameObject);
            }
        }
    }
}
