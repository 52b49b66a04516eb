/*
 * Keeps one depth cell's depth, four velocity values and four bytes each of the CM, EI and PG
 * readings. Velocities and depth are fixed at construction, while the byte readings and the
 * accepted flag can be changed later.
 */
namespace ElleVo.AdcpProfiler.Models.Processing
{
    public class RawSample
    {
        public RawSample(
            double depth, double velX, double velY, double velZ, double velError,
            byte cm1, byte cm2, byte cm3, byte cm4,
            byte ei1, byte ei2, byte ei3, byte ei4,
            byte pg1, byte pg2, byte pg3, byte pg4,
            bool accepted = true)
        {
            Accepted = accepted;
            Depth = depth;
            VelX = velX;
            VelY = velY;
            VelZ = velZ;
            VelError = velError;
            CM1 = cm1;
            CM2 = cm2;
            CM3 = cm3;
            CM4 = cm4;
            EI1 = ei1;
            EI2 = ei2;
            EI3 = ei3;
            EI4 = ei4;
            PG1 = pg1;
            PG2 = pg2;
            PG3 = pg3;
            PG4 = pg4;
        }

        public double Depth { get; }

        public double VelX { get; }

        public double VelY { get; }

        public double VelZ { get; }

        public double VelError { get; }

        public byte CM1 { get; set; }

        public byte CM2 { get; set; }

        public byte CM3 { get; set; }

        public byte CM4 { get; set; }

        public byte EI1 { get; set; }

        public byte EI2 { get; set; }

        public byte EI3 { get; set; }

        public byte EI4 { get; set; }

        public byte PG1 { get; set; }

        public byte PG2 { get; set; }

        public byte PG3 { get; set; }

        public byte PG4 { get; set; }

        public bool Accepted { get; set; }
    }
}
