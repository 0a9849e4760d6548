/*
 * Dialog for building a dotted property path over the types loaded from BrokerDataClasses.dll. The
 * user picks a root type in the combo box. The edit's button then opens a context menu listing the
 * properties of the type the current path leads to, and each pick appends that property's name to
 * the text. GetlastType resolves the path through GetTypebyStr, FillPopup rebuilds the menu from
 * the result, and Property returns the finished text. The chosen type index is kept in a static
 * field, so later dialogs start on the same type.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using System.Reflection;
using Core;

namespace Broker.SprDlg
{
    public partial class dlgTextTemplateEdit : Window
    {

        private ContextMenu myMenu;

        public dlgTextTemplateEdit()
        {
            InitializeComponent();
            Assembly ass = Assembly.LoadFrom("BrokerDataClasses.dll");
            // GetTypes returns every type defined in the assembly, public or not, and all of them
            // are listed.
            Type[] tl = ass.GetTypes();
            foreach (Type t in tl)
                cbTypes.Items.Add(t);

            myMenu = new ContextMenu();

            // Restored only after the items are added, because an index is meaningless on an empty
            // list.
            if (index != -1)
                cbTypes.SelectedIndex = index;
        }

        /// <summary>
        /// Static, so one value is shared by all instances; it stays -1 until a type has been
        /// selected once.
        /// </summary>
        static int index = -1;

        void AddText(PropertyInfo t)
        {
            // For example, text "Client" plus property Name gives "Client.Name"; empty text gives
            // just "Name".
            if (string.IsNullOrEmpty(buttonEdit1.Text))
                buttonEdit1.Text = t.Name;
            else
                buttonEdit1.Text = buttonEdit1.Text + "." + t.Name;
        }

        void myItem_Click(object sender, RoutedEventArgs e)
        {
            // Tag carries the PropertyInfo that AddMenuItem stored on the item.
            AddText((e.Source as MenuItem).Tag as PropertyInfo);
        }

        void AddMenuItem(PropertyInfo t)
        {
            MenuItem item = new MenuItem();
            // Shows the full type name before the property name, for example "System.String Name".
            item.Header = t.PropertyType.ToString() + " " + t.Name;
            item.Background = Brushes.White;
            item.Click += new RoutedEventHandler(myItem_Click);
            item.Tag = t;
            myMenu.Items.Add(item);
        }

        public string Property
        {
            get { return buttonEdit1.Text; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        void FillPopup()
        {
            Type t = GetlastType();
            // Cleared on every open. If the path does not resolve, the type is null and the menu
            // stays empty.
            myMenu.Items.Clear();
            if (t != null)
            {
                foreach (PropertyInfo p in t.GetProperties())
                {
                    AddMenuItem(p);
                }
            }
        }

        Type GetSelected()
        {
            return cbTypes.SelectedItem as Type;
        }

        Type GetTypebyStr(Type From, string Name)
        {
            if (From == null)
                throw new ArgumentException("GetTypebyStr() From  не может быть null");

            if (string.IsNullOrEmpty(Name))
                throw new ArgumentException("GetTypebyStr() Name  не может быть null");

            String[] sl = ReflectUtils.GetListFromStr(Name);
            Type t0 = From;
            PropertyInfo p = null;
            // Walks the path one segment at a time, moving to each found property's type. Once a
            // segment is missing, t0 turns null and every later segment is skipped, so the result
            // is null.
            foreach (String s in sl)
            {
                if (t0 != null)
                    p = ReflectUtils.FindProperty(t0.GetProperties(), s);
                else
                    p = null;
                if (p != null)
                    t0 = p.PropertyType;
                else
                    t0 = null;
            }

            if (t0 != null)
                return t0;

            return null;
        }

        /// <summary>
        /// An empty path uses the selected root type; text with no type selected gives null.
        /// </summary>
        Type GetlastType()
        {
            Type t0 = GetSelected();
            if (t0 != null && !string.IsNullOrEmpty(buttonEdit1.Text))
                t0 = GetTypebyStr(t0, buttonEdit1.Text);
            return t0;
        }

 

 

        private void buttonEdit1_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            FillPopup();
            // Anchors the menu to the dialog window.
            myMenu.PlacementTarget = this;
            myMenu.IsOpen = true;
        }

        private void cbTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saved into the static field so the next dialog preselects this type.
            index = cbTypes.SelectedIndex;
        }
    }
}
