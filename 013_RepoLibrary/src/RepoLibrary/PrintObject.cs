namespace RepoLibrary
{
    #region PrintObject
    //=========================================================================
    /// <summary>
    /// Base of the print objects. For a line Left/Top/Right/Bottom are its two points; for a text
    /// Right and Bottom are its width and height. Coordinates are in 1/96 inch.
    /// </summary>
    public abstract class PrintObject
    {
        #region Constructor
        protected PrintObject()
        {
            Name = "";
            GroupIndex = -1;
            Type = PrintCore.CopyTypes.NoCopy;
            TemplateType = PrintCore.TemplateTypes.User;
        }

        protected PrintObject(float x1, float y1, float x2, float y2) : this()
        {
            Left = x1;
            Top = y1;
            Right = x2;
            Bottom = y2;
        }
        #endregion

        #region Properties
        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        /// <summary>
        /// Угол поворота: 0, 90, 180 или 270.
        /// </summary>
        public int Angle { get; set; }
        /// <summary>
        /// Index in the template's groups; -1 without group, -2 for the copies made by the group.
        /// </summary>
        public int GroupIndex { get; set; }
        public PrintCore.CopyTypes Type { get; set; }
        public PrintCore.TemplateTypes TemplateType { get; set; }
        public PrintPage Parent { get; set; }

        public virtual Orientations Orientation
        {
            get { return Angle == 90 || Angle == 270 ? Orientations.Vertical : Orientations.Horizontal; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shallow copy: Parent and arrays stay shared with the original.
        /// </summary>
        public PrintObject GetClone()
        {
            return (PrintObject)MemberwiseClone();
        }
        #endregion
    }
    #endregion
}
