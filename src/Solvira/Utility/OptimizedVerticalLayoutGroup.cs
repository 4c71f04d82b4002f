using UnityEngine;

namespace Solvira.Utility
{
    /// <summary>
    /// Stacks the active children of its transform top-down, one row height apart, only when
    /// Refresh is called.
    /// </summary>
    public class OptimizedVerticalLayoutGroup : MonoBehaviour
    {
        public float rowHeight = 30f;

        public void Refresh()
        {
            float y = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    child.localPosition = new Vector3(0, y, 0);
                    y -= rowHeight;
                }
            }
        }
    }
}
