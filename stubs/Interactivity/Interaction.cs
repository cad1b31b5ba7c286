// Stand-in for the Blend SDK's System.Windows.Interactivity: Interaction.Triggers, EventTrigger,
// TriggerAction<T> and InvokeCommandAction, as the program and its views use them.
using System.Collections.Specialized;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached trigger collection of an element. The collection is the value of a
    /// dependency property of the element, so the bindings of its triggers and actions see the
    /// element's DataContext.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject _associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private TriggerCollection()
        {
        }

        /// <summary>
        /// Only additions are handled: a trigger removed from this collection stays hooked to its
        /// event here, while the Blend collection detaches removed triggers.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || _associatedObject == null)
            {
                return;
            }
            foreach (TriggerBase trigger in e.NewItems)
            {
                trigger.Attach(_associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        private static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            "Actions", typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsProperty, new FreezableCollection<TriggerAction>());
        }

        public FreezableCollection<TriggerAction> Actions => (FreezableCollection<TriggerAction>)GetValue(ActionsProperty);

        protected DependencyObject AssociatedObject { get; private set; }

        internal virtual void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(AssociatedObject, parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Runs its actions when the CLR event EventName of the element is raised.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; }

        internal override void Attach(DependencyObject associatedObject)
        {
            base.Attach(associatedObject);
            // An unset EventName makes GetEvent throw ArgumentNullException here, whereas the
            // Blend EventTrigger defaults to Loaded. The event is looked up only on the element
            // itself, with no SourceName or SourceObject.
            EventInfo eventInfo = associatedObject.GetType().GetEvent(EventName);
            MethodInfo handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(associatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }

    public abstract class TriggerAction : Animatable
    {
        internal DependencyObject AssociatedObjectInternal { get; private set; }

        internal void CallInvoke(DependencyObject associatedObject, object parameter)
        {
            AssociatedObjectInternal = associatedObject;
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject => AssociatedObjectInternal as T;
    }

    /// <summary>
    /// Executes Command with CommandParameter when it can execute.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
