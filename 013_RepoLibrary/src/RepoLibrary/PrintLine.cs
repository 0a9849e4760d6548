/*
 * Describes a straight-line print object by its bounding coordinates, a draw type and a thickness
 * that starts at 0.5. Orientation and Length are derived from the coordinates. The clone
 * constructor and ClonProperties copy styling and parent but not position.
 */
using System;

namespace RepoLibrary
{

    #region PrintLine
    //=========================================================================
    public class PrintLine : PrintObject
    {
        #region Private
        private int _drawtype;
        private double _thikness = 0.5;
        #endregion
        #region Constructor
        public PrintLine() : base() { }

        public PrintLine(float X1, float Y1, float X2, float Y2, PrintLine clonmaster = null)
            : base(X1, Y1, X2, Y2)
        {
            this.Left = X1;
            this.Top = Y1;
            this.Right = X2;
            this.Bottom = Y2;
            if (clonmaster != null)
            {
                ClonProperties(clonmaster);
            }
        }
        public void ClonProperties(PrintLine pr)
        {
            // Copies styling, group, type and parent from another line; coordinates and name are
            // not copied, and a null source changes nothing.
            if (pr == null) return;
            Angle = pr.Angle;
            GroupIndex = pr.GroupIndex;
            _thikness = pr.Thikness;
            _drawtype = pr.DrawType;
            Type = pr.Type;
            Parent = pr.Parent;
        }
        public PrintLine(float X1, float Y1, float length, int angle)
            : base(X1, Y1, 0f, 0f)
            {
            this.Left = X1;
            this.Top = Y1;
            // Angle 0 gives a horizontal line and any other value a vertical one: (10, 20) with
            // length 100 and angle 0 ends at (110, 20).
            if (angle == 0)
            {
                this.Right = this.Left + length;
                this.Bottom = this.Top;
            }
            else
            {
                this.Right = X1;
                this.Bottom = this.Top + length;
            }
        }
        #endregion
        #region Public
        public override Orientations Orientation
        {
			get
			{
				// Horizontal only when wider than tall, so a zero-length or square span counts as
				// vertical.
				return (this.Right - this.Left > this.Bottom - this.Top) ?
					Orientations.Horizontal : Orientations.Vertical;
			}
        }
        //-------------------------------------------------------------------------
        #endregion
        #region Methods
        //-------------------------------------------------------------------------
        public PrintLine GetClone()
        {
            // MemberwiseClone is shallow, so reference members such as Parent are shared with the
            // original.
            return (PrintLine)this.MemberwiseClone();
        }
		#endregion
		#region Properties
		//-------------------------------------------------------------------------
		public int DrawType
			{
				get { return _drawtype; }
				set
				{
					if (_drawtype != value)
					{
						_drawtype = value;
					}
				}
			}
			//-------------------------------------------------------------------------
		public double Thikness
			{
				get { return _thikness; }
				set
				{
					if (_thikness != value)
					{
						_thikness = value;
					}
				}
			}
			//-------------------------------------------------------------------------
			public float Length
			{
				get
				{
					// With Left 10 and Right 110, Length is 100; setting 50 moves Right to 60.
					// Bottom moves instead on a vertical or zero-length line.
					if (Orientation == Orientations.Horizontal)
					{
						return Math.Abs(Right - Left);
					}
					else
					{
						return Math.Abs(Bottom - Top);
					}
				}
				set
				{
					if (Orientation == Orientations.Horizontal)
					{
						Right = value + Left;
					}
					else
					{
						Bottom = value + Top;
					}
				}
			}
			//-------------------------------------------------------------------
			#endregion
		}
    #endregion
}
