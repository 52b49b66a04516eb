/*
 * Builds geometric models for point-cloud work: planes with a local frame and an implicit
 * equation, a plain ellipse record, and a finite circular cylinder, plus a least-squares cylinder
 * fitter. Plane and CircularCylinderEquation both expose Center and a signed DistanceToModel,
 * which is the distance of a point from the surface. CylinderFit.Solve shifts the points by a
 * centre vector and gets a first guess for the axis and radius from InitialEstimate. It then
 * refines that guess with up to eleven Gauss-Newton steps and returns a CircularCylinderEquation,
 * or the all-NaN Invalid value if the steps diverge.
 */
namespace ElleVo.MathEx.Geometry
{
    using MathNet.Numerics.LinearAlgebra.Double;
    using System;
    using System.Windows.Media.Media3D;
    using MathNet.Numerics.LinearAlgebra;
    using System.Collections.Generic;
    using System.Linq;
    using ElleVo.Common.Extensions;
    //Copied From PCL
    public class PlaneFitStats
    {
        public double SumofSquares { get; set; }
        public double NumberOfPoints { get; set; }
    }
    public class Plane:PointClouds.IManifold
    {
        /// <summary>
        /// These are shared instances built by the point-normal constructor. YZ takes its special
        /// case (AxisX = Y, AxisY = Z), and ZX comes out with AxisX = (1,0,0) and AxisY = (0,0,-1).
        /// Origin has a public setter, so changing it here changes it for every user.
        /// </summary>
        public static Plane XY { get; private set; } = new Plane(Common.Point3DEx.Origin, Common.Vector3DEx.AxisZ);
        public static Plane YZ { get; private set; } = new Plane(Common.Point3DEx.Origin, Common.Vector3DEx.AxisX);
        public static Plane ZX { get; private set; } = new Plane(Common.Point3DEx.Origin, Common.Vector3DEx.AxisY);

        protected Plane()
        {
            // Every constructor chains here, so Stats starts out non-null.
            Stats = new PlaneFitStats();

        }
        public Plane(Point3D a,Point3D b,Point3D c):this()
        {


            // The frame is built from the points: AxisX lies along a→b, AxisZ is normal to the
            // triangle, and AxisY completes it. For a=(0,0,0), b=(1,0,0), c=(0,1,0) this gives
            // X=(1,0,0), Z=(0,0,1), Y=(0,1,0).
            Origin = a;

            Vector3D V1 = b - a;
            V1.Normalize();

            Vector3D V2 = c - a;
            V2.Normalize();

            var normal = Vector3D.CrossProduct(V1, V2);
            normal.Normalize();

            AxisZ = normal;
            AxisX = V1;
            
            // AxisZ is perpendicular to V1, so Z×X is a unit vector orthogonal to both, giving a
            // right-handed orthonormal frame.
            var cross = Vector3D.CrossProduct(AxisZ, AxisX);
            cross.Normalize();

            AxisY = cross;


            // The stored equation uses the unit normal, so evaluating it at a point gives the
            // signed distance.
            PlaneEquation = PlaneEquation.Create(Origin, AxisZ);
        }
        public Plane(double a,double b,double c,double d) : this()
        {
           
            // Only the equation and AxisZ are set here, and AxisZ keeps (a,b,c) at its given
            // length. Origin stays at the default point (0,0,0), and AxisX and AxisY stay zero
            // vectors.
            PlaneEquation = new PlaneEquation(a,b,c,d);
            AxisZ = new Vector3D(a,b,c);

        }

        public Plane(PlaneEquation equation):this()
        {
            // The coefficients are copied as given; they are not normalized.
            PlaneEquation = new PlaneEquation(equation.A, equation.B, equation.C, equation.D);
            AxisZ = new Vector3D(equation.A, equation.B, equation.C);
        }
        public Plane(Point3D point,Vector3D normal):this()
        {
            Origin = point;
            // Vector3D is a value type, so this normalizes only the local copy, not the caller's
            // vector.
            normal.Normalize();
            AxisZ = normal;

            // When the normal is +X, crossing it with the X axis would give a zero vector, so
            // fixed in-plane axes are used instead.
            if(Math.Abs(normal.X-1) < 1e-9)
            {
                AxisX = Common.Vector3DEx.AxisY;
                AxisY = Common.Vector3DEx.AxisZ;

            }
            else
            {
                // For normal (0,0,1): axisY = Z×X = (0,1,0), then axisX = Y×Z = (1,0,0).
                var axisY = Vector3D.CrossProduct(AxisZ, Common.Vector3DEx.AxisX);
                axisY.Normalize();

                var axisX = Vector3D.CrossProduct(axisY, AxisZ);
                axisX.Normalize();

                AxisY = axisY;
                AxisX = axisX;
            }

            PlaneEquation = PlaneEquation.Create(Origin, AxisZ);
        }
       
        public Point3D Origin { get; set; }

        public Vector3D AxisX { get; }
        public Vector3D AxisY { get; }
        public Vector3D AxisZ { get; }

        public PlaneEquation PlaneEquation { get; }
        /// <summary>
        /// Removes the part of (input − Origin) that lies along the unit normal. With Origin
        /// (0,0,0), normal Z and input (1,2,5), the dot product is 5, so the result is (1,2,0).
        /// </summary>
        public Point3D Project(Point3D input)
        {
            Vector3D dir = input - Origin;

            // AxisZ may be unnormalized when the plane was built from an equation, so a unit copy
            // is made before projecting.
            Vector3D normal = new Vector3D(AxisZ.X, AxisZ.Y, AxisZ.Z);
            normal.Normalize();

            Vector3D proj = Vector3D.Multiply(normal, Vector3D.DotProduct(dir, normal));
            return input - proj;
        }

        /// <summary>
        /// Signed distance from the plane through Origin: positive on the side the normal points
        /// to, negative on the other side.
        /// </summary>
        public double HeightOfPoint(Point3D point)
        {
            var d = point - Origin;
            
            Vector3D normal = new Vector3D(AxisZ.X, AxisZ.Y, AxisZ.Z);
            normal.Normalize();

            return Vector3D.DotProduct(d, normal);
        }

        public PlaneFitStats Stats { get; set; }

        /// <summary>
        /// Same signed height as HeightOfPoint, reading only entries 0–2 of the vector. The result
        /// is signed, not absolute.
        /// </summary>
        public double DistanceToModel(MathNet.Numerics.LinearAlgebra.Vector<double> point)
        {
            Point3D p = new Point3D(point[0], point[1], point[2]);
            var d = p - Origin;

            Vector3D normal = new Vector3D(AxisZ.X, AxisZ.Y, AxisZ.Z);
            normal.Normalize();

            return Vector3D.DotProduct(d, normal);
        }

        public Vector<double> Center => new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new[] { Origin.X, Origin.Y, Origin.Z });
    }

    public class PlaneEquation
    {
        /// <summary>
        /// Normalizes the normal and sets d = −n·p, so n·x + d = 0 holds on the plane. For point
        /// (0,0,3) and normal (0,0,2) this gives (0,0,1, −3), that is z − 3 = 0.
        /// </summary>
        public static PlaneEquation Create(Point3D point, Vector3D normal)
        {
            normal.Normalize();
            var d = -normal.X* point.X- normal.Y*point.Y- normal.Z * point.Z;
            return new PlaneEquation(normal.X, normal.Y, normal.Z, d);
        }
        public PlaneEquation(double a,double b,double c,double d)
        {
            A = a;
            B = b;
            C = c;
            D = d;

        }

        public double A { get; }
        public double B { get; }
        public double C { get; }
        public double D { get; }

        public override string ToString()
        {
            // N5 formatting follows the current culture and adds group separators.
            return $"{A:N5},{B:N5},{C:N5} | D:{D:N5}";
        }

        public bool IsValid()
        {
            // Only NaN is rejected; infinite coefficients still count as valid.
            return !double.IsNaN(A) && !double.IsNaN(B) && !double.IsNaN(C) && !double.IsNaN(D);
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// The returned plane gets its own fresh Stats from the protected constructor.
        /// </summary>
        public static Plane AsPlane(this PlaneEquation equation,PlaneFitStats stat)
        {
            return new Plane(equation);
        }

        /// <summary>
        /// The cross product of two 3-vectors (see <see cref="MathEx.Extensions.Cross"/>).
        /// </summary>
        public static Vector<double> Cross(Vector<double> left, Vector<double> right) => MathEx.Extensions.Cross(left, right);
    }

    public class Ellipse
    {
        public Ellipse(Point3D center,Plane plane,double radiusX,double radiusY)
        {
            // Values are stored as given, with no checks.
            Center = center;
            Plane = plane;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }
        public Point3D Center { get; }
        public Plane Plane { get; }
        public double RadiusX { get; }
        public double RadiusY { get; }
    }

    public  class CircularCylinderEquation : PointClouds.IManifold
    {
        //Copied From PCL 
        ////http://stackoverflow.com/questions/11082549/does-anyone-have-a-working-code-of-fitcylinder-function-from-pcl-point-cloud-l
        public CircularCylinderEquation(double x0,double y0,double z0, double xDir,double yDir,double zDir,double radius,double height1,double height2)
        {
            // (x0,y0,z0) is a point on the axis and (xDir,yDir,zDir) is the axis direction. Solve
            // passes the maximum axial coordinate as height1 and the minimum as height2.
            this.XOrigin = x0;
            this.YOrigin = y0;
            this.ZOrigin = z0;
            this.XDirection = xDir;
            this.YDirection = yDir;
            this.ZDirection = zDir;
            this.Radius = radius;
            this.Height1 = height1;
            this.Height2 = height2;
        }
        public double XOrigin { get; }
        public double YOrigin { get; }
        public double ZOrigin { get; }
        public Vector<double> Center => new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new[] { XOrigin, YOrigin, ZOrigin});
        public double XDirection { get; }
        public double YDirection { get; }
        public double ZDirection { get; }
        public double Height1 { get; }
        public double Height2 { get; }
        
        public double Radius { get; }


        //Copied https://stackoverflow.com/questions/9605556/how-to-project-a-3d-point-to-a-3d-line
        //Inspired : https://github.com/PointCloudLibrary/pcl/blob/master/out_of_core/include/pcl/outofcore/outofcore_impl.h
        public double DistanceToModel(Vector<double> point)
        {

            // Point-to-line distance |ap × bp| / |ab|, minus the radius. The result is negative
            // inside the cylinder, positive outside, and zero on the surface.
            DenseVector a = new DenseVector(new[] { XOrigin, YOrigin, ZOrigin });
            // The length of ab cancels in the ratio, so only its direction matters, provided
            // Height2 ≠ Height1. The heights themselves do not bound the distance.
            DenseVector b = a + (Height2 - Height1) * new DenseVector(new[] { XDirection, YDirection, ZDirection});
            
            var ap = point - a;
            var bp = point - b;
            var ab = b - a;

            var cross = ap.Cross(bp);
            // Example: axis through the origin along Z, Height2 − Height1 = −2, radius 1, point
            // (3,0,0). Then ap=(3,0,0), bp=(3,0,2) and cross=(0,−6,0); 6/2 − 1 = 2.
            var result = (cross.L2Norm() / ab.L2Norm()) - Radius;
            return result;
        }

        /// <summary>
        /// All-NaN sentinel returned by Solve when the iteration diverges. It is a static field
        /// shared by every caller.
        /// </summary>
        public static CircularCylinderEquation Invalid = new CircularCylinderEquation(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
    }

    //Note that this is a clone of PCL such that Only the fitting occurs here.
    public class CylinderFit
    {
        //http://stackoverflow.com/questions/11082549/does-anyone-have-a-working-code-of-fitcylinder-function-from-pcl-point-cloud-l
        public static Vector Cross(Vector left,Vector right)
        {


            // Any input other than exactly three entries throws.
            if (left.Count != 3 || right.Count != 3)
            {
                throw new Exception("Vectors must have a length of 3.");
            }

            Vector v = new DenseVector(3);    /* vector cross */

            v[0] = left[1] * right[2] - left[2] * right[1];
            v[1] = -left[0] * right[2] + left[2] * right[0];
            v[2] = left[0] * right[1] - left[1] * right[0];

            return v;
        }
         
        /// <summary>
        /// Rotation that takes unit vector a onto unit vector b: R = I + [v]× + [v]×²/(1 + a·b)
        /// with v = a×b. For a=(1,0,0) and b=(0,0,1), v=(0,−1,0) and R·a = (1,0,0) + (0,0,1) +
        /// (−1,0,0) = (0,0,1).
        /// </summary>
        public static Matrix<double> GetRotationMatrix(Vector a, Vector b)
        {
            var v = Cross(a, b); //a x b
            var c = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]); //length of cross
            var d = a.DotProduct(b); // a . b
            // v is a rotation axis by angle theta from a to b.
            var hx = new DenseMatrix(3, 3);
            hx[0, 1] = -v[2];
            hx[0, 2] = v[1];
            hx[1, 0] = v[2];
            hx[1, 2] = -v[0];
            hx[2, 0] = -v[1];
            hx[2, 1] = v[0];
            return DenseMatrix.CreateIdentity(3) + hx + hx * hx * (1.0 / (1.0 + d));

        }
        /// <summary>
        /// Each pass rotates the current axis onto Z and linearizes the radial residual in five
        /// unknowns: the axis-point shift in x and y, the axis tilt in x and y, and the radius
        /// change. It then applies the step back in the original frame.
        /// </summary>
        public CircularCylinderEquation Solve(IList<Vector<double>> points)
        {


            Vector<double> centre;
            // The points are shifted by the vector returned in centre, and centre is added back to
            // the axis point in every result that is not Invalid.
            var centred_points = points.CenterPoints(out centre);
            
            //Initial Estimates
            double nx, ny, nz, px, py, pz, rad;
            InitialEstimate(centred_points, out nx, out ny, out nz, out px, out py, out pz, out rad);

            
            double minh = double.MaxValue;
            double maxh = double.MinValue; //min and max height of the points
            // iterations of GaussNewton
            int iter = 0;
            while(true)
            {

                // First, rotate the points and center on point/normal axis.
                var rotationMatrix = GetRotationMatrix(new DenseVector(new[] { nx, ny, nz }), new DenseVector(new[] { 0d, 0d, 1d }));
                // R is orthogonal, so its transpose is its inverse and maps rotated offsets back
                // to the centred frame.
                var invRotationMatrix = rotationMatrix.Transpose();

                // Set normal to z-axis unit vector.
                nx = 0; ny = 0; nz = 1;
              

                #region Gauss Newton
                DenseMatrix jacobian = new DenseMatrix(centred_points.Count, 5);
                DenseVector residuals = new DenseVector(centred_points.Count);
                // The heights are reset every pass, so the returned values come from the last
                // pass. They are measured along the axis from the axis point used in that pass.
                minh = double.MaxValue;
                maxh = double.MinValue;

                for (int i = 0; i < centred_points.Count; i++)
                {
                    

                    double dx = centred_points[i][0] - px;
                    double dy = centred_points[i][1] - py;
                    double dz = centred_points[i][2] - pz;

                    // Each point is taken relative to the current axis point, then rotated so the
                    // axis runs along Z.
                    Vector<double> v1 = rotationMatrix * new DenseVector(new[] { dx , dy , dz });

                    double x = v1[0];
                    double y = v1[1];
                    double z = v1[2];

                    // keep track of min and max height ("h") in axis direction
                    if (z > maxh)
                        maxh = z;
                    if (z < minh)
                        minh = z;

                    // With n = (0,0,1), vp = (y, −x, 0), so vn reduces to √(x²+y²), the radial
                    // distance from the axis.
                    double vp1 = nz*y - ny*z;
                    double vp2 = nx*z - nz*x;
                    double vp3 = ny*x - nx*y;
                    double vn = Math.Sqrt(vp1*vp1+vp2*vp2+vp3*vp3)/Math.Sqrt(nx*nx+ny*ny+nz*nz);
                    jacobian[i, 0] = -x / vn;
                    jacobian[i, 1] = -y / vn;
                    jacobian[i, 2] = -x * z / vn;
                    jacobian[i, 3] = -y * z / vn;
                    jacobian[i, 4] = -1;
                    // The residual is zero when a point lies exactly on the current cylinder
                    // surface.
                    residuals[i] = vn - rad;

                }
                //jte is 5 by n and jt is n by 5 so jte_jt is 5 by 5
                var jt = jacobian.Transpose();
                // Normal equations (JᵀJ)⁻¹Jᵀ(−r); JᵀJ is 5×5 and can only be full rank with at
                // least five points.
                Vector<double> estimate = (jt * jacobian).Inverse() * jt * -residuals;
                // The third component keeps the shift perpendicular to the new direction (e2, e3,
                // 1): e0·e2 + e1·e3 − e0·e2 − e1·e3 = 0.
                Vector<double> shift = invRotationMatrix * new DenseVector(new[] { estimate[0], estimate[1], -estimate[0] * estimate[2] - estimate[1] * estimate[3] });
                px += shift[0];
                py += shift[1];
                pz += shift[2];
                // The tilted axis (e2, e3, 1) is rotated back and then renormalized to unit
                // length.
                Vector<double> v2 = invRotationMatrix * new DenseVector(new[] { estimate[2], estimate[3], 1 });
                nx = v2[0];
                ny = v2[1];
                nz = v2[2];
                double norm = Math.Sqrt(nx * nx + ny * ny + nz * nz);

                nx /= norm;
                ny /= norm;
                nz /= norm;
                rad += estimate[4];
                #endregion

               
                
                // Convergence Criteria
                if (Math.Abs(estimate[0]) < 0.0001d && Math.Abs(estimate[1]) < 0.0001d &&
                    Math.Abs(estimate[4]) < 0.00001d)
                    return new CircularCylinderEquation(px + centre[0], py + centre[1], pz + centre[2], nx , ny , nz , rad , maxh , minh );

                // Divergence check: any step component above 100000, or NaN, gives Invalid.
                if (estimate.Enumerate().Any(i => i > 100000 || double.IsNaN(i)))
                    return CircularCylinderEquation.Invalid;

                // The post-increment allows passes with iter = 0 through 10, so at most eleven
                // steps. The last estimate is returned even if it has not converged.
                if (iter++ >= 10)
                    return new CircularCylinderEquation(px + centre[0], py + centre[1], pz + centre[2], nx , ny , nz , rad , maxh , minh );

            }
        }
        /// <summary>
        /// Algebraic fit of a general quadric with the x² coefficient fixed at 1. The cylinder
        /// axis, axis point and radius are then read from its coefficients.
        /// </summary>
        public void InitialEstimate(IList<Vector<double>> points, out double nx, out double ny, out double nz, out double px, out double py, out double pz, out double rad)
        {

            // There are nine unknowns, so at least nine points are needed for AᵀA to be
            // invertible.
            DenseMatrix A = new DenseMatrix(points.Count(), 9);
            DenseMatrix Z = new DenseMatrix(points.Count(), 1);
            // z = ax^2 + by^2 + cxy + dxz + eyz + fx + gy + h
            for (int row = 0; row < points.Count; row++)
            {
                var x = points[row][0];
                var y = points[row][1];
                var z = points[row][2];
                
                A[row,0] = y * y; //by
                A[row,1] = z * z; //cz
                A[row,2] = x * y; //dxy
                A[row,3] = x * z; //exz
                A[row,4] = y * z; //fyz
                A[row,5] = x;        //gx
                A[row,6] = y;         //hy
                A[row,7] = z;         //iz
                A[row,8] = 1;

                // The x² term is moved to the right-hand side, so the solution vector holds the
                // y², z², xy, xz, yz, x, y, z and constant coefficients.
                Z[row,0] = -x * x; //ax^2
            }

            var At = A.Transpose();
            var mat_At_z = (At * A).Inverse() * At * Z;

            var a = mat_At_z[0,0];
            var b = mat_At_z[1,0];
            var c = mat_At_z[2,0];
            var d = mat_At_z[3,0];
            var e = mat_At_z[4,0];
            var f = mat_At_z[5,0];
            var g = mat_At_z[6,0];
            var h = mat_At_z[7,0];
            var i = mat_At_z[8,0];

            // Solutions of partial dervatives = 0
            //rotation axis
            var denom1 = 2 / (1 + a + b);
            // For a unit axis n, the diagonal terms of a cylinder quadric sum to 2. Dividing by
            // the x² coefficient gives 1 + a + b = 2/(1 − nx²), so denom1 = 1 − nx², and scaling
            // by denom1 restores the unnormalized coefficients. For example, c·denom1 = −2·nx·ny.
            var d_denom1 = denom1 * d;
            var e_denom1 = denom1 * e;
            var f_denom1 = denom1 * f;
            var g_denom1 = denom1 * g;
            var h_denom1 = denom1 * h;
            var a_denom1 = denom1 * a;
            var b_denom1 = denom1 * b;
            var c_denom1 = denom1 * c;
            var i_denom1 = denom1 * i;

            // The special-case tests below compare coefficients through EQ with this 1e-05
            // tolerance.
            var epsilon = (RealExtensions.Epsilon)1e-05;

            double ax, ay, az;

            if (c.EQ(0, epsilon) && d.EQ(0, epsilon) && e.EQ(0, epsilon) && a.EQ(1, epsilon))
            {
                ax = 0;
                ay = 0;
                az = 1; //cylinder vertical;
            }
            else if (c.EQ(0, epsilon) && d.EQ(0, epsilon) && e.EQ(0, epsilon) && b.EQ(1, epsilon))
            {
                ax = 0;
                ay = 1;
                az = 0; //cylinder horizontal
            }
            else if (denom1.EQ(1, epsilon))
            {
                // denom1 ≈ 1 means nx ≈ 0, so the axis is solved through y or z instead, avoiding
                // division by ax.
                if (a_denom1.EQ(1, epsilon))
                {
                    az = Math.Sqrt(1 - b_denom1);
                    ax = d_denom1 / (-2 * az);
                    ay = e_denom1 / (-2 * az);
                }
                else
                {
                    // Here a·denom1 = 1 − ny², so ay is found first and the other components
                    // follow from the xy and yz terms.
                    ay = Math.Sqrt(1 - a_denom1);
                    ax = c_denom1 / (-2 * ay);
                    az = e_denom1 / (-2 * ay);
                }
            }
            else
            {
                // General case: ax^2 = 1 - denom1, and the other components come from the
                // cross-term coefficients. Math.Sqrt of a negative value, or ax being zero,
                // gives NaN or infinity, which propagates into the Gauss-Newton guard.
                ax = Math.Sqrt(1 - denom1);
                ay = c_denom1 / (-2 * ax);
                az = d_denom1 / (-2 * ax);
            }

            // The axis is scaled to unit length before it is used in the axis-point system below.
            var magnitude = Math.Sqrt(ax * ax + ay * ay + az * az); //magnitude of rotation axis

            //(ax,ay,az) = normal axis of rotation -> nx,ny,nz;
            nx = ax / magnitude;
            ny = ay / magnitude;
            nz = az / magnitude;

            A = new DenseMatrix(4, 3);
            Z = new DenseMatrix(4, 1);
            

            // The linear terms of the quadric equal −2(I − nnᵀ)p, so the first three rows match
            // them against the scaled x, y and z coefficients.
            A[0,0] = -2 * (ny * ny + nz * nz);
            A[0,1] = 2 * nx * ny;
            A[0,2] = 2 * nx * nz;
            A[1,0] = 2 * nx * ny;
            A[1,1] = -2 * (nx * nx + nz * nz);
            A[1,2] = 2 * ny * nz;
            A[2,0] = 2 * nx * nz;
            A[2,1] = 2 * ny * nz;
            A[2,2] = -2 * (nx * nx + ny * ny);

            // The axis point is fixed only up to a slide along n, so this row asks for n·p = 0,
            // the point on the axis nearest the centred origin.
            A[3,0] = nx;
            A[3,1] = ny;
            A[3,2] = nz;

            At = A.Transpose();

            Z[0,0] = f_denom1;
            Z[1,0] = g_denom1;
            Z[2,0] = h_denom1;
            Z[3,0] = 0;

            mat_At_z = (At * A).Inverse() * At * Z;
            px = mat_At_z[0,0];
            py = mat_At_z[1,0];
            pz = mat_At_z[2,0];


            // The constant term equals pᵀ(I − nnᵀ)p − r², so r = √(pᵀ(I − nnᵀ)p − i·denom1). A
            // negative value under the root gives NaN.
            var denom2 = Math.Sqrt((ny * ny + nz * nz) * px * px + (nx * nx + nz * nz) * py * py + (nx * nx + ny * ny) * pz * pz - 2 * ny * nz * py * pz - 2 * nx * nz * pz * px - 2 * nx * ny * px * py - i_denom1);
            rad = denom2;

        }

    }
}
