// Stand-in for Xamarin.Forms: Device, DependencyService and Command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform => Android;

        // Set by the host to open a web address (browser); null means the address is ignored.
        public static Action<Uri> OpenUriAction;

        public static void OpenUri(Uri uri) => OpenUriAction?.Invoke(uri);

        public static void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        // Runs the callback on the UI thread after the interval, again while it returns true.
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => UiThread.StartTimer(interval, callback);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        // One shared instance of the [assembly: Dependency] implementation of T found in the loaded assemblies.
        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                var implementor = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes(typeof(DependencyAttribute), false).Cast<DependencyAttribute>())
                    .Select(d => d.Implementor)
                    .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (implementor == null)
                    return null;
                if (!instances.TryGetValue(implementor, out var instance))
                    instances[implementor] = instance = Activator.CreateInstance(implementor, true);
                return (T)instance;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;

        public Command(Action execute) : this(_ => execute()) { }

        public Command(Action<object> execute) { this.execute = execute; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }
}
