// The player stand-in's plain console view (not Unity's code): shows every view stack the Injector holds with its
// active view model, and lets a user (or a piped file of lines) press commands, fill form elements, press the hardware
// back button and request a focus object. Generic, by reflection; nothing per screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.UnityBridge.Provider;
using UniRx;

namespace Connect.Player
{
    class ConsoleView
    {
        readonly HardwareButtonProvider hardwareButtons;
        readonly FocusObjectProvider focus;
        readonly TextWriter output;

        public bool QuitRequested { get; private set; }

        public ConsoleView(HardwareButtonProvider hardwareButtons, FocusObjectProvider focus, TextWriter output)
        {
            this.hardwareButtons = hardwareButtons;
            this.focus = focus;
            this.output = output;
            Stacks().ToList(); // the scene's views bind every stack when it loads
        }

        /// <summary>Runs one line; returns the number of frames to run before the next line.</summary>
        public int Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return 0;
            output.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "list": List(); return 0;
                    case "quit": QuitRequested = true; return 0;
                    case "back": hardwareButtons.BackButton.OnNext(Unit.Default); return 0;
                    case "wait": return words.Length > 1 ? int.Parse(words[1]) : 1;
                    case "focus":
                        focus.RequestFocus((FocusObject) Enum.Parse(typeof(FocusObject), words[1], true));
                        return 0;
                    case "sms": AndroidDevice.Phone.ReceiveSms(words[1], words[2]); return 0;
                    case "messenger": Injector.Resolve<Connect.MessengerNetwork.IMessengerNetworkService>().ShowConfigurationOptions(words[1]); return 0;
                }
                var stack = Stacks().FirstOrDefault(s => string.Equals(s.Key, words[0], StringComparison.OrdinalIgnoreCase)).Value;
                if (stack == null) throw new ArgumentException("no view stack " + words[0]);
                if (words.Length < 2) throw new ArgumentException("say what to press or fill on " + words[0]);
                var target = Find(stack.Value, words[1]);
                if (words.Length == 3) SetValue(target, words[2]);
                else Press(target, words[1]);
            }
            catch (Exception e)
            {
                output.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            return 0;
        }

        /// <summary>The view stacks the program names in Connect.Globals.ViewStacks, as the scene's views bind them.</summary>
        static IEnumerable<KeyValuePair<string, ViewStack>> Stacks()
        {
            return typeof(Connect.Globals.ViewStacks).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => typeof(ViewStack).IsAssignableFrom(p.PropertyType))
                .Select(p => new KeyValuePair<string, ViewStack>(p.Name, (ViewStack) p.GetValue(null)));
        }

        void List()
        {
            foreach (var stack in Stacks())
            {
                output.WriteLine($"[{stack.Key}] {Describe(stack.Value.Value)}");
                if (stack.Value.Value != null) Print(stack.Value.Value, "  ", 0);
            }
        }

        static string Describe(object viewModel)
        {
            if (viewModel == null) return "(empty)";
            var composite = viewModel as CompositeViewModel;
            return composite != null ? string.Join(" + ", composite.ViewModels.Select(Describe)) : viewModel.GetType().Name;
        }

        void Print(object viewModel, string indent, int depth)
        {
            var composite = viewModel as CompositeViewModel;
            if (composite != null)
            {
                foreach (var part in composite.ViewModels) Print(part, indent, depth);
                return;
            }
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0) continue;
                object value;
                try { value = property.GetValue(viewModel); }
                catch (Exception e) { value = "(" + (e.InnerException ?? e).Message + ")"; }
                var line = Line(property.Name, value);
                if (line != null) output.WriteLine(indent + line);
                if (value is ViewModel && depth < 3) Print(value, indent + "  ", depth + 1);
                if (value is IList list && !(value is string) && depth < 3)
                    for (var i = 0; i < list.Count; i++)
                        if (list[i] != null && !(list[i] is string) && !list[i].GetType().IsPrimitive)
                        {
                            output.WriteLine($"{indent}  [{i}] {Describe(list[i])}");
                            Print(list[i], indent + "    ", depth + 1);
                        }
            }
        }

        static string Line(string name, object value)
        {
            var button = value as FormElementButton;
            if (button != null) return $"button {name} \"{button.Content.Value}\"{State(button)}";
            var element = value as FormElement;
            if (element != null) return $"element {name} = \"{element.Content.Value}\"{State(element)}{Options(element)}";
            if (value != null && IsCommand(value.GetType()))
                return $"command {name}{(CanExecute(value) ? "" : " (disabled)")}";
            if (value is ViewModel) return $"{name}: {Describe(value)}";
            var current = CurrentValue(value);
            if (value is string || value == null || value.GetType().IsPrimitive || value.GetType().IsEnum) current = value;
            else if (current == NoValue) return value is IEnumerable enumerable ? $"{name}: {enumerable.Cast<object>().Count()} entries" : null;
            return $"{name} = {Format(current)}";
        }

        static readonly object NoValue = new object();

        static object CurrentValue(object value)
        {
            var property = value?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReadOnlyReactiveProperty<>))
                ?.GetProperty("Value");
            return property != null ? property.GetValue(value) : NoValue;
        }

        static string Format(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is IEnumerable enumerable) return "[" + string.Join(", ", enumerable.Cast<object>().Select(Format)) + "]";
            return value.ToString();
        }

        static string State(FormElement element) =>
            (element.IsEnabled.Value ? "" : " (disabled)") + (element.IsVisible.Value ? "" : " (hidden)");

        static string Options(FormElement element) =>
            element is FormElementDropdown dropdown ? " of [" + string.Join(", ", dropdown.Options.Value) + "]" : "";

        static bool IsCommand(Type type)
        {
            for (; type != null; type = type.BaseType)
                if (type == typeof(ReactiveCommand) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ReactiveCommand<>))
                    return true;
            return false;
        }

        static bool CanExecute(object command)
        {
            var canExecute = command.GetType().GetProperty("CanExecute")?.GetValue(command);
            var current = CurrentValue(canExecute);
            return !(current is bool) || (bool) current;
        }

        /// <summary>Finds a property by a dotted path, looking into every part of a composite view model.</summary>
        static object Find(object root, string path)
        {
            var current = root;
            foreach (var name in path.Split('.'))
            {
                if (current is IList list && int.TryParse(name, out var index))
                {
                    current = list[index];
                    continue;
                }
                var parts = current is CompositeViewModel composite ? composite.ViewModels.Cast<object>() : new[] { current };
                var owner = parts.FirstOrDefault(p => p?.GetType().GetProperty(name) != null);
                if (owner == null) throw new ArgumentException($"no {name} on {Describe(current)}");
                current = owner.GetType().GetProperty(name).GetValue(owner);
            }
            return current;
        }

        void Press(object target, string name)
        {
            var command = target is FormElementButton button ? button.ClickCommand : target;
            if (command == null || !IsCommand(command.GetType())) throw new ArgumentException(name + " is not a command or button");
            var execute = command.GetType().GetMethods().First(m => m.Name == "Execute" && m.GetParameters().Length <= 1);
            var parameters = execute.GetParameters();
            if (!CanExecute(command)) throw new InvalidOperationException(name + " can't be executed now");
            execute.Invoke(command, parameters.Length == 0 ? null
                : new[] { parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null });
        }

        void SetValue(object target, string value)
        {
            var element = target as FormElement;
            if (element == null) throw new ArgumentException("not a form element");
            if (!element.TrySetValue(value)) throw new ArgumentException("the element refused " + value);
        }
    }
}
