/*
 * Checks how DialogButtonsViewModel drives an ISaveable through OK, Cancel and Apply. It also
 * checks how the button mode and the edit state enable OK and Apply. Editor derives from
 * SaveableScreen and reaches the view model through DialogButtonsViewModel. Saveable implements
 * ISaveable directly and records whether TryClose was called and with what result. Both classes
 * clear Dirty on save and on revert, so a second Apply finds nothing left to save.
 */
using ElleVo.Framework.ViewModels;
using Xunit;

namespace ElleVo.Framework.Tests
{
    public class SaveableScreenTests
    {
        /// <summary>
        /// Dirty and Valid set the answers that HasChanges and IsValid give; Saves and Reverts
        /// count how often the view model called back.
        /// </summary>
        private class Editor : SaveableScreen
        {
            public Editor(DialogButtons buttons) : base(buttons) { }

            public bool Dirty { get; set; }
            /// <summary>
            /// It starts true, so only a case that sets it false sees an invalid screen.
            /// </summary>
            public bool Valid { get; set; } = true;
            public int Saves { get; private set; }
            public int Reverts { get; private set; }

            public override bool HasChanges() => Dirty;
            public override void SaveChanges() { Saves++; Dirty = false; }
            public override void RevertChanges() { Reverts++; Dirty = false; }
            public override bool IsValid() => Valid;
        }

        private class Saveable : ISaveable
        {
            public bool Dirty { get; set; }
            public int Saves { get; private set; }
            public int Reverts { get; private set; }
            /// <summary>
            /// This stays null both before TryClose and after a call without a result; Closed tells
            /// those two cases apart.
            /// </summary>
            public bool? ClosedWith { get; private set; }
            public bool Closed { get; private set; }

            public bool HasChanges() => Dirty;
            public void SaveChanges() { Saves++; Dirty = false; }
            public void RevertChanges() { Reverts++; Dirty = false; }
            public bool IsValid() => true;
            public void TryClose(bool? dialogResult = null) { Closed = true; ClosedWith = dialogResult; }
        }

        [Fact]
        public void ApplyOnADirtyScreenSavesItsChangesOnce()
        {
            var editor = new Editor(DialogButtons.OKCancelApply) { Dirty = true };

            // Apply runs twice: the first saves and clears Dirty, which turns CanApply false, so
            // the second adds no save.
            editor.DialogButtonsViewModel.ApplyCommand.Execute(null);
            editor.DialogButtonsViewModel.ApplyCommand.Execute(null);

            Assert.Equal(1, editor.Saves);
            Assert.False(editor.HasChanges());
            Assert.False(editor.DialogButtonsViewModel.CanApply);
        }

        [Fact]
        public void OkSavesPendingChangesThenClosesWithTrue()
        {
            var saveable = new Saveable { Dirty = true };
            var buttons = new DialogButtonsViewModel(DialogButtons.OKCancel, saveable);

            // Dirty is true, so OK saves once and then closes the saveable with true, keeping the
            // same value as DialogResult.
            buttons.OK();

            Assert.Equal(1, saveable.Saves);
            Assert.Equal(true, saveable.ClosedWith);
            Assert.Equal(true, buttons.DialogResult);
        }

        [Fact]
        public void OkWithoutChangesClosesWithTrueAndSavesNothing()
        {
            var saveable = new Saveable();
            var buttons = new DialogButtonsViewModel(DialogButtons.OKCancel, saveable);

            buttons.OK();

            Assert.Equal(0, saveable.Saves);
            Assert.Equal(true, saveable.ClosedWith);
        }

        [Fact]
        public void CancelClosesWithFalseButInApplyModeRevertsAndStaysOpen()
        {
            var dialog = new Saveable { Dirty = true };
            // In OKCancel mode, Cancel closes the dialog with false and leaves the changes
            // unreverted.
            new DialogButtonsViewModel(DialogButtons.OKCancel, dialog).Cancel();

            var applyDialog = new Saveable { Dirty = true };
            // In OKCancelApply mode, the same call reverts the changes once and never calls
            // TryClose.
            new DialogButtonsViewModel(DialogButtons.OKCancelApply, applyDialog).Cancel();

            Assert.Equal(false, dialog.ClosedWith);
            Assert.Equal(0, dialog.Reverts);
            Assert.False(applyDialog.Closed);
            Assert.Equal(1, applyDialog.Reverts);
        }

        /// <summary>
        /// Row 1: OKCancel with no changes enables OK only. Rows 2 and 3: invalid edits disable
        /// both buttons even when the screen is dirty. Row 4: Apply mode with dirty, valid edits
        /// enables both.
        /// </summary>
        [Theory]
        [InlineData(DialogButtons.OKCancel, false, true, true, false)]
        [InlineData(DialogButtons.OKCancelApply, true, false, true, false)]
        [InlineData(DialogButtons.Apply, true, false, false, false)]
        [InlineData(DialogButtons.Apply, true, true, true, true)]
        public void OkAndApplyAreEnabledByTheButtonsAndTheEditState(DialogButtons buttons, bool dirty, bool valid, bool canOk, bool canApply)
        {
            var editor = new Editor(buttons) { Dirty = dirty, Valid = valid };

            Assert.Equal(canOk, editor.DialogButtonsViewModel.CanOK);
            Assert.Equal(canApply, editor.DialogButtonsViewModel.CanApply);
        }
    }
}
