/*
 * Declares an internal class whose write and read methods are grouped by region: type and
 * precision, extended dimensions, size, bounding box and ID lists. The method bodies hold no
 * statements, so calling them reads, writes or changes nothing.
 */
namespace ElleVo.Common.Cad
{
    internal class Tcad
    {
        #region TypeAndPrecision

        public void WriteTypeAndPrecision()
        {
        }

        public void ReadTypeAndPrecision()
        {
        }

        #endregion TypeAndPrecision

        #region ExtendedPrecisionDimensions

        public void WriteExtendedDimensions()
        {
        }

        public void ReadExtendedDimensions()
        {
        }

        #endregion ExtendedPrecisionDimensions

        #region Size

        public void WriteSize()
        {
        }

        #endregion Size

        #region BoundingBox

        private void WriteBoundingBox()
        {
        }

        private void ReadBoundingBox()
        {
        }

        #endregion BoundingBox

        #region IDLists

        private void WriteIdList()
        {
        }

        private void ReadIdList()
        {
        }

        #endregion IDLists
    }
}
