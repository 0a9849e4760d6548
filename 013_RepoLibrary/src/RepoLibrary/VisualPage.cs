/*
 * Shows a PrintPage as an editable page on an InkCanvas. The constructor sizes the page, turns
 * each PrintLine and PrintText into a Line or TextBlock tagged with its source object, and wires
 * weak mouse handlers and two context menus. Right-clicking a text block makes it the target for
 * arrow-key nudging in select mode and for the text properties dialog. Left-clicking one outside
 * select mode opens an overlay TextBox that writes its text back when it loses focus. Lookup
 * methods find children by print object name or Guid tag, and Dispose undoes the handlers and
 * menus and empties the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Threading;
using Printing.Optimization;

namespace RepoLibrary
{
    public class VisualPage : InkCanvas, IDisposable
    {
        /// <summary>
        /// Set once text blocks have their context menu, which makes FillContextMenu do nothing
        /// afterwards. Only the constructor that takes a page sets it at creation.
        /// </summary>
        private bool contextmenuisadded = false;
        private ContextMenu fMenuTextBlock;
        private ContextMenu fMenuInkCanvas;
        /// <summary>
        /// The text block last right-clicked; arrow keys move it and the text properties dialog
        /// edits it.
        /// </summary>
        private TextBlock fActiveTextBlock;

        public static int PrintExamples;

        /// <summary>
        /// На основе PrintPage создает отображение на страничном экране
        /// </summary>
        public VisualPage(PrintPage page, bool isAlbumOrientation)
        {
            // Starting with no editing mode means a left click opens the text editor instead of
            // selecting.
            EditingMode = InkCanvasEditingMode.None;

            fMenuInkCanvas = CreateMenuInkCanvas();
            fMenuTextBlock = CreateMenuTextBlock();

            // Landscape simply swaps the portrait width and height.
            if (isAlbumOrientation)
            {
                this.Height = 794;
                this.Width = 1122;
            }
            else
            {
                this.Height = 1122;
                this.Width = 794;
            }

            this.PrintPage = page;


            // A null page still gets its size and menus but no visual objects.
            if (page != null)
            {
                CreateVisualObjects(page);
            }

            this.ContextMenu = fMenuInkCanvas;

            PreviewKeyDown += new KeyEventHandler(VisualPage_PreviewKeyDown);
        }

        /// <summary>
        /// Creates no menus and attaches no key handler, so the menu fields stay null. Dispose
        /// checks both for null before using them.
        /// </summary>
        public VisualPage()
        {
        }
        
        /// <summary>
        /// Undoes what the constructor and SetHandlers attached, then drops the menus and children.
        /// Text blocks are found through the visual tree, so only those reachable there at call
        /// time lose their weak handlers. Menu items are matched by the Tag strings set when the
        /// menus were built.
        /// </summary>
        public void Dispose()
        {
            PreviewKeyDown -= VisualPage_PreviewKeyDown;

            foreach (TextBlock textBlock in EnumerateTextBlocks(this))
            {
                WeakEventManager<TextBlock, MouseButtonEventArgs>.RemoveHandler(textBlock, "MouseLeftButtonDown", textBlock_MouseLeftButtonDown);
                WeakEventManager<TextBlock, MouseButtonEventArgs>.RemoveHandler(textBlock, "MouseRightButtonDown", textBlock_MouseRightButtonDown);
                textBlock.ContextMenu = null;
            }

            if (fMenuInkCanvas != null)
            {
                fMenuInkCanvas.Loaded -= menu_Loaded;

                foreach (MenuItem menuItem in fMenuInkCanvas.Items.OfType<MenuItem>())
                {
                    if (menuItem.Tag as string == "itemEditMode")
                        menuItem.Click -= itemEditMode_Click;

                    if (menuItem.Tag as string == "itemTextProperties")
                        menuItem.Click -= itemTextProperties_Click;
                }
            }


            if (fMenuTextBlock != null)
            {
                foreach (MenuItem menuItem in fMenuTextBlock.Items.OfType<MenuItem>())
                {
                    if (menuItem.Tag as string == "itemTextProperties")
                        menuItem.Click -= itemTextProperties_Click;
                }
            }

            ContextMenu = null;
            fMenuTextBlock = null;
            fMenuInkCanvas = null;
            fActiveTextBlock = null;
            
            Children.Clear();
        }

        /// <summary>
        /// Walks the visual tree depth-first. A TextBlock, or a Decorator whose Child is a
        /// TextBlock, is yielded and its branch is not searched further; any other element is
        /// searched recursively. For example, a Border wrapping a TextBlock yields the inner
        /// TextBlock.
        /// </summary>
        private static IEnumerable<TextBlock> EnumerateTextBlocks(DependencyObject d)
        {
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(d); ++index)
            {
                DependencyObject child = VisualTreeHelper.GetChild(d, index);

                if (child is TextBlock txt)
                {
                    yield return txt;
                    continue;
                }
                else if (child is Decorator decorator && decorator.Child is TextBlock txt2)
                {
                    yield return txt2;
                    continue;
                }

                foreach (var t in EnumerateTextBlocks(child))
                    yield return t;
            }
        }

        /// <summary>
        /// Acts only in select mode (EditingMode not None). There it swallows Delete and moves the
        /// active text block one unit per arrow key.
        /// </summary>
        private void VisualPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
                return;

            // Marking Delete handled in the preview phase stops the key from reaching the canvas,
            // so selected elements are not removed by it.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
                return;
            }

            if (fActiveTextBlock != null)
                switch (e.Key)
                {
                    case Key.Left:
                        // Example: a block with Left 100 moves to 99 on Left; Up and Down change
                        // Top the same way.
                        fActiveTextBlock.SetValue(LeftProperty, (double)fActiveTextBlock.GetValue(LeftProperty) - 1);
                        e.Handled = true;
                        break;
                    case Key.Right:
                        fActiveTextBlock.SetValue(LeftProperty, (double)fActiveTextBlock.GetValue(LeftProperty) + 1);
                        e.Handled = true;
                        break;
                    case Key.Down:
                        fActiveTextBlock.SetValue(TopProperty, (double)fActiveTextBlock.GetValue(TopProperty) + 1);
                        e.Handled = true;
                        break;
                    case Key.Up:
                        fActiveTextBlock.SetValue(TopProperty, (double)fActiveTextBlock.GetValue(TopProperty) - 1);
                        e.Handled = true;
                        break;
                }
        }


        public PrintPage PrintPage { get; set; }
        public int LocalNum { get; set; }  // Номер локальной страницы документа, в котором собраны задачи PrintCore для печати (для отображения)
        public int GlobalNum { get; set; } // Фактический номер страницы всего документа
        public bool IsXamlClone { get; set; }

        /// <summary>
        /// Lines and texts keep their source print object in Tag, which SetText, GetText, GetLine
        /// and Mirror rebuilding rely on. Print objects of other types get no visual.
        /// </summary>
        private void CreateVisualObjects(PrintPage page)
        {
            // Создание отображения
            foreach (PrintObject item in page.Items)
            {
                if (item is PrintLine)
                {
                    PrintLine pline = (PrintLine)item;
                    Line l = PrintCore.CreateLine(pline);
                    l.Tag = pline;
                    this.Children.Add(l);
                    continue;
                }

                if (item is PrintText)
                {
                    var printText = (PrintText)item;
                    TextBlock txt = PrintCore.CreateTextBlock(printText);
                    this.Children.Add(txt);
                    txt.Tag = item;


                    // Only User template text is editable by left click; every text block can
                    // become active by right click.
                    if (printText.TemplateType == PrintCore.TemplateTypes.User)
                        WeakEventManager<TextBlock, MouseButtonEventArgs>.AddHandler(txt, "MouseLeftButtonDown", textBlock_MouseLeftButtonDown);

                    WeakEventManager<TextBlock, MouseButtonEventArgs>.AddHandler(txt, "MouseRightButtonDown", textBlock_MouseRightButtonDown);

                    InkCanvas.SetLeft(txt, printText.Left);
                    InkCanvas.SetTop(txt, printText.Top);
                    txt.ContextMenu = fMenuTextBlock;
                }
            }

            // Text blocks already got their menu here, so FillContextMenu must not assign it
            // again.
            contextmenuisadded = true;
        }

        /// <summary>
        /// Gives the text-block menu to every text block found by GetChildren, for pages whose
        /// menus were not assigned at construction. It runs at most once per page.
        /// </summary>
        public void FillContextMenu()
        {
            if (contextmenuisadded)
                return;

            IEnumerable<UIElement> items = GetChildren(Children);

            foreach (UIElement item in items)
                ((TextBlock)item).ContextMenu = fMenuTextBlock;

            contextmenuisadded = true;
        }

        /// <summary>
        /// Flattens the children into text blocks only. Panels are searched recursively, a
        /// Decorator wrapping a TextBlock contributes that TextBlock, and lines and other elements
        /// are dropped. This keeps the cast in FillContextMenu valid.
        /// </summary>
        private IEnumerable<UIElement> GetChildren(UIElementCollection children)
        {
            var children2Add = new List<UIElement>();

            foreach (UIElement u in children)
            {
                if (u is Panel)
                    children2Add.AddRange(GetChildren(((Panel)u).Children));
                else if (u is Decorator && ((Decorator)u).Child is TextBlock)
                    children2Add.AddRange(GetChildren(((Decorator)u).Child));
                else if (u is TextBlock)
                    children2Add.Add(u);
            }


            return children2Add;
        }

        /// <summary>
        /// Single-element form: a panel is searched, while a wrapping Decorator or a TextBlock is
        /// added as it is.
        /// </summary>
        private IEnumerable<UIElement> GetChildren(UIElement children)
        {
            var children2Add = new List<UIElement>();

            if (children is Panel)
                children2Add.AddRange(GetChildren(((Panel)children).Children));
            else if (children is Decorator && ((Decorator)children).Child is TextBlock)
                children2Add.Add(children);
            else if (children is TextBlock)
                children2Add.Add(children);

            return children2Add;
        }

        private void textBlock_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any right click on a text block makes it active, whatever the editing mode.
            fActiveTextBlock = sender as TextBlock;
        }

        /// <summary>
        /// Starts from a copy of the canvas menu, so text blocks show both the move-mode toggle and
        /// the text properties item.
        /// </summary>
        private ContextMenu CreateMenuTextBlock()
        {
            ContextMenu res = CreateMenuInkCanvas();
            
            var menuItem = new MenuItem();
            menuItem.Tag = "itemTextProperties";
            menuItem.Header = "Свойства текста";
            menuItem.Click += itemTextProperties_Click;
            
            res.Items.Add(menuItem);

            return res;
        }
        

        /// <summary>
        /// The Loaded handler refreshes the toggle's check mark each time the menu loads.
        /// </summary>
        private ContextMenu CreateMenuInkCanvas()
        {
            var res = new ContextMenu();
            res.Loaded += menu_Loaded;

            var itemEditMode = new MenuItem();
            itemEditMode.Tag = "itemEditMode";
            itemEditMode.Header = "Режим перемещения объектов";
            itemEditMode.Click += itemEditMode_Click;

            res.Items.Add(itemEditMode);

            return res;
        }

        private void itemEditMode_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between None and Select. Select lets InkCanvas select and move elements and
            // enables arrow keys; None re-enables click-to-edit.
            EditingMode = EditingMode == InkCanvasEditingMode.None ? InkCanvasEditingMode.Select : InkCanvasEditingMode.None;

            if (EditingMode == InkCanvasEditingMode.Select)
                EditingMode = InkCanvasEditingMode.Select;
            else
                EditingMode = InkCanvasEditingMode.None;
        }

        /// <summary>
        /// Opens TextProperties with the active block's current formatting and copies the values
        /// back only when the dialog returns true. Wrapping becomes a bool, so WrapWithOverflow
        /// shows as false and is saved as NoWrap on OK.
        /// </summary>
        private void itemTextProperties_Click(object sender, RoutedEventArgs e)
        {
            if (fActiveTextBlock == null)
                return;

            var textProps = new TextProperties(new TextInfo
            {
                Align = fActiveTextBlock.TextAlignment,
                FontFamily = fActiveTextBlock.FontFamily,
                FontSize = fActiveTextBlock.FontSize,
                FontStyle = fActiveTextBlock.FontStyle,
                FontWeight = fActiveTextBlock.FontWeight,
                TextWraping = fActiveTextBlock.TextWrapping == TextWrapping.Wrap
            });

            var showDialog = textProps.ShowDialog();

            if (showDialog.GetValueOrDefault() == true)
            {
                fActiveTextBlock.TextAlignment = textProps.TextInfo.Align;
                fActiveTextBlock.FontFamily = textProps.TextInfo.FontFamily;
                fActiveTextBlock.FontSize = textProps.TextInfo.FontSize;
                fActiveTextBlock.FontStyle = textProps.TextInfo.FontStyle;
                fActiveTextBlock.FontWeight = textProps.TextInfo.FontWeight;
                fActiveTextBlock.TextWrapping = textProps.TextInfo.TextWraping ? TextWrapping.Wrap : TextWrapping.NoWrap;
            }
        }


        /// <summary>
        /// Checks the move-mode item exactly when the page is in Select mode; only the first item
        /// with that tag is updated.
        /// </summary>
        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            var curMenu = (ContextMenu)sender;

            for (int i = 0; i < curMenu.Items.Count; ++i)
                if ((curMenu.Items[i] as MenuItem).Tag as string == "itemEditMode")
                {
                    if (EditingMode == InkCanvasEditingMode.Select)
                        (curMenu.Items[i] as MenuItem).IsChecked = true;
                    else
                        (curMenu.Items[i] as MenuItem).IsChecked = false;

                    break;
                }
        }

        /// <summary>
        /// Rewires the mouse handlers on every text block in the visual tree and then calls
        /// Utils.FreezeDeep on the page. Unlike CreateVisualObjects, this attaches left-click
        /// editing to all text blocks regardless of template type.
        /// </summary>
        public void UpdateHandlers()
        {
            SetHandlers(this);

            RepoLibrary.Utils.FreezeDeep(this);
        }

        private void SetHandlers(DependencyObject obj)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);

            for (int i = 0; i < childrenCount; ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is TextBlock)
                {
                    var textBlock = (TextBlock)child;

                    // Removing before adding keeps each handler attached once, even if
                    // UpdateHandlers runs repeatedly.
                    WeakEventManager<TextBlock, MouseButtonEventArgs>.RemoveHandler(textBlock, "MouseLeftButtonDown", textBlock_MouseLeftButtonDown);
                    WeakEventManager<TextBlock, MouseButtonEventArgs>.RemoveHandler(textBlock, "MouseRightButtonDown", textBlock_MouseRightButtonDown);

                    WeakEventManager<TextBlock, MouseButtonEventArgs>.AddHandler(textBlock, "MouseLeftButtonDown", textBlock_MouseLeftButtonDown);
                    WeakEventManager<TextBlock, MouseButtonEventArgs>.AddHandler(textBlock, "MouseRightButtonDown", textBlock_MouseRightButtonDown);
                }
                else
                    SetHandlers(child);
            }
        }

        private void textBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock && EditingMode == InkCanvasEditingMode.None)
            {
                var textblock = sender as TextBlock;
                ShowTextEditor(textblock);
                // Marking the click handled stops further processing of this mouse press.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Overlays a TextBox that copies the block's font settings and transform. It is widened by
        /// 9 and heightened by 6, then placed 5 left and 3 above the block. Example: a block at
        /// (100, 50) of size 80×20 gives an editor at (95, 47) of size 89×26. If the block has no
        /// explicit Width or Height, the NaN sum leaves the editor sizing itself.
        /// </summary>
        private void ShowTextEditor(TextBlock textblock)
        {
            if (textblock == null)
                return;

            var textEditor = new TextBox();

            textEditor.FontFamily = textblock.FontFamily;
            textEditor.TextWrapping = textblock.TextWrapping;
            textEditor.FontSize = textblock.FontSize;
            textEditor.FontStyle = textblock.FontStyle;
            textEditor.TextAlignment = textblock.TextAlignment;
            textEditor.FontWeight = textblock.FontWeight;
            textEditor.FontStretch = textblock.FontStretch;

            if (textblock.RenderTransform != null)
                textEditor.RenderTransform = textblock.RenderTransform;

            textEditor.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tb_LostKeyboardFocus);
            textEditor.LostFocus += new RoutedEventHandler(tb_LostFocus);

            textEditor.Focus();

            this.Children.Add(textEditor);
            textEditor.Visibility = Visibility.Visible;

            // Примем запас в 3 пиксела по ширине
            double padding = 3.0;

            textEditor.Width = textblock.Width + padding * 3;
            textEditor.Height = textblock.Height + padding * 2;
            textEditor.Text = textblock.Text;
            textEditor.Tag = textblock;

            // The position goes through screen coordinates, which works because the clicked block
            // is shown on screen.
            Point P = textblock.PointToScreen(new Point(0, 0));
            P = this.PointFromScreen(P);
            InkCanvas.SetLeft(textEditor, P.X - (padding + 2.0));
            InkCanvas.SetTop(textEditor, P.Y - padding);

            // Focus is requested again now that the box is in the tree and placed.
            textEditor.Focus();
        }

        /// <summary>
        /// Copies the edited text back to the block in Tag and removes the editor. Both focus-loss
        /// events call this.
        /// </summary>
        private void RemoveTextEditor(TextBox textEditor)
        {
            ((TextBlock)textEditor.Tag).Text = textEditor.Text;
            Children.Remove(textEditor);
        }

        private void tb_LostFocus(object sender, RoutedEventArgs e)
        {
            RemoveTextEditor((TextBox)sender);
        }

        private void tb_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RemoveTextEditor((TextBox)sender);
        }
        

        /// <summary>
        /// Updates every direct-child TextBlock whose PrintText has the given name, so duplicate
        /// names are all changed. It returns true if at least one matched; text blocks nested in
        /// panels are not searched.
        /// </summary>
        public bool SetText(string varName, string text)
        {
            bool res = false;

            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] is TextBlock)
                {
                    TextBlock txt = (TextBlock)Children[i];

                    if ((txt.Tag is PrintText) && (((PrintText)txt.Tag).Name == varName))
                    {
                        txt.Text = text;
                        res = true;
                    }
                }

            return res;
        }

        /// <summary>
        /// Returns the first direct-child TextBlock whose PrintText has the given name, or null.
        /// </summary>
        public TextBlock GetText(string aName)
        {
            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] is TextBlock)
                {
                    TextBlock txt = (TextBlock)Children[i];

                    if ((txt.Tag is PrintText) && (((PrintText)txt.Tag).Name == aName))
                        return txt;
                }

            return null;
        }

        public Line GetLine(string aName)
        {
            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] is Line)
                {
                    Line l = (Line)Children[i];

                    if (l.Tag is PrintLine && ((PrintLine)l.Tag).Name == aName)
                        return l;
                }

            return null;
        }

        // максимальная окончательная высота ниже колонтитула 
        public float GetMaxDown()
        {
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            float res = 60f;

            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] is TextBlock && ((TextBlock)Children[i]).Tag is Guid)
                {
                    Children[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    var top = (float)InkCanvas.GetTop(Children[i]) + (float)((TextBlock)Children[i]).Height;

                    if (res < top)
                        res = top;
                }

            return res;
        }

        // выделить все, что ниже границы
        public void FillBottomControls(double aTop, ref TableStruct controls)
        {
            if (controls == null)
                controls = new TableStruct();

            for (int i = 0; i < Children.Count; ++i)
            {
                if (Children[i] is TextBlock)
                {
                    if (InkCanvas.GetTop(Children[i]) > aTop)
                        controls.Fields.Add(new TableFieldStruct { Control = Children[i] as TextBlock });
                }
                else if (Children[i] is Line)
                {
                    if ((Children[i] as Line).Y2 > aTop)
                        controls.Lines.Add(new TableLineStruct { Control = Children[i] as Line });
                }
            }
        }

        /// <summary>
        /// Returns the first direct-child TextBlock whose Tag is a Guid equal to id, or null.
        /// </summary>
        public TextBlock GetTextAddedByID(Guid id)
        {
            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] is TextBlock)
                {
                    TextBlock txt = (TextBlock)Children[i];

                    if (txt.Tag is Guid)
                        if (((Guid)txt.Tag).Equals(id))
                            return txt;
                }

            return null;
        }
    }
}
