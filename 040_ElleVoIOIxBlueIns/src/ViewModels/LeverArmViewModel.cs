/*
 * Converts lever-arm offsets between a forward/right/down Engineering3D frame (X, Y, Z) and an INS
 * frame (LV1, LV2, LV3) stored in the same inherited fields. It also wraps one such offset as an
 * editable row. The row keeps both views, Offset and InsOffset, and each per-axis setter writes
 * one view and then pushes the matching value into the other. The exchange stops when the target
 * already holds that value. Changes are detected against a baseline set at construction and
 * advanced by SaveChanges.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Class to convert a Engineering3D to an InsEngineering3D - which is a coordinate system that reorders the axis
    /// </summary>
    public class InsEngineering3D : Engineering3D
    {
        /// <summary>
        /// Values are stored as given: LV1 in X, LV2 in Y, LV3 in Z.
        /// </summary>
        public InsEngineering3D(Length lv1,Length lv2,Length lv3)
        {
            LV1 = lv1;
            LV2 = lv2;
            LV3 = lv3;
        }

        /// <summary>
        /// Copies X, Y, Z straight into LV1, LV2, LV3 with no reordering, unlike
        /// InsFromEngineering3D.
        /// </summary>
        public InsEngineering3D(Engineering3D eng)
        {
            LV1 = eng.X;
            LV2 = eng.Y;
            LV3 = eng.Z;
        }

        /// <summary>
        /// LV1 to LV3 are aliases of the inherited X, Y, Z, with no separate storage.
        /// </summary>
        public Length LV1
        {
            get => X;
            set => X = value;
        }

        public Length LV2
        {
            get => Y;
            set => Y = value;
        }

        public Length LV3
        {
            get => Z;
            set => Z = value;
        }

        /// <summary>
        /// LV1 = Y, LV2 = X.Inverse(), LV3 = Z. Example: X = 1 m, Y = 2 m, Z = 3 m gives LV1 = 2 m,
        /// LV2 = (1 m).Inverse(), LV3 = 3 m.
        /// </summary>
        public static InsEngineering3D InsFromEngineering3D(Engineering3D source)
        {
            return new InsEngineering3D(source.Y, source.X.Inverse(), source.Z);
        }

        /// <summary>
        /// Reverses InsFromEngineering3D: X = LV2.Inverse(), Y = LV1, Z = LV3.
        /// </summary>
        public static Engineering3D FromInsEngineering3D(InsEngineering3D source)
        {
            return new Engineering3D
            {
                X = source.LV2.Inverse(),
                Y = source.LV1,
                Z = source.LV3,
            };
        }

        public override string ToString()
        {
            return string.Format("LV1: {0}, LV2: {1}, LV3: {2}", LV1.ToDistance().ToString(Length.DisplayDistanceFormat), LV2.ToDistance().ToString(Length.DisplayDistanceFormat), LV3.ToDistance().ToString(Length.DisplayDistanceFormat));
        }
    }

    /// <summary>
    /// view model to set the lever arm of the ins device  
    /// </summary>
    internal class LeverArmViewModel : SaveableScreen
    {
        /// <summary>
        /// Baseline for HasChanges: the instance passed in at construction, replaced by a fresh
        /// copy on each SaveChanges.
        /// </summary>
        private InsEngineering3D originalOffset;
        private string name;
        private Engineering3D offset;
        /// <summary>
        /// The fields offset and insOffset are kept in step. Each whole-offset setter assigns the
        /// other field directly rather than through its property, so only one conversion runs.
        /// </summary>
        private InsEngineering3D insOffset;
        public LeverArmViewModel(string name, InsEngineering3D insOffset) :base(DialogButtons.Ok|DialogButtons.Cancel)
        {
            this.name = name;
            this.originalOffset = insOffset;
            // Edits go to a copy, leaving the baseline object untouched by the axis setters;
            // setting InsOffset also derives offset.
            this.InsOffset = new InsEngineering3D(insOffset);
        }

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyOfPropertyChange("Name");
                }
            }
        }
        public Engineering3D Offset
        {
            get => offset;
            set
            {
                if (offset != value)
                {
                    offset = value;
                    insOffset = InsEngineering3D.InsFromEngineering3D(value);
                    NotifyOfPropertyChange("Offset");
                    NotifyOfPropertyChange(()=>InsOffset);
                }
            }
        }

        public InsEngineering3D InsOffset
        {
            get => insOffset;
            set
            {
                if (insOffset != value)
                {
                    insOffset = value;
                    offset = InsEngineering3D.FromInsEngineering3D(value);
                    NotifyOfPropertyChange("InsOffset");
                    NotifyOfPropertyChange(() => Offset);
                }
            }
        }

        /// <summary>
        /// Setting X writes Offset.X, then sets LV2 to value.Inverse(). The LV2 setter calls back
        /// into X with the Inverse of that, and the exchange stops once X already holds the value.
        /// X notifies even when nothing changed.
        /// </summary>
        public Length X //forward
        {
            get => Offset.X;
            set
            {
                if (Offset.X != value)
                {
                    Offset.X = value;
                    LV2 = value.Inverse();
                }
                NotifyOfPropertyChange("X");
            }
        }

        public Length Y//Right
        {
            get => Offset.Y;
            set
            {
                if (Offset.Y != value)
                {
                    Offset.Y = value;
                    LV1 = value;
                }
                NotifyOfPropertyChange("Y");
            }
        }
        public Length Z //Down
        {
            get => Offset.Z;
            set
            {
                if (Offset.Z != value)
                {
                    Offset.Z = value;
                    LV3 = value;
                }
                NotifyOfPropertyChange("Z");
            }
        }

        /// <summary>
        /// Setting LV1 writes InsOffset.LV1, then Y. Y sets LV1 back, finds the same value and
        /// stops.
        /// </summary>
        public Length LV1
        {
            get => InsOffset.LV1;
            set
            {
                if (InsOffset.LV1 != value)
                {
                    InsOffset.LV1 = value;
                    Y = value;
                     NotifyOfPropertyChange("LV1");
                }
            }
        }
        public Length LV2
        {
            get => InsOffset.LV2;
            set
            {
                if (InsOffset.LV2 != value)
                {
                    InsOffset.LV2 = value;
                    X = value.Inverse();
                    NotifyOfPropertyChange("LV2");
                }
            }
        }
        public Length LV3
        {
            get => InsOffset.LV3;
            set
            {
                if (InsOffset.LV3 != value)
                {
                    InsOffset.LV3 = value;
                    Z = value;
                    NotifyOfPropertyChange("LV3");
                }
            }
        }

        /// <summary>
        /// Compares the current InsOffset with the baseline using the type's != operator.
        /// </summary>
        public override bool HasChanges()
        {
            return ((InsOffset != originalOffset));
        }

        public override void SaveChanges()
        {
            // Takes a new copy so later axis edits on insOffset do not move the baseline.
            originalOffset = new InsEngineering3D(insOffset);
        }

        /// <summary>
        /// overridden to disable parent 
        /// </summary>
        public override void RevertChanges()
        {
        }
    }
}
