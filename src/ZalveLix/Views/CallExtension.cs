using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace ZalveLix.Views
{
    /// <summary>
    /// 事件调用视图模型的方法：Click="{v:Call Ok}"。从事件源向上找第一个 DataContext 有该方法的元素；
    /// 参数依次取事件参数、发送者的 DataContext、发送者、事件原始源、发送者的 Tag 或 Arg。
    /// </summary>
    public class CallExtension : MarkupExtension
    {
        public CallExtension(string method)
        {
            Method = method;
        }

        public string Method { get; set; }

        public object Arg { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var handlerType = target?.TargetProperty switch
            {
                EventInfo ev => ev.EventHandlerType,
                MethodInfo add => add.GetParameters()[1].ParameterType,
                _ => typeof(RoutedEventHandler)
            };
            var invoke = typeof(CallExtension).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Instance);
            return Delegate.CreateDelegate(handlerType, this, invoke);
        }

        private void Invoke(object sender, EventArgs e)
        {
            var d = sender as DependencyObject;
            while (d != null)
            {
                if (d is FrameworkElement fe && fe.DataContext != null)
                {
                    var m = fe.DataContext.GetType().GetMethods().FirstOrDefault(x => x.Name == Method);
                    if (m != null)
                    {
                        var context = (sender as FrameworkElement)?.DataContext;
                        var args = m.GetParameters().Select(p =>
                            p.ParameterType.IsInstanceOfType(e) ? e
                            : p.ParameterType.IsInstanceOfType(context) && context != fe.DataContext ? context
                            : p.ParameterType.IsInstanceOfType(sender) ? sender
                            : e is RoutedEventArgs re && p.ParameterType.IsInstanceOfType(re.OriginalSource) ? re.OriginalSource
                            : p.ParameterType.IsInstanceOfType((sender as FrameworkElement)?.Tag) ? ((FrameworkElement)sender).Tag
                            : Arg == null ? null : Convert.ChangeType(Arg, p.ParameterType)).ToArray();
                        m.Invoke(fe.DataContext, args);
                        return;
                    }
                }
                d = (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);
            }
        }
    }
}
