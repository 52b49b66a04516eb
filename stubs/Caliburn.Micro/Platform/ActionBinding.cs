// Stand-in for Caliburn.Micro 3.x: ActionBinding, invokes a view model method when a named element's default event fires (the action convention), with its Can… guard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds one public method of a view model to the default event of the element of the same
    /// name. Parameters are filled from special values ($eventArgs, $dataContext, $source, $view,
    /// $executionContext) or from the element named like the parameter (its default property).
    /// A "Can" + method name property or method of the view model enables or disables the element.
    /// </summary>
    internal class ActionBinding
    {
        private readonly WeakReference elementReference;
        private readonly object target;
        private readonly MethodInfo method;
        private readonly IList<FrameworkElement> scope;
        private readonly string guardName;
        private readonly PropertyInfo guardProperty;
        private readonly MethodInfo guardMethod;

        private ActionBinding(FrameworkElement element, object target, MethodInfo method, IList<FrameworkElement> scope)
        {
            elementReference = new WeakReference(element);
            this.target = target;
            this.method = method;
            this.scope = scope;

            guardName = "Can" + method.Name;
            var targetType = target.GetType();
            // Caliburn.Micro looks up the guard differently. It tries a bool Can method first, and
            // takes it only if it has no parameters or parameters matching the action's. It falls
            // back to the property getter only when the target implements INotifyPropertyChanged.
            // This stub prefers the property, uses it even without change notification, and
            // accepts a Can method with any parameters.
            guardProperty = targetType.GetProperty(guardName, BindingFlags.Public | BindingFlags.Instance);
            if (guardProperty != null && (guardProperty.GetIndexParameters().Length > 0 || guardProperty.PropertyType != typeof(bool)))
            {
                guardProperty = null;
            }

            if (guardProperty == null)
            {
                guardMethod = targetType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == guardName && m.ReturnType == typeof(bool));
            }
        }

        /// <summary>Attaches the method to the element's default event; false when the element has no such event.</summary>
        public static bool Attach(FrameworkElement element, string eventName, object target, MethodInfo method, IList<FrameworkElement> scope)
        {
            var eventInfo = element.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                return false;
            }

            var binding = new ActionBinding(element, target, method, scope);

            // (sender, e) => binding.Invoke(sender, (object)e), of the event's own handler type.
            var invokeParameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters();
            var parameters = invokeParameters.Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var body = Expression.Call(
                Expression.Constant(binding),
                typeof(ActionBinding).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance),
                parameters.Length > 1 ? Expression.Convert(parameters[1], typeof(object)) : Expression.Constant(null));
            var handler = Expression.Lambda(eventInfo.EventHandlerType, body, parameters).Compile();
            eventInfo.AddEventHandler(element, handler);

            binding.WatchGuard();
            return true;
        }

        private void WatchGuard()
        {
            if (guardProperty == null && guardMethod == null)
            {
                return;
            }

            if (target is INotifyPropertyChanged notifier)
            {
                PropertyChangedEventHandler handler = null;
                handler = (s, e) =>
                {
                    if (!elementReference.IsAlive)
                    {
                        notifier.PropertyChanged -= handler;
                        return;
                    }

                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == guardName)
                    {
                        Execute.OnUIThread(UpdateAvailability);
                    }
                };
                notifier.PropertyChanged += handler;
            }

            if (elementReference.Target is FrameworkElement element)
            {
                View.ExecuteOnLoad(element, (s, e) => UpdateAvailability());
            }

            UpdateAvailability();
        }

        /// <summary>Enables the element as the guard says.</summary>
        private void UpdateAvailability()
        {
            if (!(elementReference.Target is FrameworkElement element))
            {
                return;
            }

            element.IsEnabled = CanExecute(element, null);
        }

        private bool CanExecute(FrameworkElement element, object eventArgs)
        {
            if (guardProperty != null)
            {
                return (bool)guardProperty.GetValue(target, null);
            }

            if (guardMethod != null)
            {
                var values = DetermineParameters(element, eventArgs, guardMethod.GetParameters());
                return (bool)guardMethod.Invoke(target, values);
            }

            return true;
        }

        private void OnEvent(object eventArgs)
        {
            if (!(elementReference.Target is FrameworkElement element))
            {
                return;
            }

            // The guard is checked again on every invocation here. Caliburn.Micro skips this check
            // unless ActionMessage.EnforceGuardsDuringInvocation is set, which it is not by
            // default.
            if (!CanExecute(element, eventArgs))
            {
                return;
            }

            var values = DetermineParameters(element, eventArgs, method.GetParameters());
            var returnValue = method.Invoke(target, values);

            var context = new CoroutineExecutionContext
            {
                Source = element,
                View = (target as IViewAware)?.GetView(),
                Target = target,
            };

            if (returnValue is Task task)
            {
                returnValue = task.AsResult();
            }

            if (returnValue is IResult result)
            {
                returnValue = new[] { result };
            }

            if (returnValue is IEnumerable<IResult> enumerable)
            {
                returnValue = enumerable.GetEnumerator();
            }

            if (returnValue is IEnumerator<IResult> enumerator)
            {
                Coroutine.BeginExecute(enumerator, context);
            }
        }

        private object[] DetermineParameters(FrameworkElement element, object eventArgs, ParameterInfo[] requiredParameters)
        {
            var values = new object[requiredParameters.Length];

            for (var i = 0; i < requiredParameters.Length; i++)
            {
                var parameter = requiredParameters[i];
                object value;

                switch ("$" + parameter.Name.ToLowerInvariant())
                {
                    case "$eventargs":
                        value = eventArgs;
                        break;
                    case "$datacontext":
                        value = element.DataContext;
                        break;
                    case "$source":
                    case "$this":
                        value = element;
                        break;
                    case "$view":
                        value = (target as IViewAware)?.GetView();
                        break;
                    case "$executioncontext":
                        // $executionContext yields a new CoroutineExecutionContext in this stub,
                        // whereas Caliburn.Micro passes the ActionExecutionContext of the current
                        // invocation.
                        value = new CoroutineExecutionContext { Source = element, View = (target as IViewAware)?.GetView(), Target = target };
                        break;
                    default:
                        value = ReadNamedElement(parameter.Name);
                        break;
                }

                values[i] = CoerceValue(parameter.ParameterType, value);
            }

            return values;
        }

        /// <summary>The default property of the element named like the parameter, or null.</summary>
        private object ReadNamedElement(string name)
        {
            var element = scope.FirstOrDefault(x => x.Name == name);
            if (element == null)
            {
                return null;
            }

            var convention = ConventionManager.GetElementConvention(element.GetType());
            var property = convention?.ParameterProperty == null ? null : element.GetType().GetProperty(convention.ParameterProperty);
            return property?.GetValue(element, null);
        }

        /// <summary>Coerces the provided value to the destination type.</summary>
        private static object CoerceValue(Type destinationType, object providedValue)
        {
            if (providedValue == null)
            {
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;
            }

            var providedType = providedValue.GetType();
            if (destinationType.IsAssignableFrom(providedType))
            {
                return providedValue;
            }

            var converter = TypeDescriptor.GetConverter(destinationType);
            if (converter.CanConvertFrom(providedType))
            {
                return converter.ConvertFrom(providedValue);
            }

            converter = TypeDescriptor.GetConverter(providedType);
            if (converter.CanConvertTo(destinationType))
            {
                return converter.ConvertTo(providedValue, destinationType);
            }

            if (destinationType.IsEnum && providedValue is string text)
            {
                return Enum.Parse(destinationType, text, true);
            }

            try
            {
                return Convert.ChangeType(providedValue, destinationType, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;
            }
        }
    }
}
