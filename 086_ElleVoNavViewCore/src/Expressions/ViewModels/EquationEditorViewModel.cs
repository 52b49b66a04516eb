/*
 * Backs a dialog for editing an expression of result type T against a list of variable names. The
 * Expression setter records prior texts for undo. Undo and Redo move text between two stacks and
 * write the field directly, so history is not recorded again. Selection start and length are bound
 * from the text box so InsertVariable can replace the selected text. Validation runs through
 * IDataErrorInfo: asking for the Expression error compiles the text and sets a flag that IsValid
 * reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;

namespace ElleVo.NavViewCore.Expressions.ViewModels
{
    public class EquationEditorViewModel<T> : SaveableScreen, IDataErrorInfo
    {
        private readonly Stack<string> undoStack;
        private readonly Stack<string> redoStack;

        private int selectionStart;
        private int selectionLength;

        private string _expression;
        private RelayCommand<string> insertVariableCommand;
        private RelayCommand undoCommand;
        private RelayCommand redoCommand;

        public EquationEditorViewModel(IEnumerable<string> variableNames, string expressionName, string expression) : base(DialogButtons.OkCancel)
        {
            undoStack = new Stack<string>();
            redoStack = new Stack<string>();

            ExpressionDescription = expressionName + " =";
            DisplayName = "Expression Editor for (" + expressionName + ")";

            // Goes through the setter, so when expression is not null the initial null is pushed
            // and Undo can return to it.
            Expression = expression;

            AvailableVariables = new BindableCollection<string>(variableNames);
        }

        public string ExpressionDescription { get; }
        public BindableCollection<string> AvailableVariables { get; }

        public int SelectionStart
        {
            get => selectionStart;
            set
            {
                selectionStart = value;
                NotifyOfPropertyChange();
            }
        }

        public int SelectionLength
        {
            get => selectionLength;
            set
            {
                selectionLength = value;
                NotifyOfPropertyChange();
            }
        }

        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                // History changes only on a real change; setting the same text leaves both stacks
                // alone but still raises the notification.
                if (_expression != value)
                {
                    undoStack.Push(_expression);
                    redoStack.Clear();
                }
                _expression = value;
                NotifyOfPropertyChange();
            }
        }

        public RelayCommand<string> InsertVariableCommand
        {
            get
            {
                return insertVariableCommand ?? (insertVariableCommand = new RelayCommand<string>((p) => InsertVariable(p)));
            }
        }

        public void InsertVariable(string variable)
        {
            var equation = Expression ?? string.Empty;
            var start = SelectionStart;
            var length = SelectionLength;

            // Start and length are clamped into the text before Remove and Insert. With "a+b",
            // start 2, length 1 and variable "c", the text becomes "a+c" and the selection covers
            // the new "c".
            start = MathHelpers.Clamp(start, 0, equation.Length);
            length = MathHelpers.Clamp(length, 0, equation.Length - start);

            if (length > 0)
            {
                equation = equation.Remove(start, length);
            }

            equation = equation.Insert(start, variable);

            Expression = equation;
            SelectionStart = start;
            SelectionLength = variable.Length;
        }

        public RelayCommand UndoCommand
        {
            get
            {
                return undoCommand ??
                       (undoCommand =
                           new RelayCommand(p => Undo(), q => CanUndo()));
            }
        }

        private void Undo()
        {
            // Writes the field directly so the setter neither pushes to undoStack nor clears
            // redoStack; the current text goes onto redoStack instead. CanUndo is the command's
            // guard against popping an empty stack.
            var equation = undoStack.Pop();
            redoStack.Push(Expression);
            _expression = equation;
            NotifyOfPropertyChange(() => Expression);

            SelectionStart = 0;
            SelectionLength = 0;
        }

        private bool CanUndo()
        {
            return undoStack.Any();
        }

        public RelayCommand RedoCommand
        {
            get
            {
                return redoCommand ??
                       (redoCommand =
                           new RelayCommand(p => Redo(), q => CanRedo()));
            }
        }

        private void Redo()
        {
            var equation = redoStack.Pop();
            // Mirror of Undo: the current text returns to undoStack without clearing redoStack.
            undoStack.Push(_expression);
            _expression = equation;
            NotifyOfPropertyChange(() => Expression);

            SelectionStart = 0;
            SelectionLength = 0;
        }

        private bool CanRedo()
        {
            return redoStack.Any();
        }

        /// <summary>
        /// No object-level error; errors are reported per property through the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Flags let each validated property set or clear its own error bit; Expression is the only
        /// one.
        /// </summary>
        [Flags]
        protected enum PropertyFields
        {
            None =0,
            Expression = 1,
        }

        public bool IsError()
        {
            return error;
        }
        protected PropertyFields propertyError = PropertyFields.None;
        protected bool error = false;

        public override bool IsValid()
        {
            return IsError() == false;
        }

        /// <summary>
        /// Reports no pending changes, and saving or reverting does nothing.
        /// </summary>
        public override bool HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }

        /// <summary>
        /// Looked up per property name by binding validation. For Expression it compiles the
        /// current text against AvailableVariables, sets or clears its flag and returns the message
        /// or null. Any other name returns null but still recomputes error, so IsValid reflects the
        /// last lookup and not necessarily the current text.
        /// </summary>
        public virtual string this[string property]
        {
            get
            {
                string result = null;
                switch (property)
                {
                    case nameof(Expression):
                        var status = ExpressionValidator<T>.CheckScript(AvailableVariables, Expression);
                        if (status.Status == false)
                        {
                            result = "Error in equation: " + status.Message;

                            propertyError |= PropertyFields.Expression;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Expression;
                        }
                        break;
                }

                error = propertyError != PropertyFields.None;

                return result;
            }
        }
    }
}
