/*
 * Spins the object at angleX, angleY and angleZ degrees per second by accumulating angles and
 * setting the absolute rotation every frame. AddDegrees offsets the accumulated angles, and the
 * offset takes effect on the next frame that spins.
 */
using UnityEngine;

namespace ValroVio
{
    public class RotatableObject: MonoBehaviour
    {
        public float angleX;
        public float angleY;
        public float angleZ;
        private float currentAngleX;
        private float currentAngleY;
        private float currentAngleZ;

        private Transform cachedTransform; // Caching transform is much faster than
        // using transform by itself.

        void Start ()
        {
            cachedTransform = transform;
        }

        void Update ()
        {
            // Runs only when some rate is above zero. For example, angleY 90 for 2 s adds 180
            // degrees to currentAngleY.
            if (angleX > 0 || angleY > 0 || angleZ > 0)
            {
                currentAngleX += angleX * Time.deltaTime;
                currentAngleY += angleY * Time.deltaTime;
                currentAngleZ += angleZ * Time.deltaTime;
                cachedTransform.rotation = Quaternion.Euler(currentAngleX, currentAngleY, currentAngleZ);
            }
        }

        public void AddDegrees (Vector3 angle)
        {
            currentAngleX += angle.x;
            currentAngleY += angle.y;
            currentAngleZ += angle.z;
        }

    }
}
