using System.Collections.Generic;

namespace RepoLibrary
{
    #region PrintPage
    //=========================================================================
    /// <summary>
    /// One page of a template: its print objects in drawing order. Parent is the owner passed to
    /// PrintCore.AddPage (PrintEditor, PrintTemplate or null).
    /// </summary>
    public class PrintPage
    {
        private List<PrintObject> _items = new List<PrintObject>();

        public PrintPage(object parent)
        {
            Parent = parent;
        }

        public object Parent { get; set; }

        public List<PrintObject> Items
        {
            get { return _items; }
        }

        public void AddObject(PrintObject item)
        {
            item.Parent = this;
            _items.Add(item);
        }

        public void Reset()
        {
            foreach (PrintObject item in _items)
            {
                item.Parent = null;
            }
            _items.Clear();
        }
    }
    #endregion
}
