/*
 * MvvmCross view-model base that adds change-checked property setters and a lazily created close
 * command. Each SetProperty assigns only when the value differs. It then raises PropertyChanged
 * for the calling property, whose name CallerMemberName fills in, and for any extra names passed.
 * It returns whether a change happened.
 */
using DORTALIX.Commands;
using MvvmCross.Core.ViewModels;
using System.Runtime.CompilerServices;

namespace DORTALIX.ViewModels
{
    public abstract class DortalixViewModel : MvxViewModel
    {
        public bool SetProperty<T>(ref T field, T value, [CallerMemberName] string whichProperty = null, params string[] otherProperties)
        {
            // Two nulls count as unchanged. A null field with a non-null value falls through to
            // assignment.
            if (field == null && value == null) return false;
            // Equals decides equality, so a reference type without an override compares by
            // identity, and a new list with equal contents still counts as a change.
            if (field != null && field.Equals(value)) return false;
            field = value;
            RaisePropertyChanged(whichProperty);
            foreach (var otherProperty in otherProperties)
            {
                RaisePropertyChanged(otherProperty);
            }
            return true;
        }

        /// <summary>
        /// Overload resolution picks this overload for int fields, and the bool one below for bool
        /// fields. Both compare with == directly.
        /// </summary>
        public bool SetProperty(ref int field, int value, [CallerMemberName] string whichProperty = null, params string[] otherProperties)
        {
            if (field == value) return false;
            field = value;
            RaisePropertyChanged(whichProperty);
            foreach (var otherProperty in otherProperties)
            {
                RaisePropertyChanged(otherProperty);
            }
            return true;
        }

        public bool SetProperty(ref bool field, bool value, [CallerMemberName] string whichProperty = null, params string[] otherProperties)
        {
            if (field == value) return false;
            field = value;
            RaisePropertyChanged(whichProperty);
            foreach (var otherProperty in otherProperties)
            {
                RaisePropertyChanged(otherProperty);
            }
            return true;
        }

        DelegateCommand _closeCommand;
        public virtual DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // The command is created on the first read and reused afterwards. Executing it
                    // calls MvvmCross's Close on this view model.
                    _closeCommand = new DelegateCommand(() => Close(this));
                }
                return _closeCommand;
            }
        }
    }
}
