// Stand-in for Prism's EventToCommandBehavior: runs a bound command when the named event of the element is raised.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// EventName is read only when the behavior attaches, so a later change subscribes nothing;
        /// Prism's behavior resubscribes when EventName changes.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        VisualElement _associatedObject;
        EventInfo _eventInfo;
        Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            Subscribe(bindable);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (_eventInfo != null)
            {
                _eventInfo.RemoveEventHandler(bindable, _handler);
                _eventInfo = null;
                _handler = null;
            }
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void Subscribe(VisualElement bindable)
        {
            if (string.IsNullOrEmpty(EventName))
            {
                return;
            }
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {bindable.GetType().Name}.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        /// <summary>
        /// The event args always become the command parameter; Prism's behavior can replace them
        /// with CommandParameter, EventArgsParameterPath or EventArgsConverter, none of which this
        /// stub has.
        /// </summary>
        void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command != null && command.CanExecute(eventArgs))
            {
                command.Execute(eventArgs);
            }
        }

        void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject?.BindingContext;
        }
    }
}
