// Stand-in for the Unity engine: Camera. Nothing is drawn; the projection between world, screen and rays is real.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public sealed class Camera : Behaviour
    {
        [NonSerialized] float aspectOverride = -1f;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>The target texture's size when one is set, else the screen's.</summary>
        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        /// <summary>pixelWidth / pixelHeight until set.</summary>
        public float aspect
        {
            get { return aspectOverride > 0f ? aspectOverride : (float)pixelWidth / pixelHeight; }
            set { aspectOverride = value; }
        }

        public static Camera main
        {
            get { return Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return Engine.components.OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
        }

        /// <summary>Draws nothing (a target texture keeps what it holds); the render is recorded in Engine.Renders.</summary>
        public void Render()
        {
            Engine.Renders.Add((this, targetTexture, transform.position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Quaternion q = transform.rotation;
            Vector3 p = transform.position;
            Rotate(q, position.x - (double)p.x, position.y - (double)p.y, position.z - (double)p.z, true, out double x, out double y, out double z);
            HalfView(z, out double halfW, out double halfH);
            return new Vector3((float)((x / halfW + 1.0) * 0.5 * pixelWidth), (float)((y / halfH + 1.0) * 0.5 * pixelHeight), (float)z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return CameraToWorld(position.x, position.y, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = CameraToWorld(position.x, position.y, nearClipPlane);
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        Vector3 CameraToWorld(double sx, double sy, double z)
        {
            HalfView(z, out double halfW, out double halfH);
            double x = (sx / pixelWidth * 2.0 - 1.0) * halfW, y = (sy / pixelHeight * 2.0 - 1.0) * halfH;
            Rotate(transform.rotation, x, y, z, false, out double wx, out double wy, out double wz);
            Vector3 p = transform.position;
            return new Vector3((float)(p.x + wx), (float)(p.y + wy), (float)(p.z + wz));
        }

        /// <summary>Half the view's width and height in world units at distance z along forward.</summary>
        void HalfView(double z, out double halfW, out double halfH)
        {
            halfH = orthographic ? orthographicSize : z * Math.Tan(fieldOfView * Math.PI / 360.0);
            halfW = halfH * aspect;
        }

        static void Rotate(Quaternion q, double vx, double vy, double vz, bool inverse, out double x, out double y, out double z)
        {
            double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            double qx = q.x / n, qy = q.y / n, qz = q.z / n, qw = q.w / n;
            if (inverse)
            {
                qx = -qx;
                qy = -qy;
                qz = -qz;
            }
            // v' = v + 2w(u × v) + 2u × (u × v)
            double cx = qy * vz - qz * vy, cy = qz * vx - qx * vz, cz = qx * vy - qy * vx;
            x = vx + 2.0 * (qw * cx + qy * cz - qz * cy);
            y = vy + 2.0 * (qw * cy + qz * cx - qx * cz);
            z = vz + 2.0 * (qw * cz + qx * cy - qy * cx);
        }
    }
}
