/*
 * Gives a content control an IsExpanded flag that drives a half-second eased animation of the
 * read-only RequiredSize value between the control's measured width and 34. Bubbling Expanded or
 * Collapsed routed events are raised as each animation starts. All of the logic is in the static
 * change callback. Collapsing stores ActualWidth in a per-instance field, and the next expand
 * animates back to that width, so an expand relies on a collapse having run before it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zallevia.Prism.Controls
{
	public class ZalleviaContentControl : ContentControl
	{
		/// <summary>
		/// RequiredSize defaults to Double.MaxValue and has no public setter, so only the
		/// animations change what it reports.
		/// </summary>
		public static readonly DependencyProperty RequiredSizeProperty = DependencyProperty.Register(
			"RequiredSize", typeof( double ), typeof( ZalleviaContentControl ), new PropertyMetadata( Double.MaxValue ) );

		public static readonly RoutedEvent ExpandedEvent =
			EventManager.RegisterRoutedEvent( "Expanded", RoutingStrategy.Bubble, typeof( RoutedEventHandler ),
											  typeof( ZalleviaContentControl ) );

		public event RoutedEventHandler Expanded
		{
			add { AddHandler( ExpandedEvent, value ); }
			remove { RemoveHandler( ExpandedEvent, value ); }
		}

		public static readonly RoutedEvent CollapsedEvent =
			EventManager.RegisterRoutedEvent( "Collapsed", RoutingStrategy.Bubble, typeof( RoutedEventHandler ),
											  typeof( ZalleviaContentControl ) );

		public event RoutedEventHandler Collapsed
		{
			add { AddHandler( CollapsedEvent, value ); }
			remove { RemoveHandler( CollapsedEvent, value ); }
		}


		public double RequiredSize
		{
			get { return (double)GetValue( RequiredSizeProperty ); }
		}

		public bool IsExpanded
		{
			get { return (bool)GetValue( IsExpandedProperty ); }
			set { SetValue( IsExpandedProperty, value ); }
		}

		public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register( "IsExpanded", typeof( bool ),
			typeof( ZalleviaContentControl ), new PropertyMetadata( true, IsExpandedChanged ) );

		private double _restoreValue;

		private static void IsExpandedChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
		{
			var control = source as ZalleviaContentControl;
			if (control == null) return;

			if ((bool)args.NewValue)
			{
				// FillBehavior.Stop makes the value fall back to its base value (Double.MaxValue
				// unless set) once the expand finishes, instead of holding the restored width.
				DoubleAnimation animation = new DoubleAnimation( 34, control._restoreValue, new Duration( TimeSpan.FromSeconds( 0.5) ),
																 FillBehavior.Stop )
											{ EasingFunction = new QuinticEase() };
				control.BeginAnimation( RequiredSizeProperty, animation );
				control.RaiseExpandedEvent();
			}
			else
			{
				// The width captured here is the target of the next expand; the collapse animation
				// uses the default fill, so it holds 34 after it ends.
				control._restoreValue = control.ActualWidth;
				DoubleAnimation animation = new DoubleAnimation( control._restoreValue, 34, new Duration( TimeSpan.FromSeconds( 0.5 ) ) )
											{ EasingFunction = new QuinticEase() };
				control.BeginAnimation( RequiredSizeProperty, animation );
				control.RaiseCollapsedEvent();
			}
		}

		private void RaiseExpandedEvent()
		{
			var args = new RoutedEventArgs( ExpandedEvent );
			RaiseEvent( args );
		}

		private void RaiseCollapsedEvent() 
		{
			var args = new RoutedEventArgs( CollapsedEvent );
			RaiseEvent( args );
		}
	}
}
