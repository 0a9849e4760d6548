using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Настройки программы: по вкладке на группу AppData.Properties (InterfaceProperty, DTProperty, PrintProperty...),
    /// в ней строка на каждую изменяемую настройку. Значения записываются в AppData.Properties и в профиль (PropertiesData.Save) по кнопке «ОК».
    /// </summary>
    public class fmProperties : Window
    {
        private readonly List<Action> fApply = new List<Action>();

        public fmProperties()
        {
            Title = "Настройки";
            Width = 600;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            TabControl tabs = new TabControl();
            // Группы - вложенные классы AppData.Properties (статические настройки) и её объекты настроек (G47...).
            var groups = typeof(AppData.Properties).GetNestedTypes().Select(t => new { t.Name, Type = t, Target = (object)null })
                .Concat(typeof(AppData.Properties).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(p => new { p.Name, Type = p.PropertyType, Target = p.GetValue(null, null) }));
            foreach (var group in groups.OrderBy(g => g.Name))
            {
                PropertyInfo[] properties = group.Type.GetProperties(BindingFlags.Public | (group.Target == null ? BindingFlags.Static : BindingFlags.Instance))
                    .Where(p => p.CanRead && p.CanWrite && IsEditable(p.PropertyType)).ToArray();
                if (properties.Length == 0)
                    continue;
                StackPanel panel = new StackPanel { Margin = new Thickness(5) };
                foreach (PropertyInfo property in properties)
                    panel.Children.Add(CreateRow(property, group.Target));
                tabs.Items.Add(new TabItem { Header = group.Name, Content = new ScrollViewer { Content = panel } });
            }

            Button ok = new Button { Content = "ОК", Width = 80, Margin = new Thickness(5), IsDefault = true };
            ok.Click += (s, e) => Apply();
            Button cancel = new Button { Content = "Отмена", Width = 80, Margin = new Thickness(5), IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(tabs);
            Content = root;
        }

        private static bool IsEditable(Type type)
        {
            return type == typeof(bool) || type == typeof(string) || type == typeof(int) || type == typeof(decimal)
                   || type == typeof(double) || type == typeof(DateTime) || type.IsEnum;
        }

        private FrameworkElement CreateRow(PropertyInfo property, object target)
        {
            object value = property.GetValue(target, null);
            if (property.PropertyType == typeof(bool))
            {
                CheckBox check = new CheckBox { Content = property.Name, IsChecked = (bool)value, Margin = new Thickness(2) };
                fApply.Add(() => property.SetValue(target, check.IsChecked == true, null));
                return check;
            }
            DockPanel row = new DockPanel { Margin = new Thickness(2) };
            TextBlock label = new TextBlock { Text = property.Name, Width = 250, VerticalAlignment = VerticalAlignment.Center };
            TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
            TextBox text = new TextBox { Text = converter.ConvertToString(value) };
            fApply.Add(() => property.SetValue(target, converter.ConvertFromString(text.Text), null));
            row.Children.Add(label);
            row.Children.Add(text);
            return row;
        }

        /// <summary>
        /// Значение, которое не читается в тип настройки, оставляет окно открытым с сообщением.
        /// </summary>
        private void Apply()
        {
            try
            {
                foreach (Action apply in fApply)
                    apply();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Неверное значение настройки: " + (ex.InnerException ?? ex).Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PropertiesData.Save();
            DialogResult = true;
        }
    }
}
