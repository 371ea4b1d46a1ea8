/*
 * Lets an Entry move focus to another Entry and run a command when its Completed event fires.
 * Next, Command and CommandParameter are attached properties set on the Entry itself. Whenever one
 * of them changes, a behavior is added to or removed from the Entry's Behaviors, depending on
 * whether Next or Command holds a value. Once attached, the behavior handles Completed by reading
 * those attached values from the sending Entry.
 */
using System;
using System.Windows.Input;
using System.Linq;

using Xamarin.Forms;

namespace Renledor.XamarinForms.Behaviors
{
	/// <summary>
	/// Behavior that allows entry navigation with the next button of the software keyboard.
	/// </summary>
	public class NextEntryBehavior : Behavior<Entry>
	{
		/// <summary>
		/// The declaring type is Entry, so these values are stored on the Entry. The change
		/// callback decides whether the behavior is attached.
		/// </summary>
		public static readonly BindableProperty NextProperty = BindableProperty.CreateAttached(
			propertyName: nameof(Next),
			returnType: typeof(Entry),
			declaringType: typeof(Entry),
			defaultValue: null,
			propertyChanged: OnNextPropertyChanged);

		public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached(
			propertyName: nameof(Command),
			returnType: typeof(ICommand),
			declaringType: typeof(Entry),
			defaultValue: null,
			propertyChanged: OnCommandPropertyChanged);

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached(
			nameof(CommandParameter),
			typeof(object),
			typeof(Entry),
			null,
			propertyChanged: OnCommandParameterPropertyChanged);

		protected override void OnAttachedTo (Entry bindable)
		{
			// Unsubscribed again in OnDetachingFrom, so a removed behavior stops reacting.
			bindable.Completed += OnEntryTextCompleted;
			base.OnAttachedTo (bindable);
		}

		protected override void OnDetachingFrom (Entry bindable)
		{
			bindable.Completed -= OnEntryTextCompleted;
			base.OnDetachingFrom (bindable);
		}

		private void OnEntryTextCompleted(object sender, EventArgs e)
		{
			var senderEntry = sender as Entry;
			// Focus moves first. The command then runs only if CanExecute accepts the same
			// parameter.
			var nextEntry = (Entry)senderEntry.GetValue (NextProperty);
			if (nextEntry != null)
				nextEntry.Focus ();

			var command = (ICommand)senderEntry.GetValue (CommandProperty);
			if (command != null)
			{
				var commandParameter = senderEntry.GetValue (CommandParameterProperty);
				if (command.CanExecute (commandParameter))
					command.Execute (commandParameter);
			}
		}
		/// <summary>
		/// These instance accessors use the behavior's own property store, not the Entry's. The
		/// Completed handler reads only from the Entry.
		/// </summary>
		public Entry Next
		{
			get 
			{
				return (Entry)GetValue (NextProperty);
			}
			set
			{
				SetValue (NextProperty, value);
			}
		}
		public static void OnNextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var entry = bindable as Entry;
			OnPropertyChanged (entry);
		}

		public ICommand Command
		{
			get 
			{
				return (ICommand)GetValue (CommandProperty);
			}
			set
			{
				SetValue (CommandProperty, value);
			}
		}
		public static void OnCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var entry = bindable as Entry;
			OnPropertyChanged (entry);
		}

		public object CommandParameter
		{
			get 
			{
				return GetValue (CommandParameterProperty);
			}
			set
			{
				SetValue (CommandParameterProperty, value);
			}
		}
		public static void OnCommandParameterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var entry = bindable as Entry;
			OnPropertyChanged (entry);
		}

		private static void OnPropertyChanged(Entry entry)
		{
			if (entry == null)
				return;
			// CommandParameter alone does not count. With only a parameter set, an existing
			// behavior is removed and none is added.
			bool hasValues = (entry.GetValue (NextProperty) ?? entry.GetValue (CommandProperty)) != null;
			//behavior is currently attached:
			var existingBehavior = entry.Behaviors.FirstOrDefault(x => x is NextEntryBehavior);
			bool behaviorExists = existingBehavior != null;
			//behavior present, no values:
			if (behaviorExists && !hasValues)
				entry.Behaviors.Remove (existingBehavior);
			//behavior not present, only values present:
			else if (!behaviorExists && hasValues)
				entry.Behaviors.Add (new NextEntryBehavior ());
		}
	}
}
