/*
 * Keeps a coordinate list together with a subset of its indices, plus per-position used and
 * selected flags for viewing and editing. Two index spaces meet here. Coordinates and Intensities
 * are read by cloud index, while IsUsed, IsSelected and the visual indices are positions within
 * the indices list; indices[position] converts one to the other. Selection calls mark positions,
 * and SetUsed, SetNotUsed or CropTo then fold them into IsUsed and clear the selection. The point,
 * color and range methods read only used positions.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.KdTree;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace ElleVo.MathEx.PointClouds
{
    public class SpatialPointCloud
    {
        #region Constructors

        /// <summary>
        /// The coordinate, intensity and index lists are stored by reference, not copied. Both flag
        /// arrays get one slot per index, and every point starts used and unselected.
        /// </summary>
        public SpatialPointCloud(IList<Vector<double>> pointCloud, IList<ushort> intensities, List<int> indices) 
        {
            Coordinates = pointCloud;
            this.indices = indices;

            Intensities = intensities;
            IsUsed = new bool[indices.Count];
            IsSelected = new bool[indices.Count];
            AcceptAll();
        }

        #endregion Constructors

        #region Properties

        public IList<Vector<double>> Coordinates { get; }

        /// <summary>
        /// Index of the original points, not all points are used
        /// </summary>
        private List<int> indices { get; }

        public int TotalPoints { get { return indices.Count; } }

        public bool[] IsUsed { get; private set; }

        public bool[] IsSelected { get; private set; }

        public IList<ushort> Intensities { get; }

        public KdTree<int> KdTree { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only the first three coordinates go into the tree, keyed to cloud indices; KdTree stays
        /// null until this runs.
        /// </summary>
        public void CreateKdTree()
        {
            KdTree = new KdTree<int>(3);

            foreach (var i in indices)
            {
                var p = Coordinates[i];
                var pos = new[] { p[0], p[1], p[2] };
                KdTree.AddPoint(pos, i);
            }
        }

        public bool HasChanges { get; private set; }

        /// <summary>
        /// Snapshots both index lists before Clear, since other may hold the very same list object,
        /// then stores the distinct union through the Sort extension. The other cloud's indices are
        /// read against this cloud's Coordinates, and every flag is reset: all used, none selected.
        /// </summary>
        public void Merge(SpatialPointCloud other)
        {
            var a = indices.ToList(); var b = other.indices.ToList();
            indices.Clear();
            indices.AddRange(a.Concat(b).Distinct().Sort());
            IsUsed = new bool[TotalPoints];
            IsSelected = new bool[TotalPoints];
            AcceptAll();
        }

        /// <summary>
        /// Marks every position unused; the selection is left as it is.
        /// </summary>
        public void Clear()
        {
            Array.Clear(IsUsed, 0, IsUsed.Length);
        }

        public void AcceptAll()
        {
            // initialize (force Memset)
            Util.Memset(IsUsed, true, IsUsed.Length);
            ClearSelection();
        }

        /// <summary>
        /// Positions are added to the existing selection rather than replacing it, and an empty
        /// list changes nothing.
        /// </summary>
        public void SetSelection(List<int> selectedItems)
        {
            if (selectedItems.Any())
            {
                foreach (var i in selectedItems)
                    IsSelected[i] = true;

                HasSelection = true;
            }
        }

        public bool HasSelection { get; private set; }

        public void ClearSelection()
        {
            Array.Clear(IsSelected, 0, IsSelected.Length);
            HasSelection = false;
        }

        // remove selection
        public void SetNotUsed()
        {
            // Selected positions become unused, unselected ones keep their state, and the
            // selection is then cleared.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            for (var i = 0; i < TotalPoints; i++)
                if (IsSelected[i]) IsUsed[i] = false;

            sw.Stop();
            Trace.WriteLine($"Set not used {sw.Elapsed}");
            ClearSelection();
        }

        // add selection
        public void SetUsed()
        {
            if (!HasSelection) return;

            Stopwatch sw = new Stopwatch(); 
            sw.Start();

            for (var i = 0; i < TotalPoints; i++)
                if (IsSelected[i]) IsUsed[i] = true;

            sw.Stop();
            Trace.WriteLine($"Set used {sw.Elapsed}");
            ClearSelection();
        }

        // keep only selection
        public void CropTo()
        {
            // Order matters: Clear marks every position unused, then SetUsed turns only the
            // selected ones back on. Without a selection nothing changes, and HasChanges keeps its
            // value.
            if (!HasSelection) return;

            Clear();
            SetUsed();
            HasChanges = true;
        }

        public float[] GetPointArray()
        {
            // Holds three floats per used position, in position order. Example: IsUsed {true,
            // false, true, true} gives 9 floats holding positions 0, 2 and 3.
            var data = new float[IsUsed.Count(s => s) * 3];

            var index = 0;
            for (var i =0; i< indices.Count; i++)
            {
                if (IsUsed[i])
                {
                    var idx = indices[i];
                    data[index++] = (float)Coordinates[idx][0];
                    data[index++] = (float)Coordinates[idx][1];
                    data[index++] = (float)Coordinates[idx][2];
                }
            }

            return data;
        }

        public SpatialPointCloud TransformBy(double[,] rotation, double[] translation)
        {
            // Builds the 4×4 homogeneous matrix with the 3×3 rotation in the top-left and the
            // translation in column 3, so each point p maps to R·p + t.
            var h = DenseMatrix.CreateIdentity(4);
            var m = DenseMatrix.OfArray(rotation);
            h.SetSubMatrix(0, 0, m);
            h.SetColumn(3, new[] { translation[0], translation[1], translation[2], 1 });

            // Every coordinate in the list is transformed, not only the indexed ones. The new
            // cloud shares Intensities and the indices list with this one, and its flags start
            // fresh.
            var cloudXYZ1 = Extensions.Homogoneous(DenseMatrix.OfRowVectors(Coordinates));
            var cloudXYZT = h * cloudXYZ1.Transpose();
            var output = Extensions.Euclidian(cloudXYZT.Transpose());

            return new SpatialPointCloud(output.EnumerateRows().ToList(), Intensities, indices);
        }


        // This provides indexes in the visual space
        public IEnumerable<int> UsedVisualIndices
        {
            get
            {
                for (var i = 0; i < indices.Count; i++)
                    if (IsUsed[i]) yield return i;
            }
        }

        /// <summary>
        /// Yields cloud indices, while UsedVisualIndices yields positions.
        /// </summary>
        public IEnumerable<int> UsedIndices
        {
            get
            {
                for (var i = 0; i < indices.Count; i++)
                {
                    if (IsUsed[i])
                        yield return indices[i];
                }
            }
        }

        public IEnumerable<int> SelectedIndices
        {
            get
            {
                for (var i = 0; i < indices.Count; i++)
                {
                    if (IsSelected[i])
                        yield return indices[i];
                }
            }
        }

        // This provides indexes in the visual space
        public IEnumerable<int> SelectedVisualIndices
        {
            get
            {
                for (var i = 0; i < indices.Count; i++)
                {
                    if (IsSelected[i])
                        yield return i;
                }
            }
        }

        /// <summary>
        /// Returns one color per position: used points are colored by z through the brush and
        /// unused ones are black. Both branches advance index, so it always equals i.
        /// </summary>
        public System.Windows.Media.Color[] GetZColorArray(ColormapBrush brush)
        {
            var colors = new System.Windows.Media.Color[indices.Count];

            var index = 0;
            for (var i = 0; i < indices.Count; i++)
            {
                if (IsUsed[i])
                {
                    var idx = indices[i];
                    var z = Coordinates[idx][2];
                    var color = brush.GetBrush(z).Color;
                    colors[index++] = color;
                }
                else
                    colors[index++] = Colors.Black;
            }

            return colors;
        }

        /// <summary>
        /// indexArray holds positions, and colorArray needs three bytes per entry, written as R, G,
        /// B in indexArray order.
        /// </summary>
        public void UpdateColorArray(byte[] colorArray, int[] indexArray, ColormapBrush brush)
        {
            var arrayIndex = 0;
            for (var j =0; j < indexArray.Length; j++)
            {
                var i = indexArray[j];
                var color = Colors.Black;

                if (IsUsed[i])
                {
                    var idx = indices[i];
                    var z = Coordinates[idx][2];
                    color = brush.GetBrush(z).Color;
                }

                colorArray[arrayIndex + 0] = color.R;
                colorArray[arrayIndex + 1] = color.G;
                colorArray[arrayIndex + 2] = color.B;
                arrayIndex += 3;
            }
        }

        public System.Windows.Media.Color[] GetIntensityColorArray(ColormapBrush brush)
        {
            var colors = new System.Windows.Media.Color[indices.Count];

            for (var i = 0; i < indices.Count; i++)
            {
                if (IsUsed[i])
                {
                    var intensity = Intensities[indices[i]];
                    var color = brush.GetBrush(intensity).Color;
                    colors[i] = color;
                }
                else
                    colors[i] = Colors.Black;
            }

            return colors;
        }

        /// <summary>
        /// Widens the given range with the z values of used points, and updated bounds pass through
        /// float. Example: range (0, 1) and a used z of 1.5 return (0, 1.5).
        /// </summary>
        public Range UpdateZRange(double minZ, double maxZ)
        {
            var index = 0;
            foreach (var i in indices)
            {
                if (IsUsed[index])
                {
                    var z = Coordinates[i][2];
                    if (z > maxZ) maxZ = (float)z;
                    if (z < minZ) minZ = (float)z;
                }

                index++;
            }

            return new Range(minZ, maxZ);
        }

        /// <summary>
        /// Applies the same widening to the intensities of used points; index tracks the position
        /// for IsUsed, while i is the cloud index for Intensities.
        /// </summary>
        public Range UpdateIntensityRange(double minZ, double maxZ)
        {
            var index = 0;
            foreach (var i in indices)
            {
                if (IsUsed[index])
                {
                    var value = Intensities[i];
                    if (value > maxZ) maxZ = value;
                    if (value < minZ) minZ = value;
                }

                index++;
            }

            return new Range(minZ, maxZ);
        }

        /// <summary>
        /// z only in range of used indices
        /// </summary>
        /// <returns>minZ, maxZ</returns>
        public Range GetZRange()
        {
            // With no used points the result stays (double.MaxValue, double.MinValue), so Min >
            // Max marks an empty range.
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            var index = 0;
            foreach (var i in indices)
            {
                if (IsUsed[index])
                {
                    var z = Coordinates[i][2];
                    if (z > maxZ) maxZ = (float)z;
                    if (z < minZ) minZ = (float)z;
                }

                index++;
            }

            return new Range(minZ, maxZ);
        }


        #endregion Methods
    }

    public struct Range
    {
        public Range(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }
        public double Max { get; set; }
    }


        //http://stackoverflow.com/questions/8658290/high-performance-fill-of-byte-array-in-c-charp
    public static class Util
    {
        private static Action<nint, bool, int> MemsetDelegate;

        /// <summary>
        /// Emits a static method that loads the address, the value and a byte count and runs
        /// initblk, filling that many bytes with the value.
        /// </summary>
        static Util()
        {
            var dynamicMethod = new DynamicMethod("Memset", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.Static, System.Reflection.CallingConventions.Standard, null, new[] { typeof(nint), typeof(bool), typeof(int) }, typeof(Util), true);
            var generator = dynamicMethod.GetILGenerator();
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Ldarg_2);
            generator.Emit(OpCodes.Initblk);
            generator.Emit(OpCodes.Ret);

            MemsetDelegate = (Action<nint, bool, int>)dynamicMethod.CreateDelegate(typeof(Action<nint, bool, int>));
        }

        /// <summary>
        /// Pins the array so its address stays fixed while raw memory is written, then frees the
        /// handle. Each bool array element takes one byte, so length counts elements. initblk
        /// checks no bounds, so length must not exceed array.Length.
        /// </summary>
        public static void Memset(bool[] array, bool what, int length) 
        {
            GCHandle gch = GCHandle.Alloc(array, GCHandleType.Pinned);
            MemsetDelegate(gch.AddrOfPinnedObject(), what, length);
            gch.Free();
        }

        // fasted https://stackoverflow.com/questions/8658290/high-performance-fill-of-byte-array-in-c-sharp?page=1 on .Net 4.6
        public static void ForMemset(bool[] array, bool what, int length)
        {
            // Plain loop version; a length beyond the array raises IndexOutOfRangeException.
            for (int i = 0; i < length; i++)
            {
                array[i] = what;
            }
        }
    }

}
