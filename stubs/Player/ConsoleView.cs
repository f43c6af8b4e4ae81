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
using Connect.TutorBot;
using Connect.UnityBridge.Provider;
using Connect.Utilities.Types;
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
            Views().ToList(); // the scene's views bind every stack and the reader when it loads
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
                    case "messenger":
                        Injector.Resolve<Connect.MessengerNetwork.IMessengerNetworkService>().ShowConfigurationOptions(words[1]);
                        QuestTrigger.ExternalMessengerIconLongClicked.Execute(); // the icon's long click tells the tutor bot too
                        return 0;
                    case "trigger": // what only the 3D scene or the Unity view fires (free navigation, gyro, VR, the chat's attachment panel)
                        ((Trigger) (typeof(QuestTrigger).GetField(words[1], BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
                            ?? throw new ArgumentException("no quest trigger " + words[1])).GetValue(null)).Execute();
                        return 0;
                }
                var view = Views().FirstOrDefault(s => string.Equals(s.Name, words[0], StringComparison.OrdinalIgnoreCase));
                if (view.Name == null) throw new ArgumentException("no view stack " + words[0]);
                if (words.Length < 2) throw new ArgumentException("say what to press or fill on " + words[0]);
                object target;
                try { target = Find(view.Model, words[1]); }
                catch (ArgumentException) { target = Find(view.Stack, words[1]); } // what the stack itself offers its views (the organizer's tabs)
                if (words.Length == 3)
                    ((MobileKeyboardProvider) Injector.Resolve<IMobileKeyboardProvider>()).Type(target, () => SetValue(view.Model, target, words[1], words[2]));
                else Press(target, words[1], null);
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

        /// <summary>The active view model of each stack, and first the reader's readable (ReaderController.ActiveModel),
        /// which the scene's reader object shows.</summary>
        static IEnumerable<(string Name, ViewModel Model, ViewStack Stack)> Views()
        {
            var reader = Injector.Resolve(Type.GetType("Connect.Reader.Internal.ReaderController, Connect.Module", true));
            yield return ("Reader", (ViewModel) CurrentValue(reader.GetType().GetProperty("ActiveModel").GetValue(reader)), null);
            foreach (var stack in Stacks()) yield return (stack.Key, stack.Value.Value, stack.Value);
        }

        void List()
        {
            output.WriteLine($"focus {focus.CurrentFocusObject.Value}{(focus.IsInZoomInMode.Value ? ", zoomed in" : "")}");
            foreach (var view in Views())
            {
                output.WriteLine($"[{view.Name}] {Describe(view.Model)}");
                if (view.Model != null) Print(view.Model, "  ", 0);
                if (view.Stack != null)
                    PrintMembers(view.Stack, view.Stack.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly), "  ", 0);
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
            PrintMembers(viewModel, viewModel.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m is PropertyInfo p ? p.GetIndexParameters().Length == 0 : m is FieldInfo), indent, depth); // fields too, e.g. a memo's text
        }

        void PrintMembers(object viewModel, IEnumerable<MemberInfo> members, string indent, int depth)
        {
            foreach (var property in members)
            {
                object value;
                try { value = property is PropertyInfo p ? p.GetValue(viewModel) : ((FieldInfo) property).GetValue(viewModel); }
                catch (Exception e) { value = "(" + (e.InnerException ?? e).Message + ")"; }
                var line = Line(property.Name, value);
                if (line != null) output.WriteLine(indent + line);
                if (depth >= MaxDepth) continue;
                var shown = CurrentValue(value) is var current && current != NoValue ? current : value;
                if (IsModel(shown)) Print(shown, indent + "  ", depth + 1);
                var entries = Entries(value);
                if (entries != null)
                    for (var i = 0; i < entries.Count; i++)
                        if (!IsPlain(entries[i]))
                        {
                            output.WriteLine($"{indent}  [{i}] {Describe(entries[i])}");
                            Print(entries[i], indent + "    ", depth + 1);
                        }
            }
        }

        const int MaxDepth = 4;

        /// <summary>A view model, or an object of the program's own (a message's content, a user) that a view shows.</summary>
        static bool IsModel(object value) =>
            value is ViewModel || value != null && value.GetType().Assembly == typeof(ViewModel).Assembly && !value.GetType().IsEnum
            && !value.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)
            && !(value is FormElement) && !IsCommand(value.GetType()) && Entries(value) == null;

        static bool IsPlain(object value) =>
            value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Guid || value is DateTime;

        /// <summary>The entries of a collection, or of a reactive property that holds one; null for anything else.</summary>
        static IList<object> Entries(object value)
        {
            if (value == null || value is string || value is FormElement) return null;
            var current = CurrentValue(value);
            if (current != NoValue) return current is string || current is FormElement ? null : Entries(current);
            return value is IEnumerable enumerable ? enumerable.Cast<object>().ToList() : null;
        }

        static string Line(string name, object value)
        {
            var button = value as FormElementButton;
            if (button != null) return $"button {name} \"{button.Content.Value}\"{State(button)}";
            var element = value as FormElement;
            if (element != null) return $"element {name} = \"{element.Content.Value}\"{State(element)}{Options(element)}";
            if (value != null && IsCommand(value.GetType()))
                return $"command {name}{(CanExecute(value) ? "" : " (disabled)")}";
            if (value is IObservable<URL> url) return $"{name} = {Shown(url)}";
            if (IsModel(value)) return $"{name}: {Describe(value)}";
            var current = CurrentValue(value);
            if (IsModel(current)) return $"{name}: {Describe(current)}";
            if (value is string || value == null || value.GetType().IsPrimitive || value.GetType().IsEnum) current = value;
            var entries = Entries(value);
            if (entries != null && !entries.All(IsPlain)) return $"{name}: {entries.Count} entries";
            if (current == NoValue) return entries != null ? $"{name} = {Format(entries)}" : null;
            return $"{name} = {Format(current)}";
        }

        static readonly object NoValue = new object();

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IObservable<URL>, string[]> shown =
            new System.Runtime.CompilerServices.ConditionalWeakTable<IObservable<URL>, string[]>();

        /// <summary>The address of an image or file a view shows: subscribed once, as the view does (a chat image is
        /// fetched then), to its newest value.</summary>
        static string Shown(IObservable<URL> url) => shown.GetValue(url, source =>
        {
            var latest = new[] { "(loading)" };
            source.Subscribe(u => latest[0] = u.Url, e => latest[0] = "(" + e.Message + ")");
            return latest;
        })[0];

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

        /// <summary>Finds a property by a dotted path, looking into every part of a composite view model, into the value
        /// of a reactive property and into the entries of a collection (by index).</summary>
        static object Find(object root, string path)
        {
            var current = root;
            foreach (var name in path.Split('.'))
            {
                var entries = Entries(current);
                if (entries != null && int.TryParse(name, out var index))
                {
                    current = entries[index];
                    continue;
                }
                var parts = current is CompositeViewModel composite ? composite.ViewModels.Cast<object>() : new[] { current };
                var owner = parts.FirstOrDefault(p => Member(p, name) != null);
                if (owner == null && CurrentValue(current) is object inner && inner != NoValue && Member(inner, name) != null)
                    owner = inner;
                if (owner == null) throw new ArgumentException($"no {name} on {Describe(current)}");
                current = Member(owner, name)();
            }
            return current;
        }

        /// <summary>Reads a public property or field (a memo's text, the camera's command) of an object.</summary>
        static Func<object> Member(object owner, string name)
        {
            var property = owner?.GetType().GetProperty(name);
            var field = owner?.GetType().GetField(name);
            return property != null ? () => property.GetValue(owner) : field != null ? () => field.GetValue(owner) : null;
        }

        /// <summary>Executes a command or presses a button; a command that takes a parameter gets argument.</summary>
        void Press(object target, string name, Func<Type, object> argument)
        {
            var command = target is FormElementButton button ? button.ClickCommand : target;
            if (command == null || !IsCommand(command.GetType())) throw new ArgumentException(name + " is not a command or button");
            var execute = command.GetType().GetMethods().First(m => m.Name == "Execute" && m.GetParameters().Length == 1);
            var type = execute.GetParameters()[0].ParameterType;
            if (!CanExecute(command)) throw new InvalidOperationException(name + " can't be executed now");
            execute.Invoke(command, new[] { argument != null ? argument(type) : type.IsValueType ? Activator.CreateInstance(type) : null });
        }

        /// <summary>Fills a form element, sets a reactive property, or executes a command with value as its parameter:
        /// value converted to the property's or parameter's type, or, for a view model or entry, found by value as a dotted path.</summary>
        void SetValue(object root, object target, string name, string value)
        {
            if (target is FormElement element && !(target is FormElementButton))
            {
                if (!element.TrySetValue(value)) throw new ArgumentException("the element refused " + value);
                return;
            }
            if (target is FormElementButton || target != null && IsCommand(target.GetType()))
            {
                Press(target, name, type => IsPlainType(type) ? Convert(value, type) : Argument(root, value, type));
                return;
            }
            var property = target?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReactiveProperty<>))
                ?.GetProperty("Value");
            if (property == null) throw new ArgumentException(name + " is not a form element, a reactive value or a command");
            var type = property.PropertyType;
            property.SetValue(target, IsPlainType(type) ? Convert(value, type) : Argument(root, value, type));
        }

        /// <summary>The view model or entry that value names as a dotted path, or else a type of plain values (a URL, a
        /// rectangle) built from value's comma-separated parts.</summary>
        static object Argument(object root, string value, Type type)
        {
            object found = null;
            try { found = Find(root, value); }
            catch (Exception) { }
            if (type.IsInstanceOfType(found)) return found;
            var parts = value.Split(',');
            var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length
                && c.GetParameters().All(p => IsPlainType(p.ParameterType)));
            if (constructor == null) throw new ArgumentException($"no {type.Name} at {value}");
            return constructor.Invoke(parts.Select((part, i) => Convert(part.Trim(), constructor.GetParameters()[i].ParameterType)).ToArray());
        }

        static bool IsPlainType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(Guid);
        }

        static object Convert(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(Guid)) return Guid.Parse(value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
