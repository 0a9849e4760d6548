/*
 * A WPF editor window for laying out printable page templates made of lines and text blocks, with
 * the document itself held by a PrintEditor object (pages, styles and groups). Each Line or
 * TextBlock on the ObjectContainer canvas carries its PrintObject in Tag. UpdateControl copies
 * model values onto a visual, while handle drags, arrow keys and the property fields write changes
 * back into the model. The selection lives in _selectedList, and its first entry drives the
 * property fields and the two handle ellipses. While code fills those fields it raises
 * is_updating_controls, so the change handlers ignore its own writes. Documents are opened and
 * saved through file dialogs filtered to .xml, and zooming scales the canvas with a
 * RenderTransform.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using RepoLibrary;
using System.IO;
using System.Linq;

namespace RepoEditor 
{
    public partial class EditorWindow : Window
    {
        #region Поля

        const int LineThickness = 3;
        /// <summary>
        /// Side length in canvas units of both handle ellipses, used for their Width and Height.
        /// Handles are centred on a point by subtracting half of it, which is 10 for the 20-unit
        /// marker.
        /// </summary>
        const int ControlPointMarkerWidth = 20;
        const int ControlPointMarkerHeight = 20;
        /// <summary>
        /// Zoom factor shared by Zoom and the Shift+wheel handler. The wheel changes it in steps of
        /// 0.5 and keeps it between 1 and 5.
        /// </summary>
        double CurrentScale = 1;   // Текущий масштаб

        /// <summary>
        /// Raised while code writes values into the property and style controls (UpdateEditor,
        /// UpdateStyleList, Zoom_ValueChanged, cbGroupList_SelectionChanged). The TextChanged,
        /// SelectionChanged and Click handlers return early while it is set, so displayed values
        /// are not written back into the model. UpdateEllipses also skips reordering the handles
        /// while it is set.
        /// </summary>
        bool is_updating_controls;
        /// <summary>
        /// Selected canvas elements in the order they were picked. Index 0 is the primary element
        /// read by Selected, SelectedObject and UpdateEllipses. SelectedListAdd keeps duplicates
        /// out, but assigning Selected = null leaves a single null entry.
        /// </summary>
        List<FrameworkElement> _selectedList;
        /// <summary>
        /// Blue handle drawn at a line's start or a text block's top-left corner. Dragging it moves
        /// the whole primary element.
        /// </summary>
        Ellipse _moveEllipse;
        /// <summary>
        /// True from MoveEllipseMouseDown to MoveEllipseMouseUp, while the move handle holds mouse
        /// capture. MoveEllipseMouseMove does nothing when it is false.
        /// </summary>
        bool _moving;
        /// <summary>
        /// Green handle drawn at a line's end or a text block's bottom-right corner. Dragging it
        /// changes the end point or the size.
        /// </summary>
        Ellipse _resizeEllipse;
        /// <summary>
        /// True only between ResizeEllipseMouseDown and ResizeEllipseMouseUp.
        /// </summary>
        bool _resizing;
        /// <summary>
        /// Offset in canvas units added to both X and Y of every copy on a plain paste. It is also
        /// the default shift in Past before any mouse-based shift is computed.
        /// </summary>
        float past_delta = 50;
        /// <summary>
        /// Where the cursor sat inside a handle ellipse when it was pressed. Subtracting it during
        /// a drag keeps the handle from jumping so that its top-left corner sits under the cursor.
        /// </summary>
        System.Drawing.PointF _mousePoint;

        /// <summary>
        /// Document model that owns the pages, the current page's items, the styles, the groups and
        /// the file name. Every canvas element's Tag points at an object inside it.
        /// </summary>
        PrintEditor _printEditorObject;

        #endregion Поля

        #region Методы

        /// <summary>
        /// Builds the font lists and the two handle ellipses, then creates and initialises the
        /// model. The property fields are filled later, in Window_Loaded.
        /// </summary>
        public EditorWindow()
        {
            is_updating_controls = false;
            InitializeComponent();
            
            // Инициализируем ItemSource списка шрифтов
            List<string> sl = new List<string>();
            // Splitting on '#' and keeping the last segment leaves only the family name when
            // Source carries a location prefix; a name without '#' passes through unchanged.
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                string[] fs = font.Source.Split('#');
                sl.Add(fs[fs.Length - 1]);
            }
            // Both font combo boxes share one sorted list as ItemsSource. That shared list is why
            // UpdateStyleList can look up a font name in cbFont.Items and use the resulting index
            // for StyleFont.
            sl.Sort();
            cbFont.ItemsSource =sl;
            StyleFont.ItemsSource = sl;

            _mousePoint = new System.Drawing.PointF();

            // Задание параметров эллипса для текущей точки 
            _moveEllipse = new Ellipse();
            _moveEllipse.Stroke = Brushes.Black;
            _moveEllipse.StrokeThickness = 1;
            _moveEllipse.Fill =  Brushes.Blue;
            _moveEllipse.Opacity = 0.5;
            _moveEllipse.Width = ControlPointMarkerWidth;
            _moveEllipse.Height = ControlPointMarkerWidth;
            _moveEllipse.MouseDown += MoveEllipseMouseDown;
            _moveEllipse.MouseMove += MoveEllipseMouseMove;
            _moveEllipse.MouseUp += MoveEllipseMouseUp;
            ObjectContainer.Children.Add(_moveEllipse);

            // Задание параметров эллипса для изменения размеров 
            _resizeEllipse = new Ellipse();
            _resizeEllipse.Stroke = Brushes.Black;
            _resizeEllipse.StrokeThickness = 1;
            _resizeEllipse.Fill = Brushes.Green;
            _resizeEllipse.Opacity = 0.5;
            _resizeEllipse.Width = ControlPointMarkerWidth;
            _resizeEllipse.Height = ControlPointMarkerWidth;
            _resizeEllipse.MouseDown += ResizeEllipseMouseDown;
            _resizeEllipse.MouseMove += ResizeEllipseMouseMove;
            _resizeEllipse.MouseUp += ResizeEllipseMouseUp;
            ObjectContainer.Children.Add(_resizeEllipse);

            // The model must exist and be initialised before Window_Loaded calls UpdateEditor,
            // which returns early while _printEditorObject is null.
            _printEditorObject = new PrintEditor();
            _printEditorObject.Init();
            // Unscaled page size in canvas units. Zoom later sets the canvas to these values times
            // the scale, and ParentContainer is kept the same size so the scroll area matches the
            // page.
            ObjectContainer.Width = 794;
            ObjectContainer.Height = 1122;
            ParentContainer.Width = ObjectContainer.Width;
            ParentContainer.Height = ObjectContainer.Height;
            // The selection list is created last. Any UpdateEllipses or CheckAllSelected call
            // needs it, and the first such call comes from Window_Loaded.
            _selectedList = new List<FrameworkElement>();
        }

        // Событие окончания загрузки элемента управления
        private void Window_Loaded(object sender,
                             System.Windows.RoutedEventArgs e)
        {
            // Runs once the controls exist. It fills the page counter and empty property fields,
            // and hides both handles because nothing is selected yet.
            UpdateEditor();
            UpdateEllipses();
        }

        /// <summary>
        /// Adds an element only if the same reference is not already selected, so Shift-clicking
        /// one element twice keeps a single entry. It does not repaint; callers follow it with
        /// CheckAllSelected.
        /// </summary>
        private void SelectedListAdd(FrameworkElement item)
        {
            if (!isSelectedInList(item))
            {
                _selectedList.Add(item);
            }
        }

        /// <summary>
        /// True only while Past_under_mouse runs. It makes Past place copies relative to msPos
        /// instead of shifting them by past_delta.
        /// </summary>
        private bool isPaspingUnderMouse;
        /// <summary>
        /// Canvas position of the last right-button press. Past uses it as the target point when
        /// pasting under the mouse.
        /// </summary>
        private Point msPos;

        // Нажатие мыши на контейнере
        private void ObjectContainer_MouseDown(object sender,
                                 System.Windows.Input.MouseButtonEventArgs e)
        {
            // The right-click position is stored before the selection logic runs, so a later paste
            // under the mouse lands where the user clicked.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                msPos = Mouse.GetPosition(ObjectContainer);
            }
            // e.Source tells a click on a page element apart from a click on empty canvas. Shift
            // adds the element to the selection, while a plain click makes it the only selection.
            if (e.Source is Line || e.Source is TextBlock)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    SelectedListAdd(e.Source as FrameworkElement);
                }
                else
                {
                    Selected = e.Source as FrameworkElement;
                }
            }
            else if (e.Source is Canvas)
            {
                // A click on empty canvas starts a rubber-band selection. The selection is
                // cleared, the start corner is recorded and RectSel appears with zero size.
                // ObjectContainer_MouseMove then grows it and ObjectContainer_MouseUp finishes it.
                _selectedList.Clear();

                StartRect.X = (float)e.GetPosition(ObjectContainer).X;
                StartRect.Y = (float) e.GetPosition(ObjectContainer).Y;
                RectSel.Width = 0;
                RectSel.Height = 0;
                RectSel.Visibility = System.Windows.Visibility.Visible;
                // RectSel is moved to the end of the canvas children so the rubber band draws over
                // every page element.
                CanvasBringToFront(RectSel);
            }
            // Repaints the highlights, handles and fields for the new selection. Focus moves to
            // the canvas so arrow, Delete and Ctrl key presses reach the key handling, and marking
            // the event handled stops it from bubbling further.
            CheckAllSelected();
            Keyboard.Focus(ObjectContainer);
            e.Handled = true;
        }

        /// <summary>
        /// Устанавливаем новые опции в объект
        /// </summary>
        /// <param name="textBox">Элемент TextBox свойств</param>
        /// <param name="printObject">Печатный объект</param>
        private void SetOptions(TextBox textBox, PrintObject printObject)
        {
            // Picks the model field from the text box's Name. Failed number parsing, an
            // unsupported angle, or a line-only or text-only field used on the other kind of
            // object all throw. The empty catch then swallows the error, so that field stays
            // unchanged and the refresh at the end is skipped. A name that matches no case changes
            // nothing but still refreshes.
            try
            {
                switch (textBox.Name)
                {
                    case "ItemName": // Имя секции
                        printObject.Name = textBox.Text;
                        break;
                    case "Angle": // Угол поворота
                        // Only quarter turns are accepted, and 360 is stored as 0. For example
                        // "90" stores 90, while "45" throws NotSupportedException, which the catch
                        // below ignores.
                        switch (int.Parse(textBox.Text))
                        {
                            case 0:
                            case 360:
                                printObject.Angle = 0;
                                break;
                            case 90:
                                printObject.Angle = 90;
                                break;
                            case 180:
                                printObject.Angle = 180;
                                break;
                            case 270:
                                printObject.Angle = 270;
                                break;
                            default:
                                throw new NotSupportedException("Angle not supported");
                        }
                        break;
                    // In centimetre mode the typed value is turned into canvas units first: 2.54
                    // becomes 2.54 / 2.54 × 96 = 96. The result is stored through
                    // Utils.GetWildCoord. UpdateEditor reverses both steps with Utils.GetNormal
                    // and incm when it shows the value.
                    case "tbLeft": // Левая координата
                        float left = float.Parse(textBox.Text);
                        if (NeedCM())                        
                            left = (float)inpx(left);                        
                        printObject.Left = Utils.GetWildCoord(left);
                        break;
                    case "tbTop": // Верхняя координата
                        float top = float.Parse(textBox.Text);
                        if (NeedCM())
                            top = (float)inpx(top);
                        printObject.Top = Utils.GetWildCoord(top);
                        break;
                    case "tbRight": // Правая координата                        
                        float right = float.Parse(textBox.Text);
                        if (NeedCM())
                            right = (float)inpx(right);
                            
                        printObject.Right = Utils.GetWildCoord(right);                        
                        break;
                    case "tbBottom": // Нижняя координата
                        float bottom = float.Parse(textBox.Text);
                        if (NeedCM())
                            bottom = (float)inpx(bottom);
                            
                        printObject.Bottom = Utils.GetWildCoord(bottom);
                        break;
                    // Line length uses the same centimetre-to-unit conversion as the coordinates.
                    // The `as PrintLine` cast yields null for a text object, so typing here with a
                    // text selected throws and is ignored.
                    case "tbLength": // Длина линии
                        float len = float.Parse(textBox.Text);
                        if (NeedCM())
                            len = (float)inpx(len);
                        ((printObject as PrintLine)).Length = len;
                        break;
                    // Thickness is stored as typed, with no unit conversion; UpdateControl passes
                    // it straight to StrokeThickness.
                    case "Thikness": // Толщина линии
                        double th = double.Parse(textBox.Text);
                        ((printObject as PrintLine)).Thikness = th;
                        break;
                    case "Text": // Текст
                        // Text equal to the object's Name is not stored. UpdateControl already
                        // shows the Name on the canvas when the text is empty.
                        if (textBox.Text != printObject.Name)
                            ((printObject as PrintText)).Text = textBox.Text;
                        break;
                    case "Size": // Размер текста
                        ((printObject as PrintText)).FontSize = float.Parse(textBox.Text);
                        break;
                    case "tbItemType": // Тип принтуемого элемента
                        // Any integer is cast to CopyTypes without a range check. Only non-numeric
                        // input is rejected, through the parse exception.
                        printObject.Type = (PrintCore.CopyTypes)int.Parse(textBox.Text);
                        break;
                }
                // The refresh always redraws the primary element. When Texbox_TextChanged calls
                // this for other selected objects, it also redraws each of them itself.
                UpdateControl(Selected);
                UpdateEllipses();
            }
            catch (Exception)
            {
            }
        }

        // Изменил любой текст в полях: Текст, координаты, углы поворота и т.д.
        private void Texbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returning here while the editor fills the fields keeps UpdateEditor from writing its
            // displayed values back into the model.
            if (is_updating_controls) return;

            PrintObject po = null;
            // The edited field is applied to every selected object. Typing 100 into tbLeft with
            // three elements selected sets all three Left values to 100. An entry with no model
            // object hands SetOptions a null, whose assignment throws inside that method's try and
            // is ignored.
            for (int i = 0; i < _selectedList.Count; i++)
            {
                po = GetSelectedObject(i);
                TextBox tbox = sender as TextBox;
                SetOptions(tbox, po);
                UpdateControl(_selectedList[i]);
            }
        }

        // Флажки: Жирный шрифт и курсив
        private void Bold_Click(object sender, RoutedEventArgs e)
        {
            // Bold and italic apply only to the primary selected object, and only when it is a
            // text. The checkbox's Name chooses the flag.
            if (is_updating_controls) return;
            PrintObject po = SelectedObject;
            if (!(po is PrintText)) return;
            CheckBox chb = sender as CheckBox;
            switch (chb.Name)
            {
                case "Bold":
                    (po as PrintText).FontBold = chb.IsChecked.Value;
                    break;
                case "Italic":
                    (po as PrintText).FontItalic = chb.IsChecked.Value;
                    break;
            }
            UpdateControl(Selected);
        }

        private void Zoom(double scale)
        {
            // Scales about the canvas origin (0,0).
            Zoom(scale, 0, 0);
        }

        private void Zoom(double scale, double CenterX, double CenterY)
        {
            // A RenderTransform does not change layout, so the canvas and its parent are also
            // given the scaled size explicitly to make the scroll area grow. At scale 2 that gives
            // 794 × 2 = 1588 by 1122 × 2 = 2244.
            ScaleTransform scaleTransform = new ScaleTransform(scale, scale, CenterX, CenterY);
            // Реализовано через RenderTransform
            ObjectContainer.RenderTransform = scaleTransform;
            ObjectContainer.Width = 794 * scale;
            ObjectContainer.Height = 1122 * scale;
            ParentContainer.Width = ObjectContainer.Width;
            ParentContainer.Height = ObjectContainer.Height;

            CurrentScale = scale;

            // The slider's handler is detached while its value is set, so updating the slider does
            // not call Zoom_ValueChanged and Zoom again.
            slider1.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Zoom_ValueChanged);
            slider1.Value = scale;
            slider1.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Zoom_ValueChanged);
        }


        private void Zoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Guards against a ValueChanged event that arrives before the canvas field is set.
            if (ObjectContainer == null)
                return;
            try
            {
                // Raising the flag makes UpdateEllipses only reposition the handles without
                // reordering the canvas children. It also makes field handlers ignore any control
                // changes that happen during the zoom.
                is_updating_controls = true;
                Zoom(e.NewValue);
                UpdateEllipses();
            }
            finally
            {
                is_updating_controls = false;
            }
        }

        /// <summary>
        /// Создает новую линию и загоняет ее в массив линий и в Canvas 
        /// </summary>
        private void NewLine_Click(object sender, RoutedEventArgs e)
        {
            // Adds a horizontal line from (10,10) to (300,10) to the model's current page and
            // builds its Line. UpdateControl copies the coordinates, and the setter makes it the
            // only selection.
            Line line = PrintCore.CreateLine(_printEditorObject.AddLine(10, 10, 300, 10));
            ObjectContainer.Children.Add(line);
            UpdateControl(line);
            Selected = line;
        }

        /// <summary>
        /// Создает новый текст и загоняет его в массив текстов и в Canvas 
        /// </summary>
        private void NewText_Click(object sender, RoutedEventArgs e)
        {
            // Adds a text object at (10,10) to the current page and builds its TextBlock. The last
            // two arguments are its size, which UpdateControl applies as Width and Height.
            TextBlock txt = PrintCore.CreateTextBlock(_printEditorObject.AddText(10, 10, 200, 40));
            ObjectContainer.Children.Add(txt);
            UpdateControl(txt);
            Selected = txt;
        }

        // Удаляет выделенный на форме текст из массива печати и из контейнера на форме
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // With no current page there is nothing to delete from. Otherwise each selected
            // element's model object is removed from the current page, and the element is removed
            // from the canvas. Elements without a Tag are only removed from the canvas.
            if (_printEditorObject.PageItems == null) return;
            foreach (var select in _selectedList)
            {
                if (select.Tag != null)
                    _printEditorObject.PageItems.Items.Remove(select.Tag as PrintObject);
                ObjectContainer.Children.Remove(select);
            }
            // After the removal the selection is emptied. Refreshing the handles hides them, and
            // refreshing the editor clears the property fields.
            _selectedList.Clear();
            UpdateEllipses();
            UpdateEditor();
        }

        /// <summary>
        /// Сохраняет документ
        /// </summary>
        /// <param name="asNew">Сохранить как новый</param>
        /// <param name="coff">Коэффициент увеличения координаты y для развертки</param>
        private void Save(bool asNew, int coff = 0)
        {
            // An empty name means the file dialog is needed. That is the case for "save as", and
            // also for a plain save of a document with no stored FileName.
            string fileName = "";

            if (!asNew)
                fileName = _printEditorObject.FileName;
            if (fileName == "")
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "Безымянный";
                dialog.DefaultExt = ".xml";
                dialog.Filter = "XML документы (.xml)|*.xml";
                bool? result;
                result = dialog.ShowDialog();
                // A cancelled dialog leaves fileName empty, so the save below is skipped without
                // any message.
                if (result == true)
                {
                    fileName = dialog.FileName;
                }
            }
            if (fileName != "")
            {
                try
                {
                    // Writing is left to the model. Any exception it raises is shown in a message
                    // box and the document stays in memory unchanged.
                    _printEditorObject.Save(fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            } 
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A plain save reuses the document's stored file name when there is one.
            Save(false);
        }

        /// <summary>
        /// Загружает новый документ
        /// </summary>
        private void Load()
        {
            // Nothing changes if the dialog is cancelled. On OK the window title shows the file
            // name, and the model and selection are reset before loading so no old element stays
            // selected. The canvas, the group lists and the fields are then rebuilt from the
            // loaded document.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.Filter = "XML документы (.xml)|*.xml";
            bool? result;
            result = dialog.ShowDialog();
            if (result == true)
            {
                string fileName = dialog.FileName;
                Title = "Repo редактор (" + System.IO.Path.GetFileName(fileName) + ")";
                // Выполняет сброс
                _printEditorObject.Reset();
                _selectedList.Clear();
                _printEditorObject.Load(fileName);
                UpdateCanvas();
                UpdateGroupList();
                UpdateEditor();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Shows the open dialog; Load does all of the work.
            Load();
        }

        // Открывает новый документ
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // A new document gets one empty page after the reset. That gives UpdateCanvas and the
            // page counter a page to show.
            _printEditorObject.Reset();
            _printEditorObject.AddPage();
            UpdateCanvas();
            UpdateEditor();
        }
        
        // Переходит на предыдущую страницу
        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            // PrevPage reports whether the page changed. The canvas and fields are rebuilt only
            // then, so pressing it on the first page does nothing.
            if (_printEditorObject.PrevPage())
            {
                UpdateCanvas();
                UpdateEditor();
            }
        }

        // Переходит на следующую страницу
        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            // Same as PrevPage_Click, moving forward; nothing changes on the last page.
            if (_printEditorObject.NextPage())
            {
                UpdateCanvas();
                UpdateEditor();
            }
        }

        // Изменил шрифт у стиля
        private void StyleFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edits the style chosen in the Styles list, looked up by its displayed name.
            // RefreshStyle reapplies the style to the current page's texts that use it, and
            // UpdateCanvas redraws them, which also clears the selection.
            if (is_updating_controls) return;
            if (Styles.SelectedValue != null)
            {
                ComboBox cb = sender as ComboBox;
                PrintFont style = _printEditorObject.StyleByName(Styles.SelectedValue.ToString());
                style.FontName = cb.SelectedValue.ToString();
                RefreshStyle(style);
                UpdateCanvas();
            }
        }

        // Изменил размер, жирность или курсивность у стиля
        private void StyleSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            // One handler serves both the size box and the name box, told apart by Name. The size
            // is parsed as an integer, so "10.5" throws and is ignored.
            if (is_updating_controls) return;
            if (Styles.SelectedValue != null)
            {
                TextBox tb = sender as TextBox;
                PrintFont style = _printEditorObject.StyleByName(Styles.SelectedValue.ToString());
                try
                {
                    switch (tb.Name)
                    {
                        case "StyleSize":
                            style.Size = (float)int.Parse(tb.Text);
                            RefreshStyle(style);
                            UpdateCanvas();
                            break;
                        case "StyleName":
                            // The new name is set on the style before RenameStyle runs.
                            // RenameStyle needs the old name to find the texts and list entries to
                            // update.
                            string oldname = style.Name;
                            style.Name = tb.Text;
                            RenameStyle(oldname, style);
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        // Изменил жирность и курсивность у стиля
        private void StyleBold_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's Name decides whether bold or italic changes. Afterwards the style is
            // reapplied to the current page and the canvas is redrawn.
            if (is_updating_controls) return;
            if (Styles.SelectedValue != null)
            {
                CheckBox cb = sender as CheckBox;
                PrintFont style = _printEditorObject.StyleByName(Styles.SelectedValue.ToString());

                switch (cb.Name)
                {
                    case "StyleBold":
                        style.Bold = cb.IsChecked.Value;
                        break;
                    case "StyleItalic":
                        style.Italic = cb.IsChecked.Value;
                        break;
                }
                RefreshStyle(style);
                UpdateCanvas();
            }
        }

        // Переключился на другой стиль
        private void Styles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing another style refreshes the editor; UpdateStyleList then fills the style
            // fields from that style.
            if (!is_updating_controls) UpdateEditor();
        }

        // Изменил что-либо в комбобоксе
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // One handler serves every property combo box, chosen by Name, and applies the choice
            // to each selected object. Kind checks skip objects the setting does not fit, while
            // copy type and group apply to every object. A style lookup by the selected value
            // happens for every box, but only cbTextStyle uses its result.
            if (is_updating_controls) return;
            ComboBox cb = sender as ComboBox;

            if (cb.SelectedValue != null)
            {
                PrintFont style = _printEditorObject.StyleByName(cb.SelectedValue.ToString());
                PrintObject po = null;
                for (var i = 0; i < _selectedList.Count; i++)
                {
                    po = GetSelectedObject(i);
                    switch (cb.Name)
                    {
                        case "cbTextStyle":
                            if (po is PrintText)
                                (po as PrintText).AssignStyle(style);
                            break;
                        case "cbFont":
                            if (po is PrintText)
                                (po as PrintText).FontName = cb.SelectedValue.ToString();
                            break;
                        case "cbLineStyle":
                            // The list index is stored as DrawType. UpdateControl turns it into a
                            // dash pattern with Utils.GetArrByType.
                            if (po is PrintLine)
                                (po as PrintLine).DrawType = cb.SelectedIndex;
                            break;
                        case "cbWrap":
                            if (po is PrintText)
                                (po as PrintText).TextWrap = GetWrapbyIndex(cb.SelectedIndex);
                            break;
                        case "cbAlign":
                            if (po is PrintText)
                                (po as PrintText).TextAlign = GetAlignbyIndex(cb.SelectedIndex);
                            break;
                        case "cbCopyType":
                            // The combo index is cast straight to TemplateTypes, so the item order
                            // must match the enum order.
                            po.TemplateType = (PrintCore.TemplateTypes)cb.SelectedIndex;
                            break;
                        case "cbGroupType":
                            // The group index is the position in cbGroupType. UpdateGroupList
                            // fills that box in PrintGroups order, so the position identifies the
                            // group.
                            po.GroupIndex = cb.SelectedIndex;
                            break;
                    }
                    UpdateControl(_selectedList[i]);
                }
            }
        }

        // Добавление нового стиля
        private void AddStyle_Click(object sender, RoutedEventArgs e)
        {
            // The model always creates the style. Only when no style is chosen in the list and a
            // name has been typed are the form's style fields copied into it. An exception, such
            // as a non-integer size, stops the copying at that field, but earlier fields stay set.
            PrintFont newstyle = _printEditorObject.AddStyle();
            if (Styles.SelectedValue == null && StyleName.Text != "")
            {
                try
                {
                    newstyle.Name = StyleName.Text;
                    newstyle.FontName = StyleFont.SelectedValue.ToString();
                    newstyle.Size = (float)int.Parse(StyleSize.Text);
                    newstyle.Bold = StyleBold.IsChecked.Value;
                    newstyle.Italic = StyleItalic.IsChecked.Value;
                }
                catch
                {
                }
            }
            // Items.Add returns the new item's index, so the new style becomes the selected one.
            // The selection change then refreshes the fields.
            Styles.SelectedIndex = Styles.Items.Add(newstyle.Name);
            UpdateEditor();
        }

        /// <summary>
        /// Conversions assume 96 canvas units per inch and 2.54 cm per inch. So 96 units → 2.54 cm
        /// and 1 cm → 96 / 2.54 ≈ 37.8 units. The float overloads do the same in single precision.
        /// </summary>
        private double incm(double pixel) { return pixel * 2.54 / 96; }
        private float incm(float pixel) { return pixel * 2.54F / 96; }
        private double inpx(double cm) { return cm / 2.54 * 96; }
        private float inpx(float cm) { return cm / 2.54F * 96; }

        /// <summary>
        /// Определяет, выделен текущий элемент или нет
        /// </summary>
        /// <param name="el">Элемент управления</param>
        /// <returns></returns>
        private FrameworkElement FindSelectedInList(FrameworkElement el)
        {
            // Compares by reference and returns the matching element or null. Null entries are
            // skipped, so looking up null always returns null.
            foreach (var item in _selectedList)
            {
                if (item != null)
                {
                    if (item == el)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Текущий выделенный и граничный элемент управления
        /// </summary>
        FrameworkElement Selected
        {
            // The first list entry is the primary selection: it fills the property fields and
            // carries the handles. It is null when the list is empty.
            get
            {
                if (_selectedList.Count > 0)
                {
                    return _selectedList[0];
                }
                return null;
            }
            // Either branch leaves a list holding exactly one entry, the assigned value, which may
            // be null. The assignment then repaints highlights, handles and fields through
            // CheckAllSelected.
            set
            {
                if (_selectedList.Count == 0)
                {
                    _selectedList.Add(value);
                }
                else
                {
                    _selectedList.Clear();
                    _selectedList.Add(value);
                }
                CheckAllSelected();
            }
        }


        /// <summary>
        /// Получает обьект печати, выбранный в index
        /// </summary>
        /// <returns></returns>
        private PrintObject GetSelectedObject(int index)
        {
            // Returns null for an index past the end, a null entry, an element with no Tag, or a
            // Tag that is not a PrintObject.
            if (_selectedList.Count <= index || _selectedList[index] == null || _selectedList[index].Tag==null)
                return null;
            return _selectedList[index].Tag as PrintObject;
        }

        /// <summary>
        /// Текущий выделенный и граничный объект печати
        /// </summary>
        PrintObject SelectedObject
        {
            // The model object of the primary selected element, or null when nothing is selected.
            get
            {
                if (_selectedList.Count > 0)
                {
                    return _selectedList[0].Tag as PrintObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Снимает выделение со всех объектов
        /// </summary>
        private void SelectNone()
        {
            // Resets the look of every TextBlock and Line on the canvas, whether or not it is in
            // the selection list. Texts get a transparent background and lines a black stroke.
            foreach (var item in ObjectContainer.Children)
            {
                if (item is TextBlock)
                {
                    (item as TextBlock).Background = Brushes.Transparent;
                }
                if (item is Line)
                {
                    (item as Line).Stroke = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Проверяет выделение списка всех объектов на форме
        /// </summary>
        private void CheckAllSelected()
        {
            // Clears all highlights, then marks selected texts with an aqua background and
            // selected lines with a red stroke. Each selected element is moved to the end of the
            // canvas children in list order, so the last one picked draws on top. Handles and
            // fields are refreshed last.
            SelectNone();
            for (int i = 0; i < _selectedList.Count; i++)
            {
                if (_selectedList[i] != null)
                {
                    // Подсветка выделенных элементов
                    if (_selectedList[i] is TextBlock)
                        (_selectedList[i] as TextBlock).Background = Brushes.Aqua;
                    else if (_selectedList[i] is Line)
                        (_selectedList[i] as Line).Stroke = Brushes.Red;
                    CanvasBringToFront(_selectedList[i]);
                }
            }
            UpdateEllipses();
            UpdateEditor();
        }

        /// <summary>
        /// Проверяет наличие двумерного элемента управления в списке выделенных
        /// </summary>
        /// <param name="el">Проверяемый элемент управления</param>
        /// <returns></returns>
        private bool isSelectedInList(FrameworkElement el)
        {
            // Membership test used by SelectedListAdd to avoid duplicates.
            return FindSelectedInList(el) != null;
        }

        /// <summary>
        /// Переводит индекс в textwrap
        /// </summary>
        private System.Windows.TextWrapping GetWrapbyIndex(int Index)
        {
            // Index order matches the wrap combo: 0 is Wrap and 1 is NoWrap. Any other index,
            // including -1 for no selection, gives Wrap.
            switch (Index)
            {
                case 0:
                    return System.Windows.TextWrapping.Wrap;
                case 1:
                    return System.Windows.TextWrapping.NoWrap;
            }
            return System.Windows.TextWrapping.Wrap;
        }

        /// <summary>
        /// Переводит индекс в textalign
        /// </summary>
        private System.Windows.TextAlignment GetAlignbyIndex(int Index)
        {
            // Index order matches the align combo: 0 is Left, 1 is Center, 2 is Right. Any other
            // index gives Left.
            switch (Index)
            {
                case 0:
                    return System.Windows.TextAlignment.Left;
                case 1:
                    return System.Windows.TextAlignment.Center;
                case 2:
                    return System.Windows.TextAlignment.Right;
            }
            return System.Windows.TextAlignment.Left;
        }

        /// <summary>
        /// Инициализация списка групп
        /// </summary>
        private void UpdateGroupList()
        {
            // Both group combo boxes are rebuilt from PrintGroups with the same names in the same
            // order, which keeps a group's position the same in both. Their previous selected
            // indices are put back afterwards.
            int cbGlind = cbGroupList.SelectedIndex;
            int cbGtind = cbGroupType.SelectedIndex;
            cbGroupList.Items.Clear();
            cbGroupType.Items.Clear();
            foreach (var item in _printEditorObject.PrintGroups)
            {
                cbGroupList.Items.Add(item.Name);
                cbGroupType.Items.Add(item.Name);
            }
            cbGroupList.SelectedIndex = cbGlind;
            cbGroupType.SelectedIndex = cbGtind;
        }

        /// <summary>
        /// Инициализация списка стилей 
        /// </summary>
        private void UpdateStyleList()
        {
            // Rebuilds the Styles list and keeps the selected style by name, not by index. The
            // flag stops the list's own selection events, and the style field writes below, from
            // reaching their handlers.
            if (_printEditorObject.Styles.Count > 0)
            {
                is_updating_controls = true;
                try
                {
                    string selStyle = "";

                    if (Styles.SelectedValue != null)
                    {
                        selStyle = Styles.SelectedValue.ToString();
                    }
                    Styles.Items.Clear();
                    foreach (PrintFont item in _printEditorObject.Styles)
                    {
                        if (item.Name == selStyle)
                            Styles.SelectedIndex = Styles.Items.Add(item.Name);
                        else
                            Styles.Items.Add(item.Name);
                    }
                    if (Styles.SelectedValue != null)
                    {
                        PrintFont style = _printEditorObject.StyleByName(Styles.SelectedValue.ToString());
                        StyleName.Text = style.Name;
                        // StyleFont and cbFont share the same font list, so an index found in
                        // cbFont.Items is valid for StyleFont. A font not in the list gives -1,
                        // which means no selection.
                        StyleFont.SelectedIndex = cbFont.Items.IndexOf(style.FontName);
                        StyleSize.Text = style.Size.ToString();
                        StyleBold.IsChecked = style.Bold;
                        StyleItalic.IsChecked = style.Italic;
                    } 
                }
                finally
                {
                    is_updating_controls = false;
                }   
            }
            else
            {
                // With no styles, the list is just emptied and the style fields keep their old
                // values.
                Styles.Items.Clear();
            }
        }

        /// <summary>
        /// Выдает индекс по textwrap
        /// </summary>
        private int GetWrapIndex(System.Windows.TextWrapping tw)
        {
            // Inverse of GetWrapbyIndex. Any other wrap mode gives -1, which leaves the combo with
            // no selection.
            if (tw == System.Windows.TextWrapping.Wrap)
                return 0;
            if (tw == System.Windows.TextWrapping.NoWrap)
                return 1;
            return -1;
        }

        /// <summary>
        /// Выдает индекс по textalign
        /// </summary>
        private int GetAlignIndex(System.Windows.TextAlignment ta)
        {
            // Inverse of GetAlignbyIndex. Justify or any other value gives -1, which means no
            // selection.
            if (ta == System.Windows.TextAlignment.Left)
                return 0;
            if (ta == System.Windows.TextAlignment.Center)
                return 1;
            if (ta == System.Windows.TextAlignment.Right)
                return 2;
            return -1;
        }

        // Переписывает все значения в полях
        private void UpdateEditor()
        {
            // Returns early when the model does not exist yet. Otherwise it refreshes the page
            // counter, then either clears the fields or fills them from the primary selected
            // object, and always ends with UpdateStyleList.
            if (_printEditorObject == null)
                return;

            // Shows the model's page index and page count as "index/count", for example "1/3".
            PageIndex.Text = String.Format("{0}/{1}", _printEditorObject.PageIndex, _printEditorObject.PageCount);

            if (Selected == null)
            {
                // With nothing selected, every property field is blanked and every combo box is
                // set to no selection.
                ItemName.Text = "";
                tbLeft.Text = "";
                tbRight.Text = "";
                tbTop.Text = "";
                tbBottom.Text = "";
                Angle.Text = "";
                tbLength.Text = "";
                cbTextStyle.Items.Clear();
                Text.Text = "";
                cbFont.SelectedIndex = -1;
                cbAlign.SelectedIndex = -1;
                cbLineStyle.SelectedIndex = -1;
                cbWrap.SelectedIndex = -1;
                cbGroupType.SelectedIndex = -1;
                cbCopyType.SelectedIndex = -1;
                Thikness.Text = "";
                Size.Text = "";
                tbItemType.Text = "";
                Bold.IsChecked = false;
                Italic.IsChecked = false;
            }
            else
            {
                // The flag is raised for the whole fill, so the TextChanged and SelectionChanged
                // events it triggers do not write these values back.
                is_updating_controls = true;
                try
                {
                    PrintObject po = SelectedObject;
                    ItemName.Text = po.Name;
                    tbItemType.Text = ((int)po.Type).ToString();
                    // Stored coordinates go through Utils.GetNormal and, in centimetre mode,
                    // through incm. They are shown with two decimals, so 96 units appears as
                    // "2.54" in centimetre mode.
                    float left = Utils.GetNormal(po.Left);
                    float right = Utils.GetNormal(po.Right);
                    float top = Utils.GetNormal(po.Top);
                    float bottom = Utils.GetNormal(po.Bottom);

                    if (NeedCM())
                    {
                        left = (float)incm(left);
                        top = (float)incm(top);
                        bottom = (float)incm(bottom);
                        right = (float)incm(right);
                    } 
                    tbLeft.Text = left.ToString("F");
                    tbTop.Text = top.ToString("F");
                    tbBottom.Text = bottom.ToString("F");
                    tbRight.Text = right.ToString("F");
                    // A stored GroupIndex of -2 is shown as no selection (-1). Every other value
                    // is used directly as the combo index.
                    cbGroupType.SelectedIndex = (po.GroupIndex == -2 ? -1 : po.GroupIndex);
                    cbCopyType.SelectedIndex = (int) po.TemplateType;
                    Angle.Text = po.Angle.ToString();
                    if (po is PrintLine)
                    {
                        PrintLine line = (po as PrintLine);
                        Thikness.Text = line.Thikness.ToString();
                        float len = line.Length;
                        // The line length is converted to centimetres in centimetre mode, just
                        // like the coordinates.
                        if (NeedCM())
                            len = incm(len);
                        tbLength.Text = len.ToString("F");
                        cbLineStyle.SelectedIndex = line.DrawType;
                    }
                    if (po is PrintText)
                    {
                        // The text-style combo is refilled only when its item count differs from
                        // the number of styles. Renames within the same count are handled by
                        // RenameStyle, which edits the entries in place.
                        if (cbTextStyle.Items.Count != _printEditorObject.Styles.Count)
                        {
                            cbTextStyle.Items.Clear();
                            foreach (var item in _printEditorObject.Styles)
                                cbTextStyle.Items.Add(item.Name);
                        }

                        PrintText text = ((po as PrintText));
                        Text.Text = text.Text;
                        chb_PrintOnDop.IsChecked = text.PrintOnDop;
                        // For text the right and bottom fields are overwritten with the width
                        // and height, in cm when cm mode is on, replacing the "F" formatting set above.
                        tbRight.Text = (NeedCM() ? incm(text.Right) : text.Right).ToString();
                        tbBottom.Text = (NeedCM() ? incm(text.Bottom) : text.Bottom).ToString();
                        // The style combo shows the text's style name only for styled texts. An
                        // unstyled text leaves the combo empty even when a style name exists.
                        if (text.IsStyled)
                            cbTextStyle.SelectedIndex = cbTextStyle.Items.IndexOf(text.TextStyle);
                        else
                            cbTextStyle.SelectedIndex = -1;
                        // Fonts are matched by name in cbFont's list. A font not in the system
                        // list gives -1, which means no selection.
                        cbFont.SelectedIndex = cbFont.Items.IndexOf(text.FontName);
                        Size.Text = text.FontSize.ToString();
                        Bold.IsChecked = text.FontBold;
                        Italic.IsChecked = text.FontItalic;
                        // Align and wrap use the inverse index helpers, so values outside the
                        // combo entries show as no selection.
                        cbAlign.SelectedIndex = GetAlignIndex(text.TextAlign);
                        cbWrap.SelectedIndex = GetWrapIndex(text.TextWrap);
                    }
                }
                finally
                {
                    is_updating_controls = false;
                }            
            }
            UpdateStyleList();
        }

        /// <summary>
        /// Координаты в cm
        /// </summary>
        /// <returns></returns>
        private bool NeedCM()
        {
            // A null IsChecked (indeterminate) counts as pixel mode.
            return cbCM.IsChecked == true ? true : false;
        }

        // Перерисовка холста для страницы из массива
        private void UpdateCanvas()
        {
            // Rebuilds the canvas from the model's current page. If there is no current page it
            // uses the first page, and it does nothing more when the document has no pages. Only
            // lines and texts get visuals; other model object types are skipped. ResetCanvas first
            // empties the selection.
            ResetCanvas();
            PrintPage page = null;
            if (_printEditorObject.PageItems == null) page = _printEditorObject.Pages[0];
            else page = _printEditorObject.PageItems;
            if (_printEditorObject.PageCount > 0)
            {
                foreach (var obj in page.Items)
                {
                    if (obj is PrintLine)
                    {
                        Line line = PrintCore.CreateLine((obj as PrintLine));
                        ObjectContainer.Children.Add(line);
                        UpdateControl(line);
                    }

                    if (obj is PrintText)
                    {
                        TextBlock text = PrintCore.CreateTextBlock((obj as PrintText));
                        ObjectContainer.Children.Add(text);
                        UpdateControl(text);
                    }
                }
            }
        }

        /// <summary>
        /// Сбрасывает холст
        /// </summary>
        private void ResetCanvas()
        {
            // Assigning null leaves one null entry, which Clear then removes. Tags are cleared
            // before the children are removed so the old visuals no longer point at model objects.
            // Children.Clear removes everything, including the handle ellipses, until something
            // brings them to the front again.
            Selected = null;
            _selectedList.Clear();
            foreach (var element in ObjectContainer.Children)
            {
                (element as FrameworkElement).Tag = null;
            }
            ObjectContainer.Children.Clear();
        }
     
        /// <summary>
        /// Обновляет элемент управления в соответствии с его печатным объектом
        /// </summary>
        /// <param name="control">Элемент управления</param>
        private void UpdateControl(FrameworkElement control)
        {
            // Nothing is done for a null element or one without a model object.
            if (control == null)
                return;
            if (control.Tag == null)
                return;
           
            var po = control.Tag as PrintObject;
            // Line endpoints come straight from the model: (Left,Top) to (Right,Bottom). The dash
            // pattern comes from DrawType.
            if (po is PrintLine) // Если строка, то обновляется компонент Line
            {
                PrintLine pl = (PrintLine)(po);
                (control as Line).X1 = (float)pl.Left;
                (control as Line).Y1 = (float)pl.Top;
                (control as Line).X2 = (float)pl.Right;
                (control as Line).Y2 = (float)pl.Bottom;
                (control as Line).StrokeThickness = pl.Thikness;

                (control as Line).StrokeDashArray = Utils.GetArrByType(pl.DrawType);
            }
            else if (po is PrintText) // Если текст, то обновляется компонент TextBlock
            {
                PrintText pt = (PrintText)(po);
                // For text, Left and Top are the canvas position, while Right and Bottom are used
                // as Width and Height. For example, Left=10, Top=10, Right=200, Bottom=40 gives a
                // 200 × 40 box at (10,10).
                Canvas.SetLeft(control, (po as PrintText).Left);
                Canvas.SetTop(control, (po as PrintText).Top);
                control.Width = (pt).Right;
                control.Height = pt.Bottom;
                
                if (pt.Text.Length > 0) // Пустой текст заменяется именем объекта
                    (control as TextBlock).Text = pt.Text;
                else
                    (control as TextBlock).Text = pt.Name;
                (control as TextBlock).FontFamily = new System.Windows.Media.FontFamily(pt.FontName);
                float font_size = pt.FontSize;
                // WPF rejects a font size of zero or below, so such a stored size is shown as 1.
                if (font_size <= 0) font_size = 1;
                (control as TextBlock).FontSize = font_size;

                if (pt.FontItalic)
                    (control as TextBlock).FontStyle = FontStyles.Italic;
                else
                    (control as TextBlock).FontStyle = FontStyles.Normal;
                
                if (pt.FontBold)
                    (control as TextBlock).FontWeight = FontWeights.Bold;
                else
                    (control as TextBlock).FontWeight = FontWeights.Normal;

                // The check also passes when a RenderTransform is already present. That way a
                // block whose angle returns to 0 gets a zero rotation and stops looking rotated.
                // RotateTransform turns the block about its top-left corner.
                if (control.RenderTransform != null || (po as PrintText).Angle != 0)
                {
                    RotateTransform rt = new RotateTransform((po as PrintText).Angle);
                    control.RenderTransform = rt;
                }
                (control as TextBlock).TextWrapping = pt.TextWrap;
                (control as TextBlock).TextAlignment = pt.TextAlign;
            }
        }

        /// <summary>
        /// Обновляет положение эллипсов
        /// </summary>
        private void UpdateEllipses()
        {
            // Both handles are shown only when something is selected. The move handle is centred
            // on a text's top-left corner or a line's start. For a text at (10,10), the handle's
            // left edge goes to 10 − 20/2 = 0.
            bool gotSelection = Selected != null;
            _moveEllipse.Visibility = gotSelection ? Visibility.Visible : Visibility.Hidden;
            if (gotSelection)
            {
                if (Selected is TextBlock)
                {
                    Canvas.SetLeft(_moveEllipse, Canvas.GetLeft(Selected) - _moveEllipse.Width/2);
                    Canvas.SetTop(_moveEllipse, Canvas.GetTop(Selected) - _moveEllipse.Height/2);
                }
                else if (Selected is Line)
                {
                    Line l = Selected as Line;
                    Canvas.SetLeft(_moveEllipse, l.X1 - _moveEllipse.Width / 2);
                    Canvas.SetTop(_moveEllipse, l.Y1 - _moveEllipse.Height / 2);
                }
                // Bringing the handle to the end of the canvas children keeps it above the
                // elements and lets it catch clicks. This is skipped during zooming.
                if (!is_updating_controls)
                {
                    CanvasBringToFront(_moveEllipse);
                } 
            }

            _resizeEllipse.Visibility = _moveEllipse.Visibility;
            if (gotSelection)
            {
                if (Selected is TextBlock)
                {
                    // The resize handle is centred on a text's bottom-right corner or a line's
                    // end. For a 200 × 40 text at (10,10), its left edge goes to 10 + 200 − 10 =
                    // 200 and its top to 10 + 40 − 10 = 40.
                    Canvas.SetLeft(_resizeEllipse, Canvas.GetLeft(Selected) + Selected.Width - _resizeEllipse.Width/2);
                    Canvas.SetTop(_resizeEllipse, Canvas.GetTop(Selected) + Selected.Height - _resizeEllipse.Height/2);
                }
                else if (Selected is Line)
                {
                    Line l = Selected as Line;
                    Canvas.SetLeft(_resizeEllipse, l.X2 - _resizeEllipse.Width/2);
                    Canvas.SetTop(_resizeEllipse, l.Y2 - _resizeEllipse.Height/2);
                }
                if (!is_updating_controls)
                {
                    CanvasBringToFront(_resizeEllipse);
                }
            }
        }

        /// <summary>
        /// Двигает элемент управления вверх по stack
        /// </summary>
        /// <param name="Object">Элемент управления</param>
        private void CanvasBringToFront(FrameworkElement Object)
        {
            // The canvas draws later children above earlier ones, so removing and re-adding an
            // element puts it on top. Remove does nothing for a non-child, so this also puts back
            // an element that was not on the canvas, such as the handles after ResetCanvas.
            ObjectContainer.Children.Remove(Object);
            ObjectContainer.Children.Add(Object);
        }

        /// <summary>
        /// Обновление стиля для всех на странице
        /// </summary>
        private void RefreshStyle(PrintFont style)
        {
            // Reapplies the style only to texts on the current page whose TextStyle equals the
            // style's name. Texts on other pages are not updated here.
            foreach (var po in _printEditorObject.PageItems.Items)
            {
                if (po is PrintText && (po as PrintText).TextStyle == style.Name)
                {
                    (po as PrintText).AssignStyle(style);
                }
            }
        }

        /// <summary>
        /// Переименовываем стиль
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="style"></param>
        private void RenameStyle(string oldName, PrintFont style)
        {
            // Runs after the style already has its new name, so texts on every page are matched by
            // the old name. The Styles list entry is replaced in place and its index selected
            // again. Then the first matching entry in cbTextStyle is renamed, its selection is
            // kept if it had one, and the method returns.
            foreach (PrintPage page in _printEditorObject.Pages)
            {
                foreach (var po in page.Items)
                {
                    if (po is PrintText && (po as PrintText).TextStyle == oldName)
                    {
                        (po as PrintText).AssignStyle(style);
                    }
                }
            }
            int tmpindex = Styles.SelectedIndex;
            Styles.Items[tmpindex] = style.Name;
            Styles.SelectedIndex = tmpindex;
            for (int i = 0; i < cbTextStyle.Items.Count; i++)
            {
                if ((string) cbTextStyle.Items[i] == oldName)
                {
                    bool selected = cbTextStyle.SelectedIndex == i;
                    cbTextStyle.Items[i] = style.Name;
                    if (selected)
                    {
                        cbTextStyle.SelectedIndex = i;
                    }
                    return;
                }
            }
        }
        #endregion Методы

        #region События элементов
        /* Данный набор методов реализует перемещение текущей точки кривой
         * под курсором, нажатие мыши захватывает курсор, а отпускание мыши
         * освобождает его.
         **/
        private void MoveEllipseMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The resize handle is hidden for the duration of the move. Mouse capture keeps
            // MouseMove events coming after the cursor leaves the small ellipse.
            if (Selected != null)
            {
                _resizeEllipse.Visibility = Visibility.Hidden;
                _mousePoint.X = (float)e.GetPosition(_moveEllipse).X;
                _mousePoint.Y = (float)e.GetPosition(_moveEllipse).Y;
                _moveEllipse.CaptureMouse();
                _moving = true;
            }
        }

        private void MoveEllipseMouseMove(object sender, MouseEventArgs e)
        {
            if (_moving)
            {
                // The handle follows the cursor, minus the grab offset. Its centre (s1,s2) is the
                // new anchor point, and Shift rounds it to whole units.
                Canvas.SetLeft(_moveEllipse, 
                       e.GetPosition(ObjectContainer).X - _mousePoint.X);
                Canvas.SetTop(_moveEllipse, 
                       e.GetPosition(ObjectContainer).Y - _mousePoint.Y);

                double s1 = Canvas.GetLeft(_moveEllipse) + _moveEllipse.Width/2;
                double s2 = Canvas.GetTop(_moveEllipse) + _moveEllipse.Height/2;

                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    s1 = Math.Round(s1);
                    s2 = Math.Round(s2);
                }

                if (Selected is Line)
                {
                    // A line keeps its width and height, so the whole line moves. A line from
                    // (10,10) to (300,10) dragged to anchor (50,20) becomes (50,20) to (340,20).
                    double w = (Selected as Line).X2 - (Selected as Line).X1;

                    (Selected as Line).X1 = s1;
                    (Selected as Line).X2 = w + s1;

                    double h = (Selected as Line).Y2 - (Selected as Line).Y1;

                    (Selected as Line).Y1 = s2;
                    (Selected as Line).Y2 = h + s2;
                }
                if (Selected is TextBlock)
                {
                    Canvas.SetLeft(Selected, s1);
                    Canvas.SetTop(Selected, s2);
                }

                // The model gets the new Left and Top. For a line it also gets the moved end
                // point, because a line's Right and Bottom are coordinates rather than a size. The
                // fields and handles refresh on every mouse move.
                PrintObject po = SelectedObject;
                po.Left = (float)s1;
                po.Top = (float)s2;
                if (po is PrintLine)
                {
                    po.Right = (float)(Selected as Line).X2;
                    po.Bottom = (float)(Selected as Line).Y2;
                }

                UpdateEditor();
                UpdateEllipses();        
            }
        }

        /// <summary>
        /// Ends the drag. The resize handle is shown again, the handles are placed from the
        /// element's final position, and capture is released.
        /// </summary>
        private void MoveEllipseMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_moving)
            {
                _resizeEllipse.Visibility = Visibility.Visible;
                UpdateEllipses();
                _moveEllipse.ReleaseMouseCapture();
                _moving = false;
            }
        }

        /* Данный набор методов реализует изменение крайней точки кривой
         * под курсором, нажатие мыши захватывает курсор, а отпускание мыши
         * освобождает его.
         **/

        private void ResizeEllipseMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Selected != null)
            {
                // Records the grab offset and captures the mouse, just like the move handle. The
                // move handle stays visible here.
                _mousePoint.X = (float)e.GetPosition(_resizeEllipse).X;
                _mousePoint.Y = (float)e.GetPosition(_resizeEllipse).Y;
                _resizeEllipse.CaptureMouse();
                _resizing = true;
            }
        }

        private void ResizeEllipseMouseMove(object sender, MouseEventArgs e)
        {
            if (_resizing)
            {
                // The centre of the dragged handle, (ss1,ss2), is the new bottom-right corner or
                // line end.
                Canvas.SetLeft(_resizeEllipse, e.GetPosition(ObjectContainer).X - _mousePoint.X);
                Canvas.SetTop(_resizeEllipse, e.GetPosition(ObjectContainer).Y - _mousePoint.Y);

                double ss1 = Canvas.GetLeft(_resizeEllipse) + _resizeEllipse.Width / 2;
                double ss2 = Canvas.GetTop(_resizeEllipse) + _resizeEllipse.Height / 2;

                PrintObject po = SelectedObject;
                if (Selected is TextBlock)
                {
                    // A text's size changes only while the handle stays right of and below its
                    // top-left corner. Dragging past that corner keeps the last positive size. The
                    // model receives the size truncated to whole units.
                    if (ss1 - Canvas.GetLeft(Selected) > 0)
                        Selected.Width = ss1 - Canvas.GetLeft(Selected);

                    if (ss2 - Canvas.GetTop(Selected) > 0)
                        Selected.Height = ss2 - Canvas.GetTop(Selected);

                    (po as PrintText).Width = (int)Selected.Width;
                    (po as PrintText).Height = (int)Selected.Height;
                }
                else if (Selected is Line)
                {
                    Line l = Selected as Line;

                    // True when the pointer is farther from the line's start vertically than
                    // horizontally. With Shift held, this picks a vertical line; otherwise a
                    // horizontal one.
                    bool x_or_y_max = Math.Abs(l.X1 - ss1) < Math.Abs(l.Y1 - ss2);

                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // With Shift the line is kept straight. For a start at (10,10) and a
                        // pointer at (100,30), |10−100| < |10−30| is false, so the end becomes
                        // (100,10). The end only follows while it is no more than one unit left of
                        // or above the start.
                        if (!x_or_y_max && (ss1 - l.X1 > -1))
                        {
                            l.X2 = ss1;

                            if (l.Y2 != l.Y1)
                            {
                                l.Y2 = l.Y1;
                            }
                        }
                        if (x_or_y_max && (ss2 - l.Y1 > -1))
                        {
                            l.Y2 = ss2;
                            if (l.X2 != l.X1)
                            {
                                l.X2 = l.X1;
                            }
                        }
                        (po as PrintLine).Right = (float)l.X2;
                        (po as PrintLine).Left = (float)l.X1;
                        (po as PrintLine).Top= (float)l.Y1;
                        (po as PrintLine).Bottom = (float)l.Y2;
                    }
                    else
                    {
                        // Without Shift the line's end follows the pointer freely.
                        l.X2 = ss1;
                        l.Y2 = ss2;
                        (po as PrintLine).Right = (float)l.X2;
                        (po as PrintLine).Bottom = (float)l.Y2;
                    }
                }
                // The fields update while dragging. The handles are repositioned only on mouse up,
                // since the dragged handle is moved directly.
                UpdateEditor(); 
            }
        }

        private void ResizeEllipseMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_resizing)
            {
                // Places both handles from the element's final size or end point before releasing
                // capture.
                UpdateEllipses();
                _resizeEllipse.ReleaseMouseCapture();
                _resizing = false;
            }
        }
        #endregion События элементов

        #region Печать и масштабирование
        
        // Печатать!
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Opens the print dialog with all pages preselected and a custom page range allowed.
            // Nothing is printed if it is cancelled.
            PrintDialog printDialog = new PrintDialog();
            printDialog.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;
            printDialog.UserPageRangeEnabled = true;

            bool? print = printDialog.ShowDialog();
            if (print == true)
            {
                // While printing, the canvas gets a white background and is shifted 50 units right
                // and down inside an enlarged ParentContainer. PrintVisual then prints the canvas.
                double DeltaX = 50;
                double DeltaY = 50;
                Brush lastBackground = ObjectContainer.Background;
                ObjectContainer.Background = new SolidColorBrush(Colors.White);
                ParentContainer.Width = ObjectContainer.Width + DeltaX;
                ParentContainer.Height = ObjectContainer.Height + DeltaY;
                Canvas.SetLeft(ObjectContainer, DeltaX);
                Canvas.SetTop(ObjectContainer, DeltaY);
                printDialog.PrintVisual(ObjectContainer, "Repo print..");
                // After printing, the canvas goes back to the origin and its previous background
                // is restored.
                Canvas.SetLeft(ObjectContainer, 0);
                Canvas.SetTop(ObjectContainer, 0);
                ParentContainer.Width = ObjectContainer.Width - DeltaX;
                ParentContainer.Height = ObjectContainer.Height - DeltaY;
                ObjectContainer.Background = lastBackground;
            }
        }

        // Сохранить печать как...
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Always asks for a file name, even when the document already has one.
            Save(true);
        }

        #endregion Печать и масштабирование

        #region Drag Select

        /// <summary>
        /// Задание выделенного прямоугольника
        /// </summary>
        private System.Drawing.PointF StartRect;
        /// <summary>
        /// Release point of the rubber band. Together with StartRect, set on mouse down, it gives
        /// the two corners passed to EndOfSelect.
        /// </summary>
        private System.Drawing.PointF EndRect;
        
        private void ObjectContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Shift+wheel zooms. The view is scrolled to the top, then the scale moves by 0.5
            // per notch within 1..5. At 4.5, one notch up gives 5, and a further notch leaves 5,
            // so Zoom is not called.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                sv1.ScrollToVerticalOffset(0);
                double CurrentScale2 = CurrentScale;
                if (e.Delta > 0)
                {
                    CurrentScale += 0.5;
                    if (CurrentScale > 5)
                        CurrentScale = 5;
                }
                if (e.Delta < 0)
                {
                    CurrentScale -= 0.5;
                    if (CurrentScale < 1)
                        CurrentScale = 1;
                }
                if (CurrentScale2 != CurrentScale)
                {
                    // The zoom is centred on the pointer position within the canvas.
                    Point p = Mouse.GetPosition(ObjectContainer);
                    Zoom(CurrentScale, p.X, p.Y);
                }
            }
        }

        /// <summary>
        /// Выделение при помощи рамки
        /// </summary>
        private void EndOfSelect(double X1, double Y1, double X2, double Y2)
        {
            // Hides the rubber band and clears the current selection. It then selects every
            // visible element that has a Tag and lies fully inside the rectangle; handles and
            // RectSel have no Tag, so they are never picked.
            RectSel.Visibility = System.Windows.Visibility.Hidden;
            //Выделение объектов принадлежащих выделенной области 
            RepoLibrary.Utils.Normalize(ref X1, ref Y1, ref X2, ref Y2);

            _selectedList.Clear();
            CheckAllSelected();
            // Children are read by index. CheckAllSelected runs only after the loop, so the canvas
            // is not reordered while it is being walked.
            for (int i = 0; i < ObjectContainer.Children.Count; i++)
            {
                FrameworkElement item = (FrameworkElement)ObjectContainer.Children[i];
                if (item.Tag != null && item.Visibility == System.Windows.Visibility.Visible)
                {
                    if (ItemInRect(X1, Y1, X2, Y2, item))
                    {
                        SelectedListAdd(item);
                    }
                }
            }
            CheckAllSelected();
        }

        private void ObjectContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores mouse-up when no rubber band is active, for example after clicking an
            // element.
            if (RectSel.Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }
            // A drag smaller than 3 units in both directions counts as a plain click: the
            // rectangle is hidden and the selection stays cleared.
            if (RectSel.Width < 3 && RectSel.Height < 3)
            {
                RectSel.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            EndRect.X = (float) e.GetPosition(ObjectContainer).X;
            EndRect.Y = (float) e.GetPosition(ObjectContainer).Y;
            EndOfSelect(StartRect.X, StartRect.Y, EndRect.X, EndRect.Y);
            e.Handled = true;
        }

        /// <summary>
        /// Only TextBlocks and Lines can be selected. The test needs the whole element inside, with
        /// X1/Y1 as the lower bounds and X2/Y2 as the upper. A text's box comes from its canvas
        /// position plus Width and Height, and a line's from its endpoints as stored.
        /// </summary>
        private bool ItemInRect(double X1, double Y1, double X2, double Y2, FrameworkElement item)
        {
            if (item is TextBlock || item is Line)
            {
                double T_X1 = 0;
                double T_Y1 = 0;
                double T_X2 = 0;
                double T_Y2 = 0;

                if (item is TextBlock)
                {
                    T_X1 = Canvas.GetLeft(item as TextBlock);
                    T_Y1 = Canvas.GetTop(item as TextBlock);
                    T_X2 = T_X1 + (item as TextBlock).Width;
                    T_Y2 = T_Y1 + (item as TextBlock).Height;
                }

                if (item is Line)
                {
                    T_X1 = (item as Line).X1;
                    T_Y1 = (item as Line).Y1;
                    T_X2 = (item as Line).X2;
                    T_Y2 = (item as Line).Y2;
                }
                return (T_X1 >= X1 && T_X2 <= X2 && T_Y1 >= Y1 && T_Y2 <= Y2);
            }
            return false;
        }

        private void SetEndOfRect(double X2, double Y2)
        {            
            // Only acts while a rubber band is visible. The corners go through Utils.Normalize,
            // then the rectangle is placed at (X1,Y1) with the absolute differences as its size.
            if (RectSel.Visibility == System.Windows.Visibility.Visible)
            {
                double X1 = StartRect.X;
                double Y1 = StartRect.Y;

                RepoLibrary.Utils.Normalize(ref X1, ref Y1, ref X2, ref Y2);
                
                Canvas.SetLeft(RectSel, X1);
                Canvas.SetTop(RectSel, Y1);

                RectSel.Width = Math.Abs(X2 - X1);
                RectSel.Height = Math.Abs(Y2 - Y1);
            }
        }

        private void ObjectContainer_MouseMove(object sender, MouseEventArgs e)
        {
            // The status label always shows the pointer in centimetres, whatever cbCM says. The
            // position goes through Utils.GetNormal, then incm with two decimals; a value of 96
            // becomes "2.54".
            double X = e.GetPosition(ObjectContainer).X;
            double Y = e.GetPosition(ObjectContainer).Y;

            double x = incm(RepoLibrary.Utils.GetNormal(X));
            double y = incm(RepoLibrary.Utils.GetNormal(Y));
            lblMouse.Content = String.Format("x={0} см, y={1} см", x.ToString("F"), y.ToString("F"));
            // Every mouse move also resizes an active rubber band.
            SetEndOfRect(X, Y);
            e.Handled = true; // Обработали ли элемент
        }

        #endregion Drag Select

        /// <summary>
        /// Выделение всех объектов на форме
        /// </summary>
        private void SelectAll()
        {
            // Selects every visible element that has a Tag, with the same filter as the rubber
            // band, so the handles and RectSel are left out.
            _selectedList.Clear();
            for (int i = 0; i < ObjectContainer.Children.Count; i++)
            {
                FrameworkElement item = (FrameworkElement)ObjectContainer.Children[i];
                if (item.Tag != null && item.Visibility == System.Windows.Visibility.Visible)
                {
                    SelectedListAdd(item);
                }
            }
            CheckAllSelected();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Определяет, нужно ли передвигать объект вверх/вниз, передвигает
        /// </summary>
        private bool MoveUpDown(PrintObject po, Key k)
        {
            // Down and Up shift Top by ±0.5 units. A line also shifts Bottom because it is an end
            // coordinate. A text's Bottom is its height and stays the same. Returns false for any
            // other key.
            float m = 0;
            if (k == Key.Down)
                m = 0.5F;
            if (k == Key.Up)
                m = -0.5F;
            if (m != 0)
            {
                po.Top = po.Top + m;
                if (po is PrintLine)
                    po.Bottom = po.Bottom + m;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Определяет, нужно ли передвигать объект влево/вправо, передвигает
        /// </summary>
        private bool MoveLeftRight(PrintObject po, Key k)
        {
            // Left and Right shift Left by ±0.5 units, and a line shifts its Right end too.
            // Returns false for any other key.
            float m = 0;
            if (k == Key.Left)
                m = -0.5F;
            if (k == Key.Right)
                m = 0.5F;
            if (m != 0)
            {
                po.Left = po.Left + m;
                if (po is PrintLine)
                    po.Right = po.Right + m;
                return true;
            }
            return false;
        }


        private bool Move(PrintObject po, Key k)
        {
            // Tries the vertical keys first; a key can match only one of the two helpers.
            return (MoveUpDown(po, k) || MoveLeftRight(po, k));
        }

        /// <summary>
        /// Обрабатывает клавиши: удаление, копирование, вставку и сдвиг выделенных объектов
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the selection, Ctrl+C copies it and Ctrl+V pastes. After that, every
            // selected element is offered the key as an arrow move and is redrawn.
            if (e.Key == Key.Delete)
            {
                Delete_Click(sender, e);
                e.Handled = true;
            }

            if(e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key== Key.C)
            {
                Copy(sender, e);
            }
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                Past(sender, e);
            }
            // rs keeps the result for the last selected element. All elements get the same key, so
            // that matches the others, and the key is marked handled only when it moved something.
            bool rs = false;
            foreach (var item in _selectedList)
            {
                if (item != null)
                {
                    PrintObject po = (PrintObject)item.Tag;
                    rs = Move(po, e.Key);
                    UpdateControl(item);
                    UpdateEllipses();
                }
            }
            if (rs)
                e.Handled = true;
        }

        // Нажали флажок см или px 
        private void cbCM_Checked(object sender, RoutedEventArgs e)
        {
            // Refills the fields so coordinates switch between units and centimetres.
            UpdateEditor();
        }

        // Кнопка "Добавить группу"
        private void btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            // The new group is last in PrintGroups, so its index is Count − 1 in the rebuilt list.
            _printEditorObject.AddGroup();
            UpdateGroupList();
            cbGroupList.SelectedIndex = _printEditorObject.PrintGroups.Count - 1;
        }

        // Изменили поля группы
        private void textBoxGroup_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (is_updating_controls) return;
            if (cbGroupList.SelectedValue != null)
            {
                TextBox tb = sender as TextBox;
                // Edits the group chosen in cbGroupList, found by name. Renaming rebuilds both
                // group lists, and the old index is put back. Number fields that fail to parse are
                // ignored.
                PrintGroup printg = _printEditorObject.FindGroup(cbGroupList.SelectedValue.ToString());
                
                if (printg == null)
                    return;

                try
                {
                    switch (tb.Name)
                    {
                        case "tbGroupName": // Имя группы
                            printg.Name = tb.Text;
                            UpdateGroupList();
                            break;
                        case "tbGroupRepeat": // Количество повторений группы
                            int ic = (int)int.Parse(tb.Text);
                            printg.IterateCount = ic;
                            break;
                        case "tbGroupOffsetX": //Смещение X
                            float offsetX = (float)float.Parse(tb.Text);                            
                            printg.OffsetX = offsetX;
                            break;
                        case "tbGroupOffsetY": //Смещение Y
                            float offsetY = (float)float.Parse(tb.Text);
                            printg.OffsetY = offsetY;
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        
        // Выбрали другую группу
        private void cbGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is raised by hand while the group fields are filled, so
            // textBoxGroup_TextChanged does not write them back.
            is_updating_controls = true;
            if (cbGroupList.SelectedValue != null)
            {
                PrintGroup printg = _printEditorObject.FindGroup(cbGroupList.SelectedValue.ToString());
                tbGroupName.Text = printg.Name;
                // Offsets are shown in general ("G") format, so a value like 12.5 shows as "12.5"
                // rather than with fixed decimals.
                tbGroupOffsetX.Text = printg.OffsetX.ToString("G");
                tbGroupOffsetY.Text = printg.OffsetY.ToString("G");
                tbGroupRepeat.Text = printg.IterateCount.ToString();
            }
            is_updating_controls = false;
        }

        /// <summary>
        /// Copy buffer of canvas elements, not copies of their model objects. Past reads positions
        /// from these elements when it runs, so moving an original after copying changes where its
        /// copy lands.
        /// </summary>
        private List<FrameworkElement> buferExch;

        private void Copy(object sender, RoutedEventArgs e)
        {
            if (_selectedList.Count < 1)
            {
                return;
            }
            // ToList takes a snapshot, so later selection changes do not alter the buffer. The
            // paste button is enabled whenever the buffer holds at least one element.
            buferExch = _selectedList.ToList();
            if (buferExch.Count > 0)
            {
                Bt_past.IsEnabled = true;
            }
            else
                Bt_past.IsEnabled = false;
        }

        private void Past(object sender, RoutedEventArgs e)
        {
            if (buferExch == null)
            {
                return;
            }
            // Keeps only lines and elements whose Tag is a PrintObject. The pasted copies then
            // replace the current selection.
            buferExch = buferExch.Where(s => s is Line || s.Tag is PrintObject).ToList();
            if (buferExch.Count == 0)
            {
                return;
            }
            _selectedList.Clear();

            // A plain paste and a single-element paste keep this default. For several elements
            // with paste under the mouse, it is recomputed below.
            Point lePoint = new Point(past_delta, past_delta);
            bool isMoreThanOne = buferExch.Count > 1;
            if (isMoreThanOne)
            {
                // Finds the top-left corner of the copied group from the lines' start points and
                // the objects' Left and Top. 1E+8 stands in when there is no element of that kind,
                // so it never wins the minimum.
                float minLinesX;
                float minLinesY;

                if (buferExch.Where(s => s is Line).Count() > 0)
                {
                    minLinesX = (float)buferExch.Where(s => s is Line).Min(s => (s as Line).X1);
                    minLinesY = (float)buferExch.Where(s => s is Line).Min(s => (s as Line).Y1);
                }
                else
                {
                    minLinesX = minLinesY = (float) 1E+8;
                }

                float minTextsX;
                float minTextsY;

                if (buferExch.Where(s => !(s is Line)).Count() > 0)
                {
                    minTextsX = (float)buferExch.Where(s => s.Tag is PrintObject).Min(s => (s.Tag as PrintObject).Left);
                    minTextsY = (float)buferExch.Where(s => s.Tag is PrintObject).Min(s => (s.Tag as PrintObject).Top);
                }
                else
                {
                    minTextsX = minTextsY = (float)1E+8;
                }

                // The shift moves the group's top-left corner to the right-click point. With msPos
                // at (300,200) and the group's minimum at (40,60), every copy is shifted by
                // (260,140).
                lePoint = new Point(msPos.X - ((minLinesX >= minTextsX) ? minTextsX : minLinesX),
                    msPos.Y - ((minLinesY >= minTextsY) ? minTextsY : minLinesY));

                if (lePoint.X == 1E+8)
                    lePoint.X = past_delta;

                if (lePoint.Y == 1E+8)
                    lePoint.Y = past_delta;
            }

            foreach (var item in buferExch)
            {
                // Three placements: a single element pasted under the mouse starts at msPos and
                // keeps its extent. Several elements pasted under the mouse are shifted together
                // by lePoint. A plain paste shifts every element by past_delta. The source's model
                // object is passed to AddLine or AddText as the last argument.
                if (item is Line)
                {
                    PrintLine tmpLine;

                    // A copied line from (10,10) to (300,10) pasted under the mouse at (100,100)
                    // becomes (100,100) to (390,100).
                    if (isPaspingUnderMouse && !isMoreThanOne)
                        tmpLine=_printEditorObject.AddLine((float)msPos.X, (float)msPos.Y, (float)(msPos.X + (item as Line).X2 - (item as Line).X1), (float)(msPos.Y + (item as Line).Y2 - (item as Line).Y1), item.Tag as PrintLine);
                    else
                        if (isPaspingUnderMouse && isMoreThanOne)
                        {
                            tmpLine = _printEditorObject.AddLine((float)(item as Line).X1 + (float)lePoint.X, (float)(item as Line).Y1 + (float)lePoint.Y
                           , (float)(item as Line).X2 + (float)lePoint.X, (float)(item as Line).Y2 + (float)lePoint.Y, item.Tag as PrintLine);
                        }
                        else
                        {
                             tmpLine = _printEditorObject.AddLine((float)(item as Line).X1 + past_delta, (float)(item as Line).Y1 + past_delta
                           , (float)(item as Line).X2 + past_delta, (float)(item as Line).Y2 + past_delta, item.Tag as PrintLine);

                        }

                    // Each new model line gets a visual, is drawn from its model and joins the
                    // selection.
                    Line l = PrintCore.CreateLine(tmpLine);
                    ObjectContainer.Children.Add(l);
                    UpdateControl(l);
                    SelectedListAdd(l);
                }
                else if (item is TextBlock)
                {
                    PrintObject po = item.Tag as PrintObject;
                    
                    PrintText pt;
                    // For text only the position changes. Right and Bottom are its width and
                    // height, so they pass through unchanged.
                    if (isPaspingUnderMouse && !isMoreThanOne)
                        pt = _printEditorObject.AddText((float)msPos.X, (float)msPos.Y, po.Right, po.Bottom, item.Tag as PrintText);
                    else if (isPaspingUnderMouse && isMoreThanOne)
                        {
                            pt = _printEditorObject.AddText((float)po.Left + (float)lePoint.X, (float)po.Top + (float)lePoint.Y
                           , po.Right, po.Bottom, item.Tag as PrintText);
                        }
                        else
                        {
                            pt = _printEditorObject.AddText((float) po.Left + past_delta, (float) po.Top + past_delta,
                                po.Right, po.Bottom, item.Tag as PrintText);
                        }

                    TextBlock l = PrintCore.CreateTextBlock(pt);
                    ObjectContainer.Children.Add(l);
                    UpdateControl(l);
                    SelectedListAdd(l);
                }
            };
            
            // Highlights the pasted copies as the new selection.
            CheckAllSelected();
            e.Handled = true;
        }


        private void Past_under_mouse(object sender, RoutedEventArgs e)
        {
            // The flag is set only for the duration of this call, so Ctrl+V and other pastes keep
            // the offset placement.
            isPaspingUnderMouse = true;
            Past(sender, e);
            isPaspingUnderMouse = false;
        }
        private void DropFiles(object sender, System.Windows.DragEventArgs e)
        {
            // Takes the first dropped path that exists as a file and loads it with the same
            // reset-and-rebuild steps as Load. Later dropped files are ignored, and the extension
            // is not checked.
            DataObject dataObject=e.Data as DataObject;
            if (dataObject == null)
                return;
            if (dataObject.ContainsFileDropList())
            {
                foreach (string filename in dataObject.GetFileDropList())
                {
                    if (new FileInfo(filename).Exists)
                    {
                        string fileName = filename;
                        Title = "Repo редактор (" + System.IO.Path.GetFileName(fileName) + ")";
                        // Выполняет сброс
                        _printEditorObject.Reset();
                        _selectedList.Clear();
                        _printEditorObject.Load(fileName);
                        UpdateCanvas();
                        UpdateGroupList();
                        UpdateEditor();
                        return;
                    }
                }
            }
        }

        private void chb_PrintOnDop_Click(object sender, RoutedEventArgs e)
        {
            // The flag is written only to the primary selected element, and only when it is a
            // text.
            if (Selected == null)
            {
                return;
            }

            if(Selected is Line)
            {
                return;
            }
            PrintText pt = Selected.Tag as PrintText;
            // An indeterminate checkbox stores false.
            pt.PrintOnDop = chb_PrintOnDop.IsChecked == true ? true : false;
        }

        private void show_modal_dividersSeter(object sender, RoutedEventArgs e)
        {
            // Opens the dividers panel for a selected text. The list shows its Splits sorted, or
            // nothing when Splits is null.
            if (Selected == null || Selected is Line) return;

            this.Modal_DividersSeter.Visibility = Visibility.Visible;
            div_symbol.Text = "";
            if ((Selected.Tag as PrintText).Splits == null)
            {
                listbox_dividers.ItemsSource = null;
                return;
            }
            listbox_dividers.ItemsSource = (Selected.Tag as PrintText).Splits.OrderBy(s => s);
        }

        private void mdl_ok(object sender, RoutedEventArgs e)
        {
            // Hides the panel. Dividers are already saved to the text as they are added or
            // removed.
            this.Modal_DividersSeter.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Adds the typed divider to the primary text's Splits, creating an empty array first if
        /// needed. An exact duplicate is rejected with a message. The list shows the new entry
        /// last, while the model stores the array sorted.
        /// </summary>
        private void add_divider_BTN(object sender, RoutedEventArgs e)
        {
            if (Selected == null)
            {
                MessageBox.Show("Объект не выбран (выделен)");
                this.Modal_DividersSeter.Visibility = Visibility.Collapsed;
                return;
            }
            PrintText pr = Selected.Tag as PrintText;
            if (pr.Splits == null) pr.Splits = new string[0];
            var tmp_lst = pr.Splits.ToList();
            if (tmp_lst.Any(s => s == div_symbol.Text))
            {
                MessageBox.Show("Такой разделитель уже добавлен в список. \n Разделители не должны повторяться!");
                return;
            }
            tmp_lst.Add(div_symbol.Text);
            listbox_dividers.ItemsSource = tmp_lst;
            pr.Splits = tmp_lst.OrderBy(s=>s).ToArray();
            // The input is cleared and refocused so the next divider can be typed straight away.
            div_symbol.Text = "";
            div_symbol.Focus();
        }
       
        private void div_symbol_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the divider box adds it, the same as the Add button.
            if (e.Key == Key.Return)
            {
                add_divider_BTN(sender, e);
            }
        }

        private void listbx_deleteItem(object sender, RoutedEventArgs e)
        {
            // Removes the first occurrence of the selected divider from the primary text's Splits
            // and stores the rest sorted. It does nothing if no divider or text is selected, or if
            // Splits is null.
            if (listbox_dividers.SelectedItem == null) return;
            if (Selected == null) return;
            PrintText pr = Selected.Tag as PrintText;
            if (pr.Splits == null) return;
            var tmp_lst = pr.Splits.ToList();
            tmp_lst.Remove(listbox_dividers.SelectedItem.ToString());
            listbox_dividers.ItemsSource = tmp_lst;
            //сохранение порядка
            pr.Splits = tmp_lst.OrderBy(s => s).ToArray();
        }
    }
}
