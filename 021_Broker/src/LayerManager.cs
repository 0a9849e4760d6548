/*
 * Stacks WPF elements as numbered layers on one Panel, placing each through Canvas coordinates.
 * Each new layer sits above the rest with a Z-index equal to the layer count, and when blur is
 * enabled everything below the top is blurred. AddLayer pushes a Layer, shifts tab indexes so Tab
 * moves from the opener into the new layer, and grows the panel. Focus landing on a lower layer's
 * element (fPanel_GotFocus) or DeleteLayer pops the layers above, after which DoAfterDelete
 * re-blurs and restores the new top layer's saved tab indexes. fLayers and the panel's Children
 * stay in step: the layer at list position k holds Z-index k+1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using static BrokerDataClasses.AppData.Properties;

namespace Broker
{
    /// <summary>
    /// One entry in the stack: the elements shown together at one Z-index, the element that opened
    /// it, and the tab indexes its controls had before they were shifted.
    /// </summary>
    public class Layer
    {
        /// <summary>
        /// Pairs a control with a tab index; assigning element copies the control's TabIndex at
        /// that moment, so the saved value is the one from before SetTabIndex adds its increment.
        /// </summary>
        public class cmp
        {
            Control felement;
            public Control element { get { return felement; } set { felement = value; this.TabIndex = felement.TabIndex; } }
            public int TabIndex;
        }

        /// <summary>
        /// The first item is the main element added by AddLayer; AddToCurrentLayer appends more, so
        /// they are removed and matched for focus together with it.
        /// </summary>
        private List<UIElement> elements = new List<UIElement>();
        /// <summary>
        /// The opener passed to AddLayer; BackLayer focuses it.
        /// </summary>
        public UIElement BackElement;
        public List<cmp> TabIndexes;
        
        public List<UIElement> Elements { get { return elements; } }
        /// <summary>
        /// Null only while the list is empty.
        /// </summary>
        public UIElement Element { get { return elements.FirstOrDefault(); } }

        public Layer()
        {
            TabIndexes = new List<cmp>();
        }
    }
    public class LayerManager
    {
        /// <summary>
        /// Holds fDoBack true for the scope's lifetime and remembers the earlier value, so nested
        /// scopes unwind to what each one found.
        /// </summary>
        private sealed class SuppressAutoOpenScope : IDisposable
{
    private readonly LayerManager _manager;
    private readonly bool _previous;
    private bool _disposed;

    public SuppressAutoOpenScope(LayerManager manager)
    {
        _manager = manager;
        _previous = manager.fDoBack;
        manager.fDoBack = true;
    }

    public void Dispose()
    {
        // Second and later calls do nothing.
        if (_disposed)
            return;

        _disposed = true;
        var dispatcher = _manager.fPanel?.Dispatcher;
        if (dispatcher != null && !dispatcher.HasShutdownStarted && !dispatcher.HasShutdownFinished)
        {
            // Restoring at Background priority keeps the flag set until focus and layout work
            // already queued at higher priorities has run, so handlers fired by that work still
            // see DoBack true.
            dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                _manager.fDoBack = _previous;
            }));
        }
        else
        {
            // With no panel, or with a dispatcher that is shutting down, nothing would run a
            // queued restore, so it happens at once.
            _manager.fDoBack = _previous;
        }
    }
}
private Panel fPanel;
        public Window Owner { get; set; }
        private bool fDoBack;
        public Panel Panel
        {
            get { return fPanel; }
        }
        public class RefreshEffectEventArgs : EventArgs
        {
            public RefreshEffectEventArgs(int maxZIndex)
            {
                this.MaxZIndex = maxZIndex;
            }

            public int MaxZIndex { get; set; }
        }
        public delegate void RefreshEffectDelegate(object sender, RefreshEffectEventArgs e);
        /// <summary>
        /// Raised by RefreshEfect before blur is applied; the sender argument is the boxed top
        /// Z-index, the same value as MaxZIndex.
        /// </summary>
        public event RefreshEffectDelegate BeforeRefreshEffect;
        List<Layer> fLayers;


        /// <summary>
        /// Main element of the top layer, or null when no layer is open.
        /// </summary>
        public UIElement ActiveLayer
        {
            get
            {
                if (fLayers.Count == 0)
                    return null;
                else
                    return fLayers[fLayers.Count - 1].Element;
            }
        }

        /// <summary>
        /// Matches the exact runtime type only; a subclass of T gives null.
        /// </summary>
        public T GetActiveLayerOfType<T>()
            where T : UIElement
        {
            if (this.ActiveLayer.GetType() == typeof(T))
            {
                return (T) this.ActiveLayer;
            }
            return null;
        }

        


        /// <summary>
        /// Positions are set through Canvas attached properties, which only take effect when the
        /// panel is a Canvas.
        /// </summary>
        public LayerManager(Panel aPanel)
        {
            this.fLayers = new List<Layer>();
            fPanel = aPanel;
            fDoBack = false;
            // GotFocus bubbles, so a focus change anywhere inside the panel reaches
            // fPanel_GotFocus.
            fPanel.GotFocus += new RoutedEventHandler(fPanel_GotFocus);
            fPanel.LostFocus += new RoutedEventHandler(fPanel_LostFocus);
        }

        /// <summary>
        /// Sizes the panel to the farthest right and bottom edges of all layers' main elements,
        /// multiplied by the scale held in a parent ScrollViewer's Tag. Example: an element at left
        /// 100 with width 300 and a scale of 1.5 sets the panel width to 600.
        /// </summary>
        void fPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double x = 0;
            double y = 0;
            for (int i = 0; i < fLayers.Count; i++)
            {
                if (x < ((FrameworkElement)fLayers[i].Element).ActualWidth + Canvas.GetLeft(fLayers[i].Element))
                    x = ((FrameworkElement)fLayers[i].Element).ActualWidth + Canvas.GetLeft(fLayers[i].Element);
                if (y < ((FrameworkElement)fLayers[i].Element).ActualHeight + Canvas.GetTop(fLayers[i].Element))
                    y = ((FrameworkElement)fLayers[i].Element).ActualHeight + Canvas.GetTop(fLayers[i].Element);
            }
            double fRelationSize = 1;
            if (fPanel.Parent is ScrollViewer)
            {
                // When the Tag is set, it must hold a boxed double for this cast.
                if (((ScrollViewer)fPanel.Parent).Tag != null)
                    fRelationSize = (double)((ScrollViewer)fPanel.Parent).Tag;
            }
            fPanel.Height = y * fRelationSize;
            fPanel.Width = x * fRelationSize;
        }

        void fPanel_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        public string LastLayerTypeName { get; set; }

        /// <summary>
        /// Lets another panel's focus changes close layers in the same way the main panel's do.
        /// </summary>
        public void AddPanelGotFocus(Panel pnl)
        {
            pnl.GotFocus += new RoutedEventHandler(fPanel_GotFocus);
        }

        
        /// <summary>
        /// True when obj or any logical ancestor reached through FrameworkElement.Parent has the
        /// string Tag "DisableEffect".
        /// </summary>
        private bool IsDisableEffect(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is FrameworkElement))
                return false;
            FrameworkElement fe = (FrameworkElement)obj;
            while (fe != null)
            {
                if ((fe.Tag as string == "DisableEffect"))
                {
                    return true;
                }
                if (fe.Parent is FrameworkElement)
                    fe = (FrameworkElement)fe.Parent;
                else
                    fe = null;
            }
            return false;
        }

        void fPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            DependencyObject d = (DependencyObject)sender;
            int i = 0;

            // Focus inside a "DisableEffect" element skips the lookup and leaves i at 0, which
            // closes every layer above the base one.
            if (!IsDisableEffect(e.Source))
            {

                // Searches from the top for the layer whose element list holds the exact focused
                // element; focus on a nested child that is not itself listed matches nothing and
                // closes nothing.
                i = fLayers.Count - 1;
                for (; i >= 0; i--)
                {
                    if (fLayers[i].Elements.Contains<object>(e.Source))
                        break;
                }
                if (i == -1)
                {
                    return;
                }
            }
            // Records the type of the current top layer, even when the loop below pops nothing.
            if (fLayers.Count > 1)
                this.LastLayerTypeName = fLayers[fLayers.Count - 1].Element.GetType().FullName;

            bool lDelete = false;
            // Pops every layer above i. Example: with four layers and focus on layer 1, layers 3
            // and 2 are popped, leaving two.
            while (i + 1 < fLayers.Count)
            {
                foreach (var c in fLayers[fLayers.Count - 1].Elements)
                {
                    fPanel.Children.Remove(c);
                }
                fLayers.RemoveAt(fLayers.Count - 1);
                lDelete = true;
            }
            if(lDelete)
                DoAfterDelete();
        }

        /// <summary>
        /// Pops every layer except the bottom one and removes their elements from the panel;
        /// DoAfterDelete is not called here.
        /// </summary>
        public void CloseAll()
        {
            int i = 0;
            while (i + 1 < fLayers.Count)
            {
                foreach (var c in fLayers[fLayers.Count - 1].Elements)
                {
                    fPanel.Children.Remove(c);
                }
                fLayers.RemoveAt(fLayers.Count - 1);
            }
        }

        /// <summary>
        /// True while BackLayer is moving focus or a SuppressAutoOpen scope is open, so code
        /// reacting to focus changes can tell these moves apart.
        /// </summary>
        public bool DoBack
        {
            get
            {
                return fDoBack;
            }
        }

        
        /// <summary>
        /// Dispose the result to end the scope; SuppressAutoOpenScope sets when the flag is
        /// restored.
        /// </summary>
        public IDisposable SuppressAutoOpen()
        {
            return new SuppressAutoOpenScope(this);
        }
/// <summary>
/// Returns -1 for an empty panel.
/// </summary>
public int GetMaxZIndex()
        {
            int zmax = -1;
            foreach (UIElement c in fPanel.Children)
            {
                if (Panel.GetZIndex(c) > zmax)
                    zmax = Panel.GetZIndex(c);
            }
            return zmax;
        }

        /// <summary>
        /// Blurs each panel child below the top Z-index, more strongly the deeper it sits: radius
        /// (zMax − z + 1) × 1.5, so with zMax 3 a child at Z 1 gets 4.5 and one at Z 2 gets 3. Blur
        /// is cleared on top children and on "DisableEffect" children, and is turned off entirely
        /// when InterfaceProperty.EnableBlurEffect is false.
        /// </summary>
        protected void RefreshEfect()
        {

            int zMax = -1;
            foreach (UIElement c in fPanel.Children)
            {
                if (Panel.GetZIndex(c) > zMax)
                    zMax = Panel.GetZIndex(c);
            }
            if (this.BeforeRefreshEffect != null)
            {
                this.BeforeRefreshEffect(zMax, new RefreshEffectEventArgs(zMax));
            }

            BlurBitmapEffect BlurEffect;
            foreach (UIElement c in fPanel.Children)
            {
                if (Panel.GetZIndex(c) == zMax || ((c is FrameworkElement) && (((FrameworkElement)c).Tag as string) == "DisableEffect"))
                {
                    c.BitmapEffect = null;
                }
                else
                {
                    BlurEffect = new BlurBitmapEffect();
                    BlurEffect.Radius = (zMax - Panel.GetZIndex(c) + 1) * 1.5;
                    BlurEffect.KernelType = KernelType.Gaussian;
                    if (InterfaceProperty.EnableBlurEffect)
                    {
                        c.BitmapEffect = BlurEffect;
                    }
                    else
                    {
                        c.BitmapEffect = null;
                    }
                }
            }
        }

        /// <summary>
        /// Walks Panel children and ContentControl content recursively, adding Inc to the TabIndex
        /// of each Control found as a Panel child. With min -1, every such control is shifted and
        /// first recorded in the top layer's TabIndexes; otherwise only controls above min are
        /// shifted, and nothing is recorded.
        /// </summary>
        private void SetTabIndex(UIElement c, int Inc, int min = -1)
        {
            if (c == null)
                return;

            if (c is Panel)
            {
                foreach (UIElement child in ((Panel) c).Children)
                {
                    if (child is Control)
                    {
                        // Recorded before the shift below, so DoAfterDelete can put back the
                        // original value.
                        if (min == -1)
                            fLayers[fLayers.Count - 1].TabIndexes.Add(new Layer.cmp() {element = (Control) child});
                        if (((Control) child).TabIndex > min || min == -1)
                            ((Control) child).TabIndex = (int) Math.Min((long) ((Control) child).TabIndex + Inc, int.MaxValue);
                    }
                    SetTabIndex(child, Inc, min);
                }
            }
            else if (c is ContentControl)
            {
                if (((ContentControl) c).Content != null)
                {
                    SetTabIndex(((ContentControl) c).Content as UIElement, Inc, min);
                }
            }
        }

        public void AddLayer(int x, int y, FrameworkElement obj, FrameworkElement aFromElement)
        {
            foreach (var l in this.fLayers)
            {
                if (l.Element == aFromElement)
                {
                    // Окно уже вызывалось из данного по этой кнопке, повторное вызывать не нужно
                    return;
                }
            }

            var layer = new Layer();
            layer.Elements.Add(obj);
            layer.BackElement = aFromElement;
            fLayers.Add(layer);
            if ((aFromElement != null) && (aFromElement is Control))
            {
                // Runs before obj is in the panel, so only existing controls move: those tabbing
                // after the opener jump by 2000, and obj's controls then start from opener + 10.
                // Example: with an opener at 5, an existing control at 7 becomes 2007 and a
                // new-layer control at 1 becomes 16.
                this.SetTabIndex(fPanel, 2000, ((Control)aFromElement).TabIndex);
                this.SetTabIndex(obj, ((Control)aFromElement).TabIndex + 10);
            }
            else
                this.SetTabIndex(obj, 0);

            obj.Tag = this;
            fPanel.Children.Add(obj);


            // Uses the same ScrollViewer Tag scale as fPanel_SizeChanged.
            double lKoff = 1;
			if (this.fPanel.Parent is ScrollViewer
					&& ((ScrollViewer)this.fPanel.Parent).Tag != null)
                lKoff = (double)((ScrollViewer)this.fPanel.Parent).Tag;



            // obj has not been laid out yet, so its ActualWidth and ActualHeight are usually 0
            // here; the SizeChanged handler hooked below recomputes the panel size once obj is
            // measured.
            if (fPanel.Height < y + obj.ActualHeight)
                fPanel.Height = (y + obj.ActualHeight)*lKoff;
            if (fPanel.Width < x + obj.ActualWidth)
                fPanel.Width = (x + obj.ActualWidth) * lKoff;

            Canvas.SetLeft(obj, x);
            Canvas.SetTop(obj, y);
            // The Z-index equals the new count, so the base layer gets 1 and DeleteLayer(k) can
            // remove layer k and everything above it by Z-index alone.
            Panel.SetZIndex(obj, fLayers.Count);

            RefreshEfect();
            obj.Loaded += obj_Loaded;
            obj.SizeChanged += new SizeChangedEventHandler(fPanel_SizeChanged);
        }

        /// <summary>
        /// Opens obj as a layer with no opener (the base page of a tab).
        /// </summary>
        public void AddLayer(int x, int y, FrameworkElement obj)
        {
            AddLayer(x, y, obj, null);
        }

        /// <summary>
        /// Returns the main element at list position 1, the first layer above the base one, or null
        /// with fewer than two layers.
        /// </summary>
        public object GetFirstLayer()
        {
            if (fLayers != null && fLayers.Count > 1)
                return fLayers[1].Element;
            else
                return null;
        }

        public void AddLayer(int s, int x, int y, FrameworkElement obj, FrameworkElement aFromElement)
        {
        }

        void obj_LostFocus(object sender, RoutedEventArgs e)
        {
            Panel.GetZIndex((UIElement)sender);
        }

        /// <summary>
        /// Runs once per element, then scrolls a parent ScrollViewer just enough to show it: an
        /// element above the viewport gets its top aligned, and one below gets its bottom aligned.
        /// Example: offset 100, viewport 400, top 450, height 100 gives 500 &lt; 550, so it scrolls
        /// to 150.
        /// </summary>
        void obj_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Loaded -= this.obj_Loaded;
            // Skipped while only the base layer exists; the exact-type test means a ScrollViewer
            // subclass does not qualify.
            if ((fLayers.Count > 1) && (fPanel.Parent.GetType() == typeof(ScrollViewer)))
            {
                var lScrollViewer = (ScrollViewer) this.fPanel.Parent;

                /* Тест на вертикальный скроллинг окна */
                var lTop = Canvas.GetTop(sender as UIElement);
                if (lScrollViewer.VerticalOffset > lTop)
                {
                    lScrollViewer.ScrollToVerticalOffset(lTop);
                }
                else if (lScrollViewer.VerticalOffset + lScrollViewer.RenderSize.Height < lTop + (sender as FrameworkElement).ActualHeight)
                {
                    lScrollViewer.ScrollToVerticalOffset(lTop + (sender as FrameworkElement).ActualHeight - lScrollViewer.RenderSize.Height);
                }
            }
        }

        void obj_GotFocus(object sender, RoutedEventArgs e)
        {
            object ObjWithZIndex = sender;
            int ZIndex = Panel.GetZIndex(ObjWithZIndex as UIElement);
            while (ZIndex == 0)
            {
                ObjWithZIndex = (ObjWithZIndex as Control).Parent;
                ZIndex = Panel.GetZIndex(ObjWithZIndex as UIElement);
            }
            DeleteLayer(Panel.GetZIndex(ObjWithZIndex as FrameworkElement) + 1);
        }

        /// <summary>
        /// Places obj at (x, y) on the highest Z-index in the panel and lists it with the top
        /// layer, so it closes with that layer; throws when the panel is empty. Tab indexes and
        /// blur are left unchanged.
        /// </summary>
        public void AddToCurrentLayer(int x, int y, FrameworkElement obj)
        {
            int zMax = -1;
            foreach (UIElement c in fPanel.Children)
            {
                if (Panel.GetZIndex(c) > zMax)
                    zMax = Panel.GetZIndex(c);
            }
            if (zMax == -1)
                throw new Exception("LayerManager.AddToCurrentLayer Нет текущего слоя");
            if (fLayers.Count > 0)
                fLayers[fLayers.Count - 1].Elements.Add(obj);
            fPanel.Children.Add(obj);
            Canvas.SetLeft(obj, x);
            Canvas.SetTop(obj, y);
            Panel.SetZIndex(obj, zMax);
            obj.Tag = this;
        }


        /// <summary>
        /// Removes canvas children with a Z-index at or above Index, and the layers that held them.
        /// </summary>
        public void DeleteLayer(int Index)
        {
            // Example: with layers at Z 1 to 3, DeleteLayer(2) removes the children at Z 2 and 3
            // and shrinks fLayers from three to one.
            int i = 0;

            // i advances only when nothing is removed, because RemoveAt shifts the next child into
            // slot i.
            while (i < fPanel.Children.Count)
            {
                if (Panel.GetZIndex(fPanel.Children[i]) >= Index)
                {
                    ((FrameworkElement)fPanel.Children[i]).SizeChanged -= new SizeChangedEventHandler(fPanel_SizeChanged);
                    fPanel.Children.RemoveAt(i);
                }
                else
                    i++;
            }
            while (fLayers.Count > 0 && fLayers.Count >= Index)
                fLayers.RemoveAt(fLayers.Count - 1);
            DoAfterDelete();
        }

        /// <summary>
        /// Re-blurs for the new top layer and puts back the tab indexes its controls had when it
        /// was opened, undoing the +2000 shift made by layers opened above it. At least one layer
        /// must remain.
        /// </summary>
        void DoAfterDelete()
        {
            RefreshEfect();
            foreach (Layer.cmp c in fLayers[fLayers.Count - 1].TabIndexes)
            {
                (c.element).TabIndex = c.TabIndex;
            }
        }
        /// <summary>
        /// Focuses the top layer's opener; any handler that Focus runs synchronously, including
        /// fPanel_GotFocus, sees DoBack true, and the finally block clears the flag even if Focus
        /// throws.
        /// </summary>
        public void BackLayer(int Index)
        {
            fDoBack = true;
            try
            {
                if (fLayers.Count > 0)
                    if (fLayers[fLayers.Count - 1].BackElement != null)
                        fLayers[fLayers.Count - 1].BackElement.Focus();

            }
            finally
            {
                fDoBack = false;
            }
        }

    }
}
