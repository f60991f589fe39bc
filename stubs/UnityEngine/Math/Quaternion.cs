// Stand-in for the Unity engine: Quaternion, a rotation.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1e-6f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion normalized => Normalize(this);

        // Unity's order: Z first, then X, then Y (q = qY * qX * qZ); angles in degrees.
        public Vector3 eulerAngles
        {
            get => ToEulerDegrees(this);
            set => this = Euler(value);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * (Math.PI / 360.0), hy = y * (Math.PI / 360.0), hz = z * (Math.PI / 360.0);
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double mag = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (mag <= Vector3.kEpsilon)
            {
                return identity;
            }
            double half = angle * (Math.PI / 360.0);
            double s = Math.Sin(half) / mag;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        // Takes the shorter way round and normalizes the result.
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double dot = Dot(a, b);
            double sign = 1.0;
            if (dot < 0.0)
            {
                dot = -dot;
                sign = -1.0;
            }
            if (dot >= 0.95)
            {
                return LerpUnclamped(a, b, t);
            }
            double angle = Math.Acos(dot);
            double inv = 1.0 / Math.Sin(angle);
            double ka = Math.Sin(angle * (1.0 - t)) * inv;
            double kb = Math.Sin(angle * t) * inv * sign;
            return Normalize(new Quaternion(
                (float)(a.x * ka + b.x * kb), (float)(a.y * ka + b.y * kb), (float)(a.z * ka + b.z * kb), (float)(a.w * ka + b.w * kb)));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            double fm = fromDirection.magnitude, tm = toDirection.magnitude;
            if (fm < Vector3.kEpsilon || tm < Vector3.kEpsilon)
            {
                return identity;
            }
            double[] f = { fromDirection.x / fm, fromDirection.y / fm, fromDirection.z / fm };
            double[] t = { toDirection.x / tm, toDirection.y / tm, toDirection.z / tm };
            return FromMatrix(FromToMatrix(f, t));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fm = forward.magnitude;
            if (fm < Vector3.kEpsilon)
            {
                // A zero forward vector gives identity here with no message at all; Unity also
                // returns identity, but it first logs "Look rotation viewing vector is zero" to
                // the console.
                return identity;
            }
            double[] zAxis = { forward.x / fm, forward.y / fm, forward.z / fm };
            double[] xAxis = Cross(new double[] { upwards.x, upwards.y, upwards.z }, zAxis);
            double xm = Math.Sqrt(xAxis[0] * xAxis[0] + xAxis[1] * xAxis[1] + xAxis[2] * xAxis[2]);
            if (xm < Vector3.kEpsilon)
            {
                // Up is parallel to forward: turn forward (+Z) onto the direction instead.
                return FromMatrix(FromToMatrix(new double[] { 0.0, 0.0, 1.0 }, zAxis));
            }
            for (int i = 0; i < 3; i++)
            {
                xAxis[i] /= xm;
            }
            double[] yAxis = Cross(zAxis, xAxis);
            double[,] m = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                m[i, 0] = xAxis[i];
                m[i, 1] = yAxis[i];
                m[i, 2] = zAxis[i];
            }
            return FromMatrix(m);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) => Dot(lhs, rhs) > 1f - kEpsilon;
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() => ToString("F1");

        public string ToString(string format)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return string.Format(c, "({0}, {1}, {2}, {3})", x.ToString(format, c), y.ToString(format, c), z.ToString(format, c), w.ToString(format, c));
        }

        private static double[] Cross(double[] a, double[] b)
        {
            return new double[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        // Rotation matrix turning unit vector f onto unit vector t (Moller & Hughes, 1999).
        private static double[,] FromToMatrix(double[] f, double[] t)
        {
            double[,] m = new double[3, 3];
            double e = f[0] * t[0] + f[1] * t[1] + f[2] * t[2];
            if (Math.Abs(e) < 1.0 - 1e-6)
            {
                double[] v = Cross(f, t);
                double h = 1.0 / (1.0 + e);
                m[0, 0] = e + h * v[0] * v[0];
                m[0, 1] = h * v[0] * v[1] - v[2];
                m[0, 2] = h * v[0] * v[2] + v[1];
                m[1, 0] = h * v[0] * v[1] + v[2];
                m[1, 1] = e + h * v[1] * v[1];
                m[1, 2] = h * v[1] * v[2] - v[0];
                m[2, 0] = h * v[0] * v[2] - v[1];
                m[2, 1] = h * v[1] * v[2] + v[0];
                m[2, 2] = e + h * v[2] * v[2];
                return m;
            }
            // Nearly parallel or opposite: reflect twice through the axis least aligned with f.
            double[] axis = new double[3];
            double ax = Math.Abs(f[0]), ay = Math.Abs(f[1]), az = Math.Abs(f[2]);
            if (ax < ay)
            {
                axis[ax < az ? 0 : 2] = 1.0;
            }
            else
            {
                axis[ay < az ? 1 : 2] = 1.0;
            }
            double[] u = { axis[0] - f[0], axis[1] - f[1], axis[2] - f[2] };
            double[] w = { axis[0] - t[0], axis[1] - t[1], axis[2] - t[2] };
            double c1 = 2.0 / (u[0] * u[0] + u[1] * u[1] + u[2] * u[2]);
            double c2 = 2.0 / (w[0] * w[0] + w[1] * w[1] + w[2] * w[2]);
            double c3 = c1 * c2 * (u[0] * w[0] + u[1] * w[1] + u[2] * w[2]);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m[i, j] = -c1 * u[i] * u[j] - c2 * w[i] * w[j] + c3 * w[i] * u[j];
                }
                m[i, i] += 1.0;
            }
            return m;
        }

        // Rotation matrix to quaternion (Shoemake).
        private static Quaternion FromMatrix(double[,] m)
        {
            double trace = m[0, 0] + m[1, 1] + m[2, 2];
            double[] q = new double[4];
            if (trace > 0.0)
            {
                double root = Math.Sqrt(trace + 1.0);
                q[3] = 0.5 * root;
                root = 0.5 / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int i = 0;
                if (m[1, 1] > m[0, 0])
                {
                    i = 1;
                }
                if (m[2, 2] > m[i, i])
                {
                    i = 2;
                }
                int j = (i + 1) % 3;
                int k = (j + 1) % 3;
                double root = Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0);
                q[i] = 0.5 * root;
                root = 0.5 / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            double mag = Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
            return new Quaternion((float)(q[0] / mag), (float)(q[1] / mag), (float)(q[2] / mag), (float)(q[3] / mag));
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (n == 0.0)
            {
                return Vector3.zero;
            }
            double x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n;
            double m00 = 1.0 - 2.0 * (y * y + z * z), m01 = 2.0 * (x * y - w * z), m02 = 2.0 * (x * z + w * y);
            double m10 = 2.0 * (x * y + w * z), m11 = 1.0 - 2.0 * (x * x + z * z), m12 = 2.0 * (y * z - w * x);
            double m22 = 1.0 - 2.0 * (x * x + y * y);
            double ex, ey, ez;
            if (m12 < -0.999999)
            {
                ex = Math.PI / 2.0;
                ey = Math.Atan2(m01, m00);
                ez = 0.0;
            }
            else if (m12 > 0.999999)
            {
                ex = -Math.PI / 2.0;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            else
            {
                ex = Math.Asin(-m12);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            const double toDeg = 180.0 / Math.PI;
            return new Vector3(Positive(ex * toDeg), Positive(ey * toDeg), Positive(ez * toDeg));
        }

        // Into [0, 360): values a hair below 0 or 360 become 0, as a float would round 359.99999 up to 360.
        private static float Positive(double degrees)
        {
            const double flip = 0.0001 * 180.0 / Math.PI;
            if (degrees < -flip)
            {
                degrees += 360.0;
            }
            else if (degrees > 360.0 - flip)
            {
                degrees -= 360.0;
            }
            float f = (float)degrees;
            return f <= 0f || f >= 360f ? 0f : f;
        }
    }
}
