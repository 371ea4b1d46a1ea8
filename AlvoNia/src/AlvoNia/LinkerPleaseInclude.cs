/*
 * Each method takes an Android widget, an activity or a binding interface, and only touches that
 * type's events and properties, using handlers whose bodies read and write the same members. This
 * makes those members appear as used in the compiled assembly, so a linker that strips
 * unreferenced code keeps them for MvvmCross bindings, which reach them by reflection. The
 * handlers' effects are beside the point, and most of them leave values unchanged.
 */
namespace AlvoNia
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows.Input;

    using Android.App;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using MvvmCross.Platform.IoC;

    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            // Appending an empty string leaves the text as it was, but it references the Text
            // getter, the Text setter and the Click event.
            button.Click += (s, e) => { button.Text = button.Text + string.Empty; };
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args) { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args) { @switch.Checked = !@switch.Checked; };
        }

        public void Include(View view)
        {
            // ContentDescription is referenced in the same way, through the base View type.
            view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + string.Empty; };
        }

        public void Include(TextView text)
        {
            // Both the TextChanged event and the Text property are referenced. The Hint line below
            // references Hint without changing its value.
            text.TextChanged += delegate (object sender, TextChangedEventArgs args) { text.Text = string.Empty + text.Text; };
            text.Hint = string.Empty + text.Hint;
        }

        public void Include(CheckedTextView text)
        {
            text.TextChanged += delegate (object sender, TextChangedEventArgs args) { text.Text = string.Empty + text.Text; };
            text.Hint = string.Empty + text.Hint;
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args) { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb)
        {
            // References ProgressChanged along with the Progress getter and setter.
            sb.ProgressChanged += delegate (object sender, SeekBar.ProgressChangedEventArgs args) { sb.Progress = sb.Progress + 1; };
        }

        public void Include(Activity act)
        {
            // Title is read and written back unchanged.
            act.Title = act.Title + string.Empty;
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                // The formatted string is discarded. Building it reads every property of the
                // collection-change arguments.
                var args = string.Format("{0}{1}{2}{3}{4}",
                            e.Action,
                            e.NewItems,
                            e.NewStartingIndex,
                            e.OldItems,
                            e.OldStartingIndex);
            };
        }

        public void Include(ICommand command)
        {
            // References CanExecuteChanged, CanExecute and Execute on the command interface.
            command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
        }

        public void Include(MvxPropertyInjector injector)
        {
            // Constructing an injector references its parameterless constructor. Assigning it to
            // the parameter has no effect outside the method.
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            // Reading PropertyName keeps its getter referenced.
            changed.PropertyChanged += (sender, e) => { var s = e.PropertyName; };
        }
    }
}
