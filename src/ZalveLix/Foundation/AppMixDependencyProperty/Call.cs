using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace ZalveLix.Foundation.AppMixDependencyProperty;

/// <summary>
/// 在 XAML 中把控件事件接到视图模型的公开方法：app:Call.Actions="Click:PhoneListOrder(1);MouseEnter:MouseEnter"。
/// 方法在自身或上层第一个含该方法的 DataContext 上查找；参数依次取括号内的值（$e 事件参数、$sender 控件、$dc 控件的 DataContext），
/// 其余按类型取事件参数或控件。
/// </summary>
public static class Call
{
    public static readonly DependencyProperty ActionsProperty = DependencyProperty.RegisterAttached("Actions", typeof(string),
        typeof(Call), new PropertyMetadata(null, OnActionsChanged));

    public static string GetActions(DependencyObject d) => (string)d.GetValue(ActionsProperty);
    public static void SetActions(DependencyObject d, string value) => d.SetValue(ActionsProperty, value);

    /// <summary>
    /// app:Call.View="True"：加载时把控件设为其 DataContext(ViewModelBase) 的 View
    /// </summary>
    public static readonly DependencyProperty ViewProperty = DependencyProperty.RegisterAttached("View", typeof(bool),
        typeof(Call), new PropertyMetadata(false, (d, e) =>
        {
            if (d is FrameworkElement element && (bool)e.NewValue)
                element.Loaded += (_, _) => { if (element.DataContext is ZalveLix.ViewModels.ViewModelBase vm) vm.View = element; };
        }));

    public static bool GetView(DependencyObject d) => (bool)d.GetValue(ViewProperty);
    public static void SetView(DependencyObject d, bool value) => d.SetValue(ViewProperty, value);

    private static void OnActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not string actions)
            return;
        foreach (var action in actions.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var split = action.IndexOf(':');
            var eventInfo = d.GetType().GetEvent(action[..split].Trim());
            var handler = new Handler(d, action[(split + 1)..].Trim());
            eventInfo.AddEventHandler(d, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler, typeof(Handler).GetMethod(nameof(Handler.Invoke))));
        }
    }

    private sealed class Handler(DependencyObject element, string call)
    {
        private readonly string method = call.Split('(')[0].Trim();
        private readonly string[] literals = call.Contains('(')
            ? call[(call.IndexOf('(') + 1)..call.LastIndexOf(')')].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            : [];

        public void Invoke(object sender, EventArgs e)
        {
            for (var node = element; node != null; node = Parent(node))
            {
                if (node is not FrameworkElement { DataContext: { } target })
                    continue;
                foreach (var candidate in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method))
                {
                    if (TryArguments(candidate.GetParameters(), sender, e, out var args))
                    {
                        candidate.Invoke(target, args);
                        return;
                    }
                }
            }
        }

        private bool TryArguments(ParameterInfo[] parameters, object sender, EventArgs e, out object[] args)
        {
            args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (i < literals.Length)
                {
                    object value = literals[i] switch
                    {
                        "$e" => e,
                        "$sender" => sender,
                        "$dc" => (element as FrameworkElement)?.DataContext,
                        "null" => null,
                        _ => literals[i]
                    };
                    if (value is string text && type != typeof(string) && type != typeof(object))
                    {
                        try { value = Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type); }
                        catch (Exception) { return false; }
                    }
                    if (value != null && !type.IsInstanceOfType(value))
                        return false;
                    args[i] = value;
                }
                else if (type.IsInstanceOfType(e))
                    args[i] = e;
                else if (type.IsInstanceOfType(sender))
                    args[i] = sender;
                else if (parameters[i].HasDefaultValue)
                    args[i] = parameters[i].DefaultValue;
                else
                    return false;
            }
            return literals.Length <= parameters.Length;
        }

        private static DependencyObject Parent(DependencyObject node) =>
            LogicalTreeHelper.GetParent(node) ?? (node as System.Windows.Controls.ContextMenu)?.PlacementTarget ?? (node is Visual ? VisualTreeHelper.GetParent(node) : null);
    }
}
