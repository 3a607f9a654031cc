/*
 * Describes cut planes: the force and moment quantities integrated on a plane, and
 * PlaneDefinition, a point with a unit normal. The constructor normalizes the normal, which has no
 * setter afterwards, so the tangent and up vectors derived from it on each call form, with the
 * normal, an orthonormal frame. The copy constructor copies every field, including the already
 * normalized normal.
 */
using System;


namespace AtenaStudio_CoreInterface
{
    public enum IntegratedQuantitiesOnCutPlane
    {
        None,
        NormalForce,
        ShearForceY,
        ShearForceZ,
        MomentX,
        MomentY,
        MomentZ
    }

    /// <summary>
    /// Cut plane through the point (X, Y, Z) with the unit normal (NormalX, NormalY, NormalZ).
    /// Its local axes: the normal, the tangent vector and the up vector.
    /// </summary>
    public class PlaneDefinition
    {
        public int ID { get { return _ID; } set { _ID = value; } } private int _ID;
        public Boolean IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } } private Boolean _IsEnabled;
        public double X { get { return _X; } set { _X = value; } } private double _X;
        public double Y { get { return _Y; } set { _Y = value; } } private double _Y;
        public double Z { get { return _Z; } set { _Z = value; } } private double _Z;
        public double NormalX { get { return _NormalX; } } private double _NormalX;
        public double NormalY { get { return _NormalY; } } private double _NormalY;
        public double NormalZ { get { return _NormalZ; } } private double _NormalZ;

        public PlaneDefinition(PlaneDefinition plane) {
            this._ID = plane._ID;
            this._IsEnabled = plane._IsEnabled;
            this._X = plane._X;
            this._Y = plane._Y;
            this._Z = plane._Z;
            this._NormalX = plane._NormalX;
            this._NormalY = plane._NormalY;
            this._NormalZ = plane._NormalZ;
        }

        public PlaneDefinition(int id, double x, double y, double z, double normalX, double normalY, double normalZ) {
            // Example: normal (0, 0, 2) is stored as (0, 0, 1). A zero normal gives length 0 and
            // makes every component NaN (0/0).
            double length = Math.Sqrt(normalX * normalX + normalY * normalY + normalZ * normalZ);
            this._ID = id;
            this._IsEnabled = true;
            this._X = x;
            this._Y = y;
            this._Z = z;
            this._NormalX = normalX / length;
            this._NormalY = normalY / length;
            this._NormalZ = normalZ / length;
        }

        /// <summary>In-plane axis: global Z (or Y for a plane facing Z) crossed with the normal.</summary>
        public void GetTangentVector(out double x, out double y, out double z) {
            // Near Z the Z axis is nearly parallel to the normal and their cross product nearly
            // zero, so Y is used instead; the cutoff 0.99 is about 8 degrees from Z.
            bool facesZ = Math.Abs(_NormalZ) > 0.99;
            double rx = 0.0, ry = facesZ ? 1.0 : 0.0, rz = facesZ ? 0.0 : 1.0;
            // Example: normal (1, 0, 0) with reference Z gives (0, 1, 0); normal (0, 0, 1) with
            // reference Y gives (1, 0, 0).
            x = ry * _NormalZ - rz * _NormalY;
            y = rz * _NormalX - rx * _NormalZ;
            z = rx * _NormalY - ry * _NormalX;
            double length = Math.Sqrt(x * x + y * y + z * z);
            x /= length;
            y /= length;
            z /= length;
        }

        /// <summary>In-plane axis: the normal crossed with the tangent vector.</summary>
        public void GetUpVector(out double x, out double y, out double z) {
            double tx, ty, tz;
            // No normalization needed: the normal and tangent are unit and perpendicular, so their
            // cross product is unit. Example: normal (1, 0, 0), tangent (0, 1, 0) give up (0, 0,
            // 1).
            GetTangentVector(out tx, out ty, out tz);
            x = _NormalY * tz - _NormalZ * ty;
            y = _NormalZ * tx - _NormalX * tz;
            z = _NormalX * ty - _NormalY * tx;
        }

        /// <summary>
        /// Projects the offset between the two points onto the first normal only: for parallel
        /// planes this is their separation, otherwise the distance of the second point from the
        /// first plane. Example: first at the origin with normal (1, 0, 0), second at (2, 5, 0)
        /// gives 2.
        /// </summary>
        public static double GetDistanceBetweenPlanes(PlaneDefinition first, PlaneDefinition second) {
            return Math.Abs((second._X - first._X) * first._NormalX
                + (second._Y - first._Y) * first._NormalY
                + (second._Z - first._Z) * first._NormalZ);
        }
    }
}
