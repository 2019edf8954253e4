/*
 * Records a screen position and an age, and turns the position into a world point through a camera
 * at a chosen depth. Instances are reused through a shared static list that Pop draws from.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lean.Touch
{
    /// <summary>这个类用于存储一个特定点在某一时刻的屏幕位置，可以用来根据屏幕位置计算出世界位置。</summary>
    public class LeanSnapshot
    {
        /// <summary>这个字段表示 LeanSnapshot 对象的年龄，它的默认值为0。</summary>
        public float Age;

        /// <summary>这是一个表示屏幕位置的字段，类型是 Vector2。它用来存储捕获到的点在屏幕上的位置坐标。</summary>
        public Vector2 ScreenPosition;

        /// <summary>
        /// 这个方法的名字是 GetWorldPosition，它接受两个参数：distance 是一个浮点数，表示到相机的距离；camera 是一个可选参数，类型为 Camera，表示要使用的相机对象，为空时使用主相机。这个方法的返回值是 Vector3，表示根据屏幕位置换算到世界位置的结果；没有可用相机时返回零向量。
        /// </summary>
        public Vector3 GetWorldPosition(float distance, Camera camera = null)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }

            if (camera != null)
            {
                // The z component is the distance in front of the camera at which
                // ScreenToWorldPoint places the point.
                var screenPoint = new Vector3(ScreenPosition.x, ScreenPosition.y, distance);
                var worldPoint = camera.ScreenToWorldPoint(screenPoint);

                return worldPoint;
            }

            return new Vector3();
        }

        /// <summary>
        /// 从非激活快照池中取出一个快照（LeanSnapshot）对象；池为空时新建一个，并返回这个对象。
        /// </summary>
        public static LeanSnapshot Pop()
        {
            if (InactiveSnapshots.Count > 0)
            {
                // Taking the last entry keeps RemoveAt cheap, since no later items need shifting.
                var index = InactiveSnapshots.Count - 1;
                var snapshot = InactiveSnapshots[index];

                InactiveSnapshots.RemoveAt(index);

                return snapshot;
            }

            return new LeanSnapshot();
        }

        /// <summary>
        /// 1000 is only the starting capacity; the list grows past it.
        /// </summary>
        public static List<LeanSnapshot> InactiveSnapshots = new List<LeanSnapshot>(1000);
    }
}
