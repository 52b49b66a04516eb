using System.ComponentModel;

namespace ElleVo.IO.QuavevikEvnevio
{
    /// <summary>
    /// The card slots a head can sit in (<see cref="SlotReplyHeader.MinSlotNumber"/> to
    /// <see cref="SlotReplyHeader.MaxSlotNumber"/>); the value is the slot number.
    /// </summary>
    public enum SlotNumber
    {
        [Description("Slot 0")] Slot0 = 0,
        [Description("Slot 1")] Slot1 = 1,
        [Description("Slot 2")] Slot2 = 2,
        [Description("Slot 3")] Slot3 = 3,
        [Description("Slot 4")] Slot4 = 4,
        [Description("Slot 5")] Slot5 = 5,
        [Description("Slot 6")] Slot6 = 6,
        [Description("Slot 7")] Slot7 = 7,
        [Description("Slot 8")] Slot8 = 8,
        [Description("Slot 9")] Slot9 = 9,
        [Description("Slot 10")] Slot10 = 10,
        [Description("Slot 11")] Slot11 = 11,
        [Description("Slot 12")] Slot12 = 12
    }
}
