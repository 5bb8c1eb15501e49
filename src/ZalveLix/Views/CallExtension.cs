/*
 * A XAML markup extension that turns an event into a call to a view model method by name.
 * ProvideValue builds a delegate of the event's handler type that points at Invoke. Invoke walks
 * up from the sender to the first element whose DataContext has a method with that name. It scores
 * each overload with Resolve and calls the best one. If no ancestor has the method, the event does
 * nothing.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ZalveLix.Views
{
    /// <summary>
    /// 事件调用视图模型的方法：Click="{v:Call Ok}"。从事件源向上找第一个 DataContext 有该方法的元素；
    /// 参数依次取事件参数、发送者的 DataContext、发送者、事件原始源、发送者的 Tag 或 Arg；同名重载取参数取得最全者。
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
            // The handler type comes from the event's handler type, or from the second parameter
            // of an attached event's Add method. It falls back to RoutedEventHandler.
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var handlerType = target?.TargetProperty switch
            {
                EventInfo ev => ev.EventHandlerType,
                MethodInfo add => add.GetParameters()[1].ParameterType,
                _ => typeof(RoutedEventHandler)
            };
            var invoke = typeof(CallExtension).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Instance);
            // Binding Invoke(object, EventArgs) to a narrower handler type works through delegate
            // parameter contravariance.
            return Delegate.CreateDelegate(handlerType, this, invoke);
        }

        private void Invoke(object sender, EventArgs e)
        {
            var d = sender as DependencyObject;
            while (d != null)
            {
                if (d is FrameworkElement fe && fe.DataContext != null)
                {
                    var context = (sender as FrameworkElement)?.DataContext;
                    // The sender's own DataContext is offered as an argument only when it differs
                    // from the target's. An example is a list item whose context is the item, not
                    // the page view model.
                    context = context != fe.DataContext ? context : null;
                    // Overloads are ranked by total score. With Ok() and Ok(ItemViewModel x), if
                    // an ItemViewModel is found the second scores 1 against 0 and is chosen. On a
                    // tie, the first one listed wins.
                    var best = fe.DataContext.GetType().GetMethods().Where(x => x.Name == Method)
                        .Select(m => (m, args: m.GetParameters().Select(p => Resolve(p, sender, e, context)).ToArray()))
                        .OrderByDescending(x => x.args.Sum(a => a.score)).FirstOrDefault();
                    // If no method has the name, the walk goes on to the next ancestor.
                    if (best.m != null)
                    {
                        best.m.Invoke(fe.DataContext, best.args.Select(a => a.value).ToArray());
                        return;
                    }
                }
                // A ContextMenu is left through its PlacementTarget, since its parent chain does
                // not reach the window. Otherwise the logical parent is used, and the visual
                // parent is the fallback.
                d = (d as ContextMenu)?.PlacementTarget ?? LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);
            }
        }

        /// <summary>参数取值：取到值 1 分，用默认值 0 分，取不到 -100 分（重载中取分最高者）</summary>
        private (object value, int score) Resolve(ParameterInfo p, object sender, EventArgs e, object context)
        {
            var t = p.ParameterType;
            var tag = (sender as FrameworkElement)?.Tag;
            // The first match wins, in this order: event args, the differing context, sender,
            // original source, Tag.
            var found = t.IsInstanceOfType(e) ? e
                : t.IsInstanceOfType(context) ? context
                : t.IsInstanceOfType(sender) ? sender
                : e is RoutedEventArgs re && t.IsInstanceOfType(re.OriginalSource) ? re.OriginalSource
                : t.IsInstanceOfType(tag) ? tag
                : null;
            if (found == null && Arg != null)
            {
                // Arg is converted to the parameter type, or to the underlying type for a
                // nullable. A failed conversion leaves the parameter unfilled.
                try { found = Convert.ChangeType(Arg, Nullable.GetUnderlyingType(t) ?? t); }
                catch (Exception) { }
            }
            return found != null ? (found, 1) : p.HasDefaultValue ? (p.DefaultValue, 0) : (null, -100);
        }
    }
}
